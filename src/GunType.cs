/// <summary>
/// Strength of a gun attack's effect, from the weakest shot to a tower's shot. VFXController keeps
/// one shot effect and one impact effect per value, in this order.
/// </summary>
public enum GunType
{
    WEAK,
    MEDIUM,
    STRONG,
    STRONGEST,
    TOWER,
}
