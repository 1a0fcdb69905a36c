/// <summary>
/// Three lock tiers with implicit values 0 to 2, none first.
/// </summary>
public enum LockTier
{
    none,
    silver,
    gold
}
