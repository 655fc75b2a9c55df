/*
 * Holds a RayColor set in the Inspector and exposes it read-only.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ColorTag : MonoBehaviour
{
    [SerializeField]
    private RayColor _color;
    public RayColor Color => _color;
}
