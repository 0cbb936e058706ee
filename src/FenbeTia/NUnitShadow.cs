/*
 * Shadow that tracks its unit's horizontal position every frame at a fixed height and drops below
 * ground once the unit is dead or despawned. Captain and boss shadows report that they ignore the
 * shadow option.
 */
using ObvaTro;
using UnityEngine;
namespace FenbeTia
{
    public class NUnitShadow : MonoBehaviour
    {
        private Transform _tf;
        private Transform _targetTf;
        private NUnitObject _unitObj;
        private float _offsetFromGround;

        public bool isIgnoreShadowOption
        {
            get
            {
                if (_unitObj != null)
                {
                    if (_unitObj.UnitObjectType == UnitObjectType.Captain || _unitObj.UnitObjectType == UnitObjectType.EnemyBoss)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public void Init(NUnitObject unitObj, float offsetFromGround)
        {
            // A null unit leaves every field as it was.
            if (unitObj == null)
                return;

            _unitObj = unitObj;
            _targetTf = unitObj.transform;
            _offsetFromGround = offsetFromGround;
        }
        private void Awake()
        {
            _tf = transform;
        }

        private void Update()
        {
            if (_targetTf == null)
            {
                return;
            }
            // Only x and z follow the target; the height is the ground offset while the unit is
            // alive and -2 otherwise.
            var offset = (_unitObj != null && !_unitObj.IsDeadOrDespawned) ? _offsetFromGround : -2f; //숨기기
            _tf.position = new Vector3(_targetTf.position.x, offset, _targetTf.position.z);
        }
	}
}
