using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Crossfade helper: this object fades in as a background while the target obstacle fades out, and
/// then this object destroys itself.
/// </summary>
public class FadingObject : MonoBehaviour
{
	// Fields
    private SpriteRenderer m_SpriteRenderer;
    private LevelObject m_LevelObject;
    private Obstacle m_Target;
    private List<GameObject> m_MiscObjects;

    void Awake()
    {
        // get components
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        m_LevelObject = GetComponent<LevelObject>();

        // set alpha to 0 at start
        m_SpriteRenderer.material.color = new Color(1f, 1f, 1f, 0);
    }
	
	// methods
    /// <summary>
    /// Fading duration is defined by Fading.Time otherwise this method wouldn't be called.
    /// </summary>
    /// <param name="sprite">Background behind fading object (optional)</param>
    /// <param name="time">duration of fading in seconds</param>
    /// <param name="target">Next stage of fading object</param>
    public void ActivateFading(Sprite sprite, float time, Obstacle target)
    {
        // stop other tweens which might exist
        StopAllTweeners();

        // copy sorting
        renderer.sortingLayerID = target.renderer.sortingLayerID;
        // Matches the target's sorting so the crossfade draws in the same place in the order.
        renderer.sortingOrder = target.renderer.sortingOrder;

        if (target is StandSwitch)
        {
            List<GameObject> list = ((StandSwitch)target).GetObjectsForFading();
            foreach (GameObject obj in list)
            {
                // Reparents the stand switch's extra objects so they go away with this object when
                // it is destroyed.
                obj.transform.parent = transform;
            }
        }

        // optional. if null, the last image will be visible too for a little while, hard to explain. only using on object - handled that way.
        if (target is ObstacleCreatureFake)
        {
            // For creature fakes the background sprite is left unchanged.
            sprite = null;
        }
        else
        {
            m_SpriteRenderer.sprite = sprite;
        }

        // set sortpoint
        m_LevelObject.SortPoint = target.ObjectLevelObject.SortPoint;

        // set target
        m_Target = target;

        // tweens
        Hashtable background = iTween.Hash("time", time, "alpha", 1f, "easetype", iTween.EaseType.easeInQuad);
        // Children fade too only for stand switches, matching the objects reparented above.
        Hashtable targetObj = iTween.Hash("time", time, "includechildren", target is StandSwitch, "alpha", 0f, "easetype", iTween.EaseType.easeInExpo);
        iTween.FadeTo(gameObject, background);
        if (m_Target != null)
        {
            iTween.FadeTo(m_Target.gameObject, targetObj);
        }

        // Keeps the build icon from fading along with the switch's children.
        StopFadingForIcons(target);

        // finish fading once the time has passed
        CancelInvoke("OnFinishFade");
        // Cancels any pending finish first so only one OnFinishFade fires per fade.
        Invoke("OnFinishFade", time); 
    }

    /// <summary>
    /// Is being called when fading of an object is finished. target is object which was faded, gameObject is background object
    /// </summary>
    private void OnFinishFade()
    {
        // Tweens must stop before the alpha is reset, or a running fade would overwrite it.
        StopAllTweeners();

        // if target still exists, set it to its final state
        if (m_Target != null)
        {
            // set target to final state
            m_Target.renderer.material.color = new Color(1f, 1f, 1f, 1f);

            // Child sprites are reset individually because setting the target's own material does
            // not touch its children.
            foreach (Transform child in m_Target.transform)
            {
                iTween.Stop(child.gameObject);
                if (child.GetComponent<SpriteRenderer>() != null)
                {
                    child.renderer.material.color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }

        // Destroy this object
        Destroy(gameObject);
    }

    /// <summary>
    /// Updates the Time value on a running animation
    /// </summary>
    /// <param name="newTime">new time value</param>
    public void UpdateTime(float newTime)
    {
        // stop other tweens which might exist
        StopAllTweeners();

        // tweens
        Hashtable background = iTween.Hash("time", newTime, "alpha", 1f, "easetype", iTween.EaseType.easeInQuad);
        Hashtable targetObj = iTween.Hash("time", newTime, "includechildren", m_Target is StandSwitch, "alpha", 0f, "easetype", iTween.EaseType.easeInExpo);
        iTween.FadeTo(gameObject, background);
        if (m_Target != null)
        {
            iTween.FadeTo(m_Target.gameObject, targetObj);
        }

        StopFadingForIcons(m_Target);

        // finish fading once the new time has passed
        CancelInvoke("OnFinishFade");
        // Restarts the finish timer from now, so the remaining time becomes newTime.
        Invoke("OnFinishFade", newTime); 
    }

    private void StopFadingForIcons(Obstacle target)
    {
        if (target is StandSwitch)
        {
            iTween.Stop(((StandSwitch)target).m_BuildIcon.gameObject);
        }
    }

    /// <summary>
    /// Stops all running animations
    /// </summary>
    private void StopAllTweeners()
    {
        // stop other tweens which might exist
        iTween.Stop(gameObject);
        if (m_Target != null)
        {
            iTween.Stop(m_Target.gameObject);

            foreach (Transform child in m_Target.transform)
            {
                iTween.Stop(child.gameObject);
            }
        }
    }
}
