namespace Raytrace.GameInput
{
    /// <summary>
    /// Switches for what the player's input may do; a level may turn them off.
    /// </summary>
    public static class GameInputModifier
    {
        public static bool Rotate = true;
    }
}
