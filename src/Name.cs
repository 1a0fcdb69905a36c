/// <summary>
/// Contract for any type that returns a name string through GetName.
/// </summary>
public interface Name
{
    string GetName();
}
