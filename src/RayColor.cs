/// <summary>
/// Colours of rays and of the effectors that react to them; Any matches every colour (Timer).
/// </summary>
public enum RayColor
{
    None,
    Red,
    Green,
    Blue,
    Yellow,
    Cyan,
    Magenta,
    White,
    Any
}
