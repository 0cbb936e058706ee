/*
 * Selects which floating text to show; the buff and attack object descriptions each hold one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FenbeTia
{
    /// <summary>
    /// FloatingText에 대한 정의
    /// </summary>
    public class FloatingTextDescription
    {
        /// <summary>
        /// StringEnumConverter reads and writes members by name, so renaming a member breaks
        /// existing data while reordering does not.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FloatingTextType
        {
            Pause,
            Cold,
            Frozen,
            Stoned,
            Confused,
            Seige,
            Stun,
            Sleep,
            Silenced,
            Feared,
            Taunted,
            Aiming,
            Hidden,
            Immortal,
            Invincible,
            Haste,
            Powerup,
            Weaken,
            Bless,
            Curse,
            Shield,
            Spellshield,
            Guard,
            Slow,
        }

        /// <summary>
        /// Populate fills a missing TextType with the enum default, Pause, the zero value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public FloatingTextType TextType;
    }
}
