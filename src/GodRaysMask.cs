using UnityEngine;

/// <summary>
/// Moves the god-ray mask texture and sizes the magic particle emitter.
/// </summary>
public class GodRaysMask : MonoBehaviour
{
    public Renderer GodRaysRenderer;
    public ParticleSystem magicParticles;
    public Transform[] flares;

    /// <summary>
    /// Returns the mask offset of the first material in <see cref="GodRaysRenderer"/>
    /// </summary>
    public Vector2 GetMaskOffset()
    {
        // Renderer.material makes an instance, so offsets apply to this renderer only.
        return GodRaysRenderer.material.GetTextureOffset("_Mask");
    }

    /// <summary>
    /// Set the mask offset on the first material in <see cref="GodRaysRenderer"/>
    /// </summary>
    public void SetMaskOffset(Vector2 offset)
    {

        GodRaysRenderer.material.SetTextureOffset("_Mask", new Vector2(offset.x, offset.y));
    }

    public void UpdateMagicParticleScale(Vector3 magicParticleScale)
    {
        magicParticles.transform.localScale = magicParticleScale;
    }

    public void UpdateMagicParticle(float length)
    {
        var shape = magicParticles.shape;
        // The shape module is a handle onto the system, so setting radius applies without
        // assigning it back.
        shape.radius = length;
    }
}
