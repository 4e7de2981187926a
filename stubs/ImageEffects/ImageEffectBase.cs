// Stand-in for Unity Standard Assets' ImageEffectBase (Unity 4 image effects): the base of a camera
// image effect, with the material made on first use from the effect's shader.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    Material m_material;

    /// <summary>Turns the effect off when its material cannot be made.</summary>
    protected virtual void Start()
    {
        if (material == null)
            enabled = false;
    }

    /// <summary>Made from the shader "Hidden/" + the effect's class name; not saved with the scene.</summary>
    protected Material material
    {
        get
        {
            if (m_material == null)
            {
                m_material = new Material(Shader.Find("Hidden/" + GetType().Name));
                m_material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_material;
        }
    }
}
