/*
 * Shows one of two inspector-assigned sprites, green or red, on this object's SpriteRenderer when
 * asked.
 */
using UnityEngine;

public class VillaFrame : MonoBehaviour
{
    public Sprite m_green;
    public Sprite m_red;
    private SpriteRenderer m_renderer;

    void Awake()
    {
        // SetGreen and SetRed use this cached renderer, so it must be set before they run.
        m_renderer = GetComponent<SpriteRenderer>();
    }

    public void SetGreen()
    {
        m_renderer.sprite = m_green;
    }

    public void SetRed()
    {
        m_renderer.sprite = m_red;
    }
}
