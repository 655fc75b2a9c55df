/// <summary>
/// Elements the player places. The order indexes ResourceManager's prefab paths and the sprites.
/// </summary>
public enum EffectorTypeEnum
{
    Mirror,
    Deintersector
}
