namespace Revolution
{
    /// <summary>
    /// Side of a unit or team in combat. NONE is an empty auto, which belongs to no side until a
    /// pilot boards it.
    /// </summary>
    public enum Alignment
    {
        ALLY,
        ENEMY,
        NONE
    }
}
