using System.Collections;
using UnityEngine;

/// <summary>
/// Materials loaded from asset bundles keep references to shaders built for another player;
/// each renderer's material gets the player's own shader of the same name again.
/// </summary>
public class MaterialUpdater
{
    public IEnumerator UpdateDeprecatedMaterials()
    {
        yield return null;
        foreach (Renderer renderer in Object.FindObjectsOfType<Renderer>())
        {
            Material material = renderer.sharedMaterial;
            if (material != null && material.shader != null)
            {
                Shader shader = Shader.Find(material.shader.name);
                if (shader != null)
                {
                    material.shader = shader;
                }
            }
        }
    }
}
