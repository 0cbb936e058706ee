using System;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// One model variant of a unit prefab (baked in the editor): its object, the animation that
    /// plays on it with the clips to add, and the transforms effects attach to.
    /// </summary>
    [Serializable]
    public class ModelInfo
    {
        public GameObject ModelObject;
        public ModelType ModelType;
        public Animation Animation;
        public AnimationClip[] AnimationClips;
        public Transform CenterTf;
        public Transform TopTf;
    }
}
