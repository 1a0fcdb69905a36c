/// <summary>
/// Three notification kinds, implicitly numbered 0 to 2 in declared order.
/// </summary>
public enum NotifyOf
{
    trapDamaged,
    trapDestroyed,
    princess
}
