using UnityEngine;

/// <summary>
/// The burst shown over a part of a ray that was cut or removed.
/// </summary>
public class RayDestroyFx : MonoBehaviour
{
    [SerializeField] float _lifetime = 1f;

    public class Data
    {
        public Vector3 DebugDir;
        public Vector3 Start;
        public Vector3 End;
        public long Id;
        public RayColor RayColor;
    }

    /// <summary>
    /// Stretches the effect from Start to End in the ray's particle colour, then destroys it after
    /// its lifetime.
    /// </summary>
    public static void Play(Data data)
    {
        var fx = Instantiate(ResourceManager.Objects.LaserDestroy, data.Start, Quaternion.identity);
        var span = data.End - data.Start;
        if (span != Vector3.zero)
        {
            fx.transform.forward = span;
        }
        fx.transform.localScale = fx.transform.localScale.OverrideAtIndex(2, span.magnitude);

        var settings = ResourceManager.RayRecipes.Settings(data.RayColor);
        foreach (var ps in fx.GetComponentsInChildren<ParticleSystem>())
        {
            var m = ps.main;
            m.startColor = new ParticleSystem.MinMaxGradient(settings.ParticleColor);
        }

        Destroy(fx.gameObject, fx._lifetime);
    }
}
