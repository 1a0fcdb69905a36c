/// <summary>
/// Trap kinds numbered 0 to 26, alphabetical up to Treadmill, with Boulder, IronMaiden and
/// SparkMinion appended after it.
/// </summary>
public enum TrapType
{
    AC,
    AcidDripper,
    BombMinion,
    Boot,
    Buzzsaw,
    Crossbow,
    CupidBot,
    DecoyPrincess,
    FatTroll,
    FireballCannon,
    Generator,
    Laser,
    MassiveMinion,
    MedicMinion,
    Minion,
    PirateCannon,
    SlotMachine,
    Spikes,
    Stomper,
    Tentacles,
    TeslaCoil,
    ToxicVent,
    TrapDoor,
    Treadmill,
    Boulder,
    IronMaiden,
    SparkMinion
}
