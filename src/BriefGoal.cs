/*
 * Shows a goal entry whose sprite swaps between a complete and an incomplete image. When marked
 * complete, the child "cross" is moved onto the "briefGoalText" child and stretched to its width.
 * Awake must run before Complete or ShowComponents, since it finds the cross.
 */
using UnityEngine;

public class BriefGoal : MonoBehaviour 
{
	public Sprite m_CompleteSprite;
	public Sprite m_IncompleteSprite;
	
	private Transform m_Cross;
	private bool m_IsComplete;

	public bool Complete
	{
		set
		{
			m_IsComplete = value;
            (renderer as SpriteRenderer).sprite = m_IsComplete ? m_CompleteSprite : m_IncompleteSprite;
			ShowCross();
		}
	}

	void Awake()
	{
		m_IsComplete = false;
		m_Cross = transform.FindChild("cross");
	}

	public void ShowComponents(bool isTrue)
	{		
		renderer.enabled = isTrue;
		GetComponentInChildren<MeshRenderer>().renderer.enabled = isTrue;
		m_Cross.renderer.enabled = isTrue && m_IsComplete;
	}

    private void ShowCross()
    {
        if (m_IsComplete)
        {
            TextMesh briefGoalText = transform.FindChild("briefGoalText").GetComponent<TextMesh>();
            Vector2 textSize = briefGoalText.GetPixelSize();

            m_Cross.transform.position = new Vector3(
                briefGoalText.transform.position.x + textSize.x * 0.5f,
                briefGoalText.transform.position.y + textSize.y * 0.15f,
                briefGoalText.transform.position.z);

            // Stretches the cross horizontally so its sprite spans the text: text 200 pixels wide
            // over a sprite rect 50 wide gives an x scale of 4.
            m_Cross.transform.localScale = new Vector3(
                textSize.x / (m_Cross.renderer as SpriteRenderer).sprite.rect.width,
                m_Cross.transform.localScale.y,
                m_Cross.transform.localScale.z);
        }
    }
}
