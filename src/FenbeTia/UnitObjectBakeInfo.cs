using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Prefab data baked in the editor: the unit's model variants and its team textures.
    /// </summary>
    public class UnitObjectBakeInfo : MonoBehaviour
    {
        public List<ModelInfo> ModelInfos = new List<ModelInfo>();
        public Texture AllyTexture;
        public Texture EnemyTexture;

        /// <summary>
        /// Set once the clips have been added to the models' Animation components, so a pooled
        /// instance does not add them twice.
        /// </summary>
        public bool IsInitAnimation { get; set; }
    }
}
