/*
 * Swaps and tints a set of materials to show status effects on one object. ProcessLoadResources
 * loads the shared shaders and textures into static fields once, and Init then forces each
 * material onto the base shader and records its original textures, colors and outline under its
 * instance ID. TryChangeShader and TryRemoveShader set or clear bits in a flag set, counting
 * repeated requests for some flags, and call OnUpdateShader when they report a change.
 * OnUpdateShader kills any running dissolve tween and rewrites every material from the
 * highest-priority flag present, using the recorded values to put back whatever that look does not
 * override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FenbeTia
{
    public class ShaderSystem
    {
        /// <summary>
        /// Snapshot of one material's original property values, filled by Init and read by
        /// OnUpdateShader to put back what a look does not override; Init fills only the texture,
        /// color, brightness and outline fields.
        /// </summary>
        protected class MaterialInfo
        {
            public float AlphaCutoff;

            public Texture BlendTexture;

            public float Brightness;

            public Color Color;

            public Color HighlightColor;

            public Texture MainTexture;

            public float Outline;

            public Color OutlineColor;

            public Color ShadowColor;
        }

        /// <summary>
        /// Shared by all instances and filled by ProcessLoadResources; a field that is already
        /// non-null is not looked up again.
        /// </summary>
        private static Shader _baseShader;

        private static Shader _burnDissolveShader;

        private static Shader _blinkShader;

        private static Texture2D _sliceGuideTexture;

        private static Texture2D _defaultBlendTexture;

        /// <summary>
        /// Reference to the caller's list as given to Init; OnUpdateShader does nothing while it is
        /// null.
        /// </summary>
        private IList<Material> _materials;

        /// <summary>
        /// Keyed by Material.GetInstanceID; every material in _materials needs an entry before
        /// OnUpdateShader runs, or the lookups there throw KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<int, MaterialInfo> _defaultMaterialInfoMap =
            new Dictionary<int, MaterialInfo>();

        /// <summary>
        /// Records looks that were applied and must be undone once their flag goes; OnUpdateShader
        /// uses it only for ActiveSkill.
        /// </summary>
        private ShaderTypeFlag _onShaderTypeFlags;

        /// <summary>
        /// Bitwise union of every flag currently requested; OnUpdateShader picks the look from it.
        /// </summary>
        private ShaderTypeFlag _shaderTypeFlags;

        /// <summary>
        /// Number of outstanding requests per counted flag (see IsCounterShaderType), built with
        /// ShaderTypeFlagComparer.Instance as its key comparer.
        /// </summary>
        private readonly IDictionary<ShaderTypeFlag, int> _shaderTypeCounterMap =
            new Dictionary<ShaderTypeFlag, int>(ShaderTypeFlagComparer.Instance);

        /// <summary>
        /// Tween started by the Dead look, killed at the start of each OnUpdateShader call so it
        /// stops driving _Progress.
        /// </summary>
        private Sequence _colorSequence;

        /// <summary>
        /// Coroutine to run before Init, since Init assigns _baseShader and falls back to
        /// _defaultBlendTexture. Progress sent to onUpdated climbs 0.3, 0.6, 0.9, then 0.9 to 0.95
        /// during the first texture load and 0.95 to 1.0 during the second; the second load at 50%
        /// reports 0.95 + 0.5 × 0.05 = 0.975. Without a callback the shader steps run in one frame,
        /// but each texture load still waits frame by frame.
        /// </summary>
        public static IEnumerator ProcessLoadResources(Action<float> onUpdated)
        {
            if (_baseShader == null)
            {
                _baseShader = Shader.Find("Hidden/Toony Colors Pro 2/Variants/Mobile Specular Rim OutlineBlending");
            }

            if (onUpdated != null)
            {
                onUpdated(0.3f);
                yield return null;
            }

            if (_burnDissolveShader == null)
            {
                _burnDissolveShader = Shader.Find("Burn Dissolve - Tomato");
            }

            if (onUpdated != null)
            {
                onUpdated(0.6f);
                yield return null;
            }

            if (_blinkShader == null)
            {
                _blinkShader = Shader.Find("Blink - Tomato");
            }

            if (onUpdated != null)
            {
                onUpdated(0.9f);
                yield return null;
            }

            // The request is polled once per frame until done; if the asset is missing or not a
            // Texture2D the field stays null, so the next call tries again.
            if (_sliceGuideTexture == null)
            {
                var reqTexSlice = Resources.LoadAsync<Texture2D>("Textures/Burn_gradient");
                while (!reqTexSlice.isDone)
                {
                    if (onUpdated != null)
                    {
                        onUpdated(0.9f + reqTexSlice.progress * 0.05f);
                    }

                    yield return null;
                }

                _sliceGuideTexture = reqTexSlice.asset as Texture2D;
            }

            if (_defaultBlendTexture == null)
            {
                var reqTexSlice = Resources.LoadAsync<Texture2D>("Textures/All_A");
                while (!reqTexSlice.isDone)
                {
                    if (onUpdated != null)
                    {
                        onUpdated(0.95f + reqTexSlice.progress * 0.05f);
                    }

                    yield return null;
                }

                _defaultBlendTexture = reqTexSlice.asset as Texture2D;
            }
        }

        /// <summary>
        /// Replaces all recorded defaults, so call it again whenever the material set changes.
        /// Passing null clears the defaults and leaves nothing to update.
        /// </summary>
        public void Init(IList<Material> materials)
        {
            _defaultMaterialInfoMap.Clear();

            _materials = materials;
            if (materials == null)
            {
                return;
            }

            foreach (var material in _materials)
            {
                var code = material.GetInstanceID();
                // Every material is forced onto the base shader first, so the properties below are
                // read with the same shader that the later looks write.
                if (material.shader != _baseShader)
                {
                    material.shader = _baseShader;
                }

                var materialInfo = new MaterialInfo();
                materialInfo.MainTexture = material.GetTexture("_MainTex");
                // A material without _BlendTex falls back to the shared default, which is still
                // null if ProcessLoadResources has not loaded it.
                materialInfo.BlendTexture = material.GetTexture("_BlendTex") ?? _defaultBlendTexture;
                materialInfo.Color = material.GetColor("_Color");
                materialInfo.Brightness = material.GetFloat("_Brightness");
                materialInfo.OutlineColor = material.GetColor("_OutlineColor");
                materialInfo.Outline = material.GetFloat("_Outline");

                // Indexer assignment, so a material listed twice just overwrites its own entry.
                _defaultMaterialInfoMap[code] = materialInfo;
            }
        }

        /// <summary>
        /// Counted flags get their count raised even when the bit is already set, so each call
        /// needs a matching TryRemoveShader. The return compares enum numeric values, not bits:
        /// with old = 6, flag = 8 refreshes the materials and returns true, while flag = 4 returns
        /// false with no refresh.
        /// </summary>
        public bool TryChangeShader(ShaderTypeFlag flag)
        {
            if (IsCounterShaderType(flag))
            {
                if (_shaderTypeCounterMap.ContainsKey(flag))
                {
                    ++_shaderTypeCounterMap[flag];
                }
                else
                {
                    _shaderTypeCounterMap[flag] = 1;
                }
            }

            var old = _shaderTypeFlags;
            _shaderTypeFlags |= flag;
            if (flag <= old)
            {
                return false;
            }

            OnUpdateShader();
            return true;
        }

        /// <summary>
        /// For counted flags the bit is cleared only when the count is missing or back to zero, so
        /// two Poisoning requests need two removals; other flags are cleared at once, and the count
        /// never drops below zero. As in TryChangeShader the test is numeric: the refresh runs and
        /// true comes back only when the flag's value exceeds what remains, e.g. flag = 4 with 3
        /// left.
        /// </summary>
        public bool TryRemoveShader(ShaderTypeFlag flag)
        {
            if (IsCounterShaderType(flag))
            {
                if (_shaderTypeCounterMap.ContainsKey(flag) && _shaderTypeCounterMap[flag] > 0)
                {
                    --_shaderTypeCounterMap[flag];
                }

                if (!_shaderTypeCounterMap.ContainsKey(flag) || _shaderTypeCounterMap[flag] == 0)
                {
                    _shaderTypeFlags &= ~flag;
                }
            }
            else
            {
                _shaderTypeFlags &= ~flag;
            }

            if (flag <= _shaderTypeFlags)
            {
                return false;
            }

            OnUpdateShader();
            return true;
        }

        /// <summary>
        /// Maps each buff value to the matching ShaderTypeFlag; any other value returns false and
        /// changes nothing.
        /// </summary>
        public bool TryChangeShader(ShaderTypeFlagForBuffSystem flag)
        {
            switch (flag)
            {
                case ShaderTypeFlagForBuffSystem.Decay:
                    return TryChangeShader(ShaderTypeFlag.Decay);
                case ShaderTypeFlagForBuffSystem.Poisoning:
                    return TryChangeShader(ShaderTypeFlag.Poisoning);
                case ShaderTypeFlagForBuffSystem.Cold:
                    return TryChangeShader(ShaderTypeFlag.Cold);
                case ShaderTypeFlagForBuffSystem.PowerUp:
                    return TryChangeShader(ShaderTypeFlag.PowerUp);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Removal counterpart of the overload above, with the same mapping and the same false for
        /// unmapped values.
        /// </summary>
        public bool TryRemoveShader(ShaderTypeFlagForBuffSystem flag)
        {
            switch (flag)
            {
                case ShaderTypeFlagForBuffSystem.Decay:
                    return TryRemoveShader(ShaderTypeFlag.Decay);
                case ShaderTypeFlagForBuffSystem.Poisoning:
                    return TryRemoveShader(ShaderTypeFlag.Poisoning);
                case ShaderTypeFlagForBuffSystem.Cold:
                    return TryRemoveShader(ShaderTypeFlag.Cold);
                case ShaderTypeFlagForBuffSystem.PowerUp:
                    return TryRemoveShader(ShaderTypeFlag.PowerUp);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Replaces the whole flag set with Default and repaints; the counters and
        /// _onShaderTypeFlags are left as they are.
        /// </summary>
        public void ResetShaderSystem()
        {
            _shaderTypeFlags = ShaderTypeFlag.Default;
            OnUpdateShader();
        }

        /// <summary>
        /// Dead is checked first and ends the call; ActiveSkill only adjusts the outline and falls
        /// through; after that the first set flag in the order Paused, Targeted, Hidden,
        /// Invincible, Immortal, Poisoning, Decay, Cold, PowerUp, Stoned, Frozen, InActivate,
        /// SpawnSkill, Hit, Default, SpawnReady decides the look and returns, so lower flags stay
        /// set but unseen until the higher ones are removed.
        /// </summary>
        private void OnUpdateShader()
        {
            if (_colorSequence != null)
            {
                _colorSequence.Kill();
                _colorSequence = null;
            }

            if (_materials == null)
            {
                return;
            }

            if (HasType(ShaderTypeFlag.Dead))
            {
                // Each material moves to the dissolve shader with the gradient as its main
                // texture, and _Progress is tweened linearly from 1 to 0 over 1.5 seconds.
                foreach (var material in _materials)
                {
                    material.shader = _burnDissolveShader;
                    material.SetTexture("_MainTex", _sliceGuideTexture);
                    
                    var from = 1f;
                    material.SetFloat("_Progress", from);

                    // The field is reassigned on each pass, so it ends up holding the last
                    // material's sequence.
                    _colorSequence = DOTween.Sequence()
                        .Append(material.DOFloat(0, "_Progress", 1.5f).SetEase(Ease.Linear));
                }

                return;
            }

            // The outline color set here stays only when none of the flags below is set, since
            // every later branch writes _OutlineColor.
            if (HasType(ShaderTypeFlag.ActiveSkill))
            {
                var color = new Color32(255, 200, 020, 255);
                foreach (var material in _materials)
                {
                    material.shader = _baseShader;

                    material.SetColor("_OutlineColor", color);
                }

                _onShaderTypeFlags |= ShaderTypeFlag.ActiveSkill;
            }
            else if (IsOnType(ShaderTypeFlag.ActiveSkill))
            {
                foreach (var material in _materials)
                {
                    material.shader = _baseShader;
                }

                _onShaderTypeFlags &= ~ShaderTypeFlag.ActiveSkill;
            }

            // Paused and Hit are the only branches that write a fixed _Brightness (0.8 here);
            // textures are put back first because the Dead look replaces _MainTex.
            if (HasType(ShaderTypeFlag.Paused))
            {
                var color1 = new Color32(250, 200, 000, 255);
                var color2 = new Color32(130, 120, 050, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetFloat("_Brightness", 0.8f);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Only _Color changes, to green; brightness and outline are the recorded values.
            if (HasType(ShaderTypeFlag.Targeted))
            {
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", Color.green);
                    material.SetFloat("_Brightness", materialInfo.Brightness);
                    material.SetColor("_OutlineColor", materialInfo.OutlineColor);
                    material.SetFloat("_Outline", materialInfo.Outline);
                }

                return;
            }

            // Like every branch below except Hit and Default, this one leaves _Brightness alone,
            // so it keeps what the previous look wrote, such as 1.6 after Hit or 0.8 after Paused.
            // The tint here has alpha 55 of 255.
            if (HasType(ShaderTypeFlag.Hidden))
            {
                var color1 = new Color32(0, 15, 55, 55);
                var color2 = new Color32(80, 115, 135, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.Invincible))
            {
                var color1 = new Color32(255, 255, 100, 255);
                var color2 = new Color32(255, 255, 120, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.Immortal))
            {
                var color1 = new Color32(255, 150, 150, 255);
                var color2 = new Color32(255, 100, 100, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Poisoning, Decay and Cold are checked in this order, so with several counted effects
            // active the first listed one shows.
            if (HasType(ShaderTypeFlag.Poisoning))
            {
                var color1 = new Color32(150, 255, 150, 255);
                var color2 = new Color32(20, 20, 20, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.Decay))
            {
                var color1 = new Color32(220, 90, 255, 255);
                var color2 = new Color32(150, 20, 150, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Frozen and InActivate below reuse these exact colors.
            if (HasType(ShaderTypeFlag.Cold))
            {
                var color1 = new Color32(150, 255, 255, 255);
                var color2 = new Color32(000, 150, 150, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.PowerUp))
            {
                var color1 = new Color32(255, 204, 102, 255);
                var color2 = new Color32(255, 150, 050, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.Stoned))
            {
                var color1 = new Color32(130, 130, 130, 255);
                var color2 = new Color32(020, 020, 020, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.Frozen))
            {
                var color1 = new Color32(150, 255, 255, 255);
                var color2 = new Color32(000, 150, 150, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            if (HasType(ShaderTypeFlag.InActivate))
            {
                var color1 = new Color32(150, 255, 255, 255);
                var color2 = new Color32(000, 150, 150, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Keeps the recorded tint and only swaps in a dark outline of width 3.5.
            if (HasType(ShaderTypeFlag.SpawnSkill))
            {
                var color2 = new Color32(020, 020, 020, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", materialInfo.Color);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Brightens the recorded tint with _Brightness 1.6, which stays on the material until
            // a branch that writes _Brightness runs.
            if (HasType(ShaderTypeFlag.Hit))
            {
                var color2 = new Color32(020, 020, 020, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", materialInfo.Color);
                    material.SetFloat("_Brightness", 1.6f);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }

                return;
            }

            // Restores every recorded property, undoing any earlier look; it comes before
            // SpawnReady, so SpawnReady shows only when Default is not in the set.
            if (HasType(ShaderTypeFlag.Default))
            {
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", materialInfo.Color);
                    material.SetFloat("_Brightness", materialInfo.Brightness);
                    material.SetColor("_OutlineColor", materialInfo.OutlineColor);
                    material.SetFloat("_Outline", materialInfo.Outline);
                }

                return;
            }

            // Last in the order; it needs no return because the method ends here.
            if (HasType(ShaderTypeFlag.SpawnReady))
            {
                var color1 = Color.white;
                var color2 = new Color32(100, 100, 100, 255);
                foreach (var material in _materials)
                {
                    var materialInfo = _defaultMaterialInfoMap[material.GetInstanceID()];

                    material.shader = _baseShader;

                    material.SetTexture("_MainTex", materialInfo.MainTexture);
                    material.SetTexture("_BlendTex", materialInfo.BlendTexture);
                    material.SetColor("_Color", color1);
                    material.SetColor("_OutlineColor", color2);
                    material.SetFloat("_Outline", 3.5f);
                }
            }
        }

        /// <summary>
        /// Only Decay, Poisoning and Cold keep request counts; every other flag, PowerUp included,
        /// is a plain on/off bit, and a combined value matches no case so it counts as uncounted.
        /// </summary>
        private bool IsCounterShaderType(ShaderTypeFlag flag)
        {
            switch (flag)
            {
                case ShaderTypeFlag.Decay:
                case ShaderTypeFlag.Poisoning:
                case ShaderTypeFlag.Cold:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when any bit of flag is in the current union.
        /// </summary>
        private bool HasType(ShaderTypeFlag flag)
        {
            return (_shaderTypeFlags & flag) != 0;
        }

        /// <summary>
        /// Same test against _onShaderTypeFlags, the looks already applied.
        /// </summary>
        private bool IsOnType(ShaderTypeFlag flag)
        {
            return (_onShaderTypeFlags & flag) != 0;
        }
    }
}
