/// <summary>
/// Which way a placed construct looks; Left mirrors it along x.
/// </summary>
public enum Facing
{
    Left,
    Right
}
