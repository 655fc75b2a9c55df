using System;
using UnityEngine;

/// <summary>
/// Materials and particle colours of one ray colour.
/// </summary>
[Serializable]
public class RayViewSettings
{
    public RayColor Color;
    public Material Material;
    public Color ParticleColor;
    public Material ReceiverMaterial;
    public Material DeintersectorMaterial;
    public Color DeintersectorParticleColor;
}
