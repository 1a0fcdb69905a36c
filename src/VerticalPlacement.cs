/// <summary>
/// Three placements, implicitly numbered 0 to 2: floor, wall, then ceiling.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public enum VerticalPlacement
{
    floor,
    wall,
    ceiling
}
