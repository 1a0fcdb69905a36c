/// <summary>
/// Quad kinds, implicitly 0 to 13; collider and cross-section entries take 0 to 4.
/// </summary>
public enum QuadID
{
    wallCrossSection,
    floorCrossSection,
    floorCollider,
    floorColliderCrossSection,
    wallCollider,

    wall,
    wallDark,
    wallVac,
    floorEmpty,
    floorLight,
    floorDark,
    floorVacLight,
    floorVacDark,
    landing,
}
