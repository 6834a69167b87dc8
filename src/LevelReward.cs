/*
 * Switches a reward sprite and its child bonus sprite between a raised drawing order and a base
 * order, and offers setters for the bonus object's visibility and the displayed frame.
 */
using UnityEngine;

public class LevelReward : MonoBehaviour
{
    SpriteRenderer m_BonusRenderer;

    void Awake() 
    {
        m_BonusRenderer = transform.FindChild("levelBonusReward").GetComponentInChildren<SpriteRenderer>();

        // Starts unflagged, so both renderers sit at sorting order 1; m_BonusRenderer must be
        // found first because the setter writes to it.
        Flagged = false;
    }

    public bool Flagged
    {
        get { return m_IsFlagged; }
        set
        {
            m_IsFlagged = value;

            if (m_IsFlagged)
            {
                //flag for level unlocking reward unlocked
                renderer.sortingOrder = 4;
                m_BonusRenderer.sortingOrder = 5;

            }
            else
            {
                renderer.sortingOrder = 1;
                m_BonusRenderer.sortingOrder = 1;
            }

        }
    }
    public bool BonusDesignCompleted { set { transform.FindChild("levelBonusReward").gameObject.SetActive(value); } }

    bool m_IsFlagged;

    public int RewardFrame { set { GetComponent<FrameAssist>().Frame = value; } }
}
