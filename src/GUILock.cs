/// <summary>
/// Who holds the input lock taken through Control.TryTakeLock: a dialogue, an in-game UI button,
/// or a pick of a construct in the castle.
/// </summary>
public enum GUILock
{
    dialogue,
    ingameUI,
    pick
}
