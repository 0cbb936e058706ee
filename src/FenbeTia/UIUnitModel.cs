/*
 * Shows a pooled character model inside a UI, keyed by the unit's resource ID. SetModel spawns the
 * model under m_tfModelRoot only when the resource changes. InitModel then places it, moves it to
 * the UI layer, gathers its materials, registers animation clips once, and applies the ally or
 * enemy texture. One entry of the bake info's model list is active at a time, and the animation
 * calls act on that entry's Animation. ClearModel returns the object to the pool and resets the
 * cached lists; it also runs on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitModel : MonoBehaviour
    {
        [SerializeField]
        private Vector3 m_offset = Vector3.zero;

        [SerializeField]
        private Vector3 m_scale = Vector3.one;

        [SerializeField]
        private Vector3 m_rotation = Vector3.zero;

        [SerializeField]
        private Transform m_tfModelRoot;
        
        /// <summary>
        /// Reused for every spawn; its Name also serves as the key for whether the shown model can
        /// be kept.
        /// </summary>
        private SpawnRequest m_spawnRequest = new SpawnRequest { CategoryType = ResourceCategoryType.Character, Name = string.Empty, Result = null};
        private int m_iSelectedModelInfo;
        private readonly List<Material> m_lstMaterials = new List<Material>();
        private readonly List<SkinnedMeshRenderer> m_lstRenderers = new List<SkinnedMeshRenderer>();
        private List<ModelInfo> m_lstModelInfos;

        /// <summary>
        /// Animation of the selected model entry, or null when that entry is null.
        /// </summary>
        private Animation currentAnimation => m_lstModelInfos.SafeGetAt(m_iSelectedModelInfo)?.Animation;


        public void SetModel(Unit argUnit, int argModelIndex = 0, bool argIsAlly = true)
        {
            if (argUnit == null)
                return;

            string szModel = argUnit.resourceID.ToString();

            // When the same resource is already shown, the model is kept and argModelIndex,
            // argIsAlly and the scale are not reapplied; only the idle animation restarts.
            if (m_spawnRequest.Name != szModel)
            {
                ClearModel();

                m_spawnRequest.Name = szModel;
                m_spawnRequest.Result = NPoolManager.Spawn(m_spawnRequest, m_tfModelRoot, true);

                InitModel(m_spawnRequest.Result, argModelIndex, argIsAlly, argUnit.Scale);
            }

            IdleAnimation();
        }

        public void ClearModel()
        {
            if (m_spawnRequest == null)
                return;

            if (m_spawnRequest.Result != null)
            {
                // The layer is reset to Default before the object returns to the pool, undoing the
                // UI layer set in InitModel.
                m_spawnRequest.Result.SetLayerRecursively(NConstant.Layer.Default);
                NPoolManager.Despawn(m_spawnRequest.CategoryType, m_spawnRequest.Result);
                m_spawnRequest.Result = null;
            }

            m_spawnRequest.Name = string.Empty;
            m_lstModelInfos = null;
            m_lstMaterials.Clear();
            m_lstRenderers.Clear();
        }

        private void InitModel(Transform argTfModel,
                                int argModelIndex,
                                bool argIsAlly,
                                float argTableScale)
        {
            if (argTfModel == null)
                return;

            argTfModel.localPosition    = m_offset;
            // Inspector scale times table scale, so (1,1,1) × 1.5 gives 1.5 on each axis.
            argTfModel.localScale       = m_scale * argTableScale;
            argTfModel.localRotation    = Quaternion.Euler(m_rotation);

            argTfModel.SetLayerRecursively(NConstant.Layer.UI);

            var pUB = argTfModel.GetComponent<UnitObjectBakeInfo>();

            m_lstMaterials.Clear();
            m_lstRenderers.Clear();

            if (pUB != null)
            {
                m_lstModelInfos = pUB.ModelInfos;
                bool isInitAnimation = pUB.IsInitAnimation;

                for (int i = 0; i < m_lstModelInfos.Count; ++i)
                {
                    if (m_lstModelInfos[i] == null)
                        continue;

                    var modelObject = m_lstModelInfos[i].ModelObject;
                    if (modelObject == null)
                        continue;

                    // This overload refills the list, so m_lstRenderers holds only the last
                    // entry's renderers, while m_lstMaterials accumulates over all entries.
                    modelObject.GetComponentsInChildren(m_lstRenderers);
                    foreach (var renderer in m_lstRenderers)
                    {
                        if (renderer == null)
                            continue;

                        // Renderer.materials returns per-renderer material instances, so the
                        // texture change below affects only this model.
                        var materials = renderer.materials;
                        if (materials != null)
                            m_lstMaterials.AddRange(materials);
                    }

                    // IsInitAnimation stays set on the bake component, so a pooled object that is
                    // spawned again does not get its clips added twice.
                    if (!isInitAnimation)
                    {
                        Animation pAni = modelObject.GetComponent<Animation>();
                        if (pAni != null)
                        {
                            var animationClips = m_lstModelInfos[i].AnimationClips;
                            foreach (var p in animationClips)
                            {
                                if (p == null)
                                    continue;

                                if (pAni)
                                    pAni.AddClip(p, p.name);
                            }
                        }
                    }
                }

                pUB.IsInitAnimation = true;

                // Textures are swapped only when both are assigned; otherwise the materials keep
                // their own.
                if (pUB.AllyTexture && pUB.EnemyTexture)
                {
                    var texture = argIsAlly ? pUB.AllyTexture : pUB.EnemyTexture;
                    foreach (var mat in m_lstMaterials)
                    {
                        if (mat == null)
                            continue;

                        mat.SetTexture("_MainTex", texture);
                    }
                }
            }

            // This runs even without bake info, but ApplyModelInfo then has no list and returns.
            m_iSelectedModelInfo = argModelIndex;
            ApplyModelInfo();
        }

        public void SetActiveModelInfo(int argModelIndex)
        {
            // Selecting the current index again does nothing.
            if (argModelIndex == m_iSelectedModelInfo)
                return;

            m_iSelectedModelInfo = argModelIndex;
            ApplyModelInfo();
        }

        private void ApplyModelInfo()
        {
            if (m_lstModelInfos == null)
            {
                return;
            }

            for (int i = 0, n = m_lstModelInfos.Count; i < n; i++)
            {
                if (m_lstModelInfos[i] == null)
                    continue;

                // Only the selected entry is activated; an index outside the list deactivates
                // every non-null entry.
                m_lstModelInfos[i].ModelObject.SafeSetActive(i == m_iSelectedModelInfo);
            }
        }

        public void StopAnimation()
        {
            var animation = currentAnimation;
            if (animation != null)
                animation.Stop();
        }

        public bool PlayAnimation(string argAniName, float argSpeed = 1f)
        {
            var animation = currentAnimation;
            if (animation == null)
                return false;

            var clip = animation.GetClip(argAniName);
            if (clip == null)
                return false;

            animation.Play(argAniName);
            // Speed is floored at 0.1, so 0 or a negative value plays at 0.1.
            animation[argAniName].speed = Mathf.Max(0.1f, argSpeed);

            return true;
        }

        public void IdleAnimation()
        {
            // Prefers the "attackready" clip and falls back to "wait" when it is missing.
            if (PlayAnimation("attackready"))
                return;

            PlayAnimation("wait");
        }

        private void OnDestroy()
        {
            ClearModel();
        }
    }
}
