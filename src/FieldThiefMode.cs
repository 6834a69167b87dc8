/*
 * Field variant that the player clicks in thief mode to send the thief-mode worker there. Hovering
 * decides from the objects on the field whether it can be clicked and, if so, shows the indicator.
 * A click passes a chain of checks before it calls Goto.
 */
using UnityEngine;


public class FieldThiefMode : Field
{
	// Fields
	private bool m_canClick;

    protected override void Awake()
    {
        base.Awake();
        m_canClick = true;

        renderer.sortingLayerName = "Default";

        // Write-only property: true moves the field to the Ignore Raycast layer, false moves it to
        // Default.
        IgnoreCollisionsOnField = true;
    }
	
	// Properties
    public bool IgnoreCollisionsOnField
    {
        set
        {
            int layer = value ? LayerMask.NameToLayer("Ignore Raycast") : LayerMask.NameToLayer("Default");
            gameObject.layer = layer;
        }
    }
	
	// methods
    public virtual void OnSortedMouseUp()
    {
        if (!m_canClick)
        {
            return;
        }

        if (GameWorld.Instance.IsLevelFinished)
        {
            return;
        }

        // The checks run in order, so an unreachable field clicked while the worker is busy shows
        // only the Busy subtitle.
        if (GameWorld.Instance.ThiefModeWorker.ThiefModeEscaping ||
            GameWorld.Instance.ThiefModeWorker.Busy)
        {
            IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.Busy, false);
            return;
        }

        if (!IsReachable)
        {
            Singleton<AudioManager>.Instance.PlayFX("g_path_blocked", transform, 1.0f); 
            IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoAcess, false);
            return;
        }

        GameWorld.Instance.ThiefModeWorker.Goto(this);
    }

    public void OnSortedMouseEnter()
    {
        // Any dead object makes the field unclickable. With no objects, m_canClick keeps its last
        // value.
        if ( m_Objects.Count != 0)
        {

            foreach (ObjectBase obj in m_Objects)
            {
                //handles exploranodes
                if (obj.isDead())
                {
                    m_canClick = false;
                    break;
                }

                m_canClick = true;
            }
        }

        if (m_canClick)
        {
            IngameMenu.Instance.Indicator.FieldObj = this;
        }
    }

    public void OnSortedMouseExit()
    {
        IngameMenu.Instance.Indicator.FieldObj = null;
    }
}
