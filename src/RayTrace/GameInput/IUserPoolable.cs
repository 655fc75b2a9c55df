namespace Raytrace.GameInput
{
    /// <summary>
    /// An element the player can take back off the field.
    /// </summary>
    public interface IUserPoolable
    {
        void ReturnToPool();
    }
}
