using RayTrace.GUI;

/// <summary>
/// Shown when the next level lies in a box that is still locked.
/// </summary>
public class CheatNextBoxPopup : WindowBase
{
    LevelGroup _box;

    public void Init(LevelGroup box)
    {
        _box = box;
        Show();
    }
}
