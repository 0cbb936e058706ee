/*
 * Cone-shaped attack area that scales the whole transform by the description's size, so the
 * attached mesh takes the cone's dimensions, and starts with its collider off.
 */
using static FenbeTia.SkillSystem;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 攻撃オブジェクトの扇形.
    /// </summary>
    public class NAttackCone : NAttackObject
    {
        // ------------ 非公開メソッド ------------

        /// <summary>
        /// モジュール固有の初期化を行う.
        /// </summary>
        /// <param name="desc">攻撃オブジェクトのデータ.</param>
        protected override void InitInternal(AttackObjectDescription desc)
        {
            // Scaling the transform also scales every child of this object, not only the collider.
            transform.localScale = desc.BoxSize;
            Collider col = base.GetComponent<Collider>();
            col.enabled = false;
            
            // As with the box, the radius is the size vector's length; size (1,2,2) gives 3.
            this._radius = desc.BoxSize.magnitude;
        }
        
        /// <summary>
        /// ギズモ描画.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!this.Initialized)
            {
                return;
            }
            // The gizmo is drawn through the local-to-world matrix, so it follows the scale set
            // during initialization.
            Gizmos.color = Color.green;
            Gizmos.matrix = this.Tf.localToWorldMatrix;
            MeshCollider col = this.gameObject.GetComponent<MeshCollider>();
            Gizmos.DrawWireMesh(col.sharedMesh,transform.position);
        }
    }
}
