using System;
using UnityEngine.Events;

[Serializable] public class BoolEvent : UnityEvent<bool>
{
}

[Serializable] public class FloatEvent : UnityEvent<float>
{
}

[Serializable] public class RaySegmentEvent : UnityEvent<RaySegment>
{
}
