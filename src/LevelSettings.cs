/*
 * Serializable tuning values for a level: timings, movement speed, tolerances, segment length,
 * bounds padding and raycast buffer size.
 */
using System;
 

[Serializable] public class LevelSettings
{
    public int ScreenSleepsAfterSeconds = 300;
    public float ClickTime = 0.2f;

    public float Speed = 8.5f;
    public float TileTolerance = .5f;
    public float DirectionDotTolerance = .1f;
    public float MaxSegmentLength = 30;
    public float BoundsExpandDelta = 10;

    public int RaycastNonAllocCount = 100;
}
