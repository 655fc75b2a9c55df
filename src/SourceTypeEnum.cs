/// <summary>
/// What started a ray segment.
/// </summary>
public enum SourceTypeEnum
{
    Default,
    Intersection,
    FrontHit
}
