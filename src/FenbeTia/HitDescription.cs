namespace FenbeTia
{
    /// <summary>
    /// How an attack object hits: whether the hit can be ignored by a buff, and its effect and sound.
    /// </summary>
    public class HitDescription
    {
        public HitCategory HitCategory;
        public string HitEffectPath;
        public string HitSoundPath;
    }
}
