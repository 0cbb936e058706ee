/// <summary>
/// Holds tunable stat limits such as armor floors and attack and move speed bounds; the class
/// itself applies none of them.
/// </summary>
public class StatusRule {
    public float CriticalDamageIncreasingRate = 2f;
    public float MinimumArmor = -99;
    public float MinimumMagicResistance = -99;
    public float MinimumAttackSpeed = 0.1f;
    public float MaximumAttackSpeed = 2.5f;
    public float MinimumAttackSpeedMultiplier = 0.1f;
    public float MaximumAttackSpeedMultiplier = 5;
    public float MinimumMoveSpeedMultiplier = 0.1f;
    public float MaximumMoveSpeedMultiplier = 5;
    /// <summary>
    /// The private constructor leaves Data as the only instance.
    /// </summary>
    private StatusRule() { }
    public static StatusRule Data = new StatusRule();
}
