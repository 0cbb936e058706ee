/*
 * Box-shaped attack area. It sizes its BoxCollider from the attack description around the local
 * origin, leaves the collider disabled, and draws the box as a green wire gizmo once initialized.
 */
using static FenbeTia.SkillSystem;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 攻撃オブジェクトのBox.
    /// </summary>
    public class NAttackBox : NAttackObject
    {
        // ------------ 非公開メソッド ------------

        /// <summary>
        /// モジュール固有の初期化を行う.
        /// </summary>
        /// <param name="desc">攻撃オブジェクトのデータ.</param>
        protected override void InitInternal(AttackObjectDescription desc)
        {
            BoxCollider boxCollider = this.GetComponent<BoxCollider>();
            boxCollider.center = Vector3.zero;
            boxCollider.size = desc.BoxSize;
            
            // The collider starts disabled, so it detects nothing until it is switched on.
            boxCollider.enabled = false;

            // The radius is the length of the whole size vector: size (2,2,1) gives 3, twice the
            // distance from center to a corner.
            this._radius = desc.BoxSize.magnitude;
        }
        
        
        /// <summary>
        /// ギズモ描画.
        /// </summary>
        private void OnDrawGizmos()
        {
            // Skips drawing until the object is marked initialized.
            if (!this.Initialized)
            {
                return;
            }
            Gizmos.color = Color.green;
            Gizmos.matrix = this.Tf.localToWorldMatrix;
            BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
    }
}
