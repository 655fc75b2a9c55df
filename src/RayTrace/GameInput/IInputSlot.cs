namespace Raytrace.GameInput
{
    /// <summary>
    /// An element that takes a slot of the player's inventory.
    /// </summary>
    public interface IInputSlot
    {
        EffectorTypeEnum EffectorType();
    }
}
