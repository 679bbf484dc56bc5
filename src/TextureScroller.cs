/*
 * Scrolls the material's main texture by adding scrollDirection times scrollRate per second to an
 * offset on every frame.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
    public Material material;
    public Vector2 scrollDirection = Vector2.zero;
    public float scrollRate = 1;

    Vector2 vOffset = Vector2.zero;

    // Update is called once per frame
    void Update ()
    {
        if (material != null)
        {
            vOffset += (scrollDirection * scrollRate * Time.deltaTime);
            // The offset is set on this material itself, so every renderer that shares it scrolls
            // together.
            material.SetTextureOffset("_MainTex", vOffset);
        }
	}
}
