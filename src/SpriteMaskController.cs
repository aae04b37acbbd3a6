/*
 * On enable, reads the sprite's inner UV rectangle into "_CustomUVS" on the shared material, which
 * every renderer sharing it sees.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteMaskController : MonoBehaviour
{
    //A reference to your mask:
    private SpriteRenderer m_spriteRenderer;
    private Vector4 m_uvs;

    void OnEnable()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_uvs = UnityEngine.Sprites.DataUtility.GetInnerUV(m_spriteRenderer.sprite);
        m_spriteRenderer.sharedMaterial.SetVector("_CustomUVS", m_uvs);
    }
}
