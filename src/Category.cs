/// <summary>
/// Shop categories in tab order; the int value sets the tab's depth.
/// </summary>
public enum Category
{
    auto,
    minion,
    manual,
    skip
}
