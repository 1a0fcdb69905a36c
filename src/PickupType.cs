/// <summary>
/// Four pickup kinds, implicitly numbered 0 to 3 in declared order.
/// </summary>
public enum PickupType
{
    doomShekel,
    scream,
    evilness,
    powerup
}
