/// <summary>
/// Adds no members of its own; everything it does comes from WindowBase.
/// </summary>
public class QuitWindow : WindowBase
{
}
