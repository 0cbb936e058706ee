namespace FenbeTia
{
    /// <summary>
    /// Changes the player's mana: Value + LevelAddValue * (level - 1), capped by MaxValue when
    /// above 0; added, or multiplied when IsRate.
    /// </summary>
    public class BehaviourDescSkillManaChange : BehaviourDescription
    {
        public float Value;
        public float LevelAddValue;
        public float MaxValue;
        public bool IsRate;
    }
}
