namespace Revolution
{
    /// <summary>
    /// How an attacker's damage reaches an auto and its pilot. NONE (also named NORMAL) is the
    /// default for every unit; the Oso switches between the other kinds.
    /// </summary>
    public enum SpecialDamageType
    {
        NONE,
        NORMAL = NONE,
        BOTH_AUTO_AND_PILOT,
        IGNORE_PILOT
    }
}
