/// <summary>
/// Floor colours. The order must match Quads.colorNames, since the int value selects the quad
/// block; none is not a colour block, so it comes after the five colours.
/// </summary>
public enum Colors
{
    blue,
    green,
    purple,
    red,
    yellow,
    none
}
