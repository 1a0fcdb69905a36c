/// <summary>
/// Three powerup kinds, implicitly numbered 0 to 2 in declared order.
/// </summary>
public enum Powerup
{
    doomsday,
    shield,
    megaScream,
}
