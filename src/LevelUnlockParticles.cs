/*
 * Holds a region tag and moves a particle object onto a target's position, hiding it when the
 * target is null; SetActive also restarts the particles when shown.
 */
using UnityEngine;

public class LevelUnlockParticles : MonoBehaviour
{
    public LevelMenu.Region Region
    {
        set { m_CurrentRegion = value; }
        get{ return m_CurrentRegion; }
    }

    public GameObject Target
    {
        set
        {
            gameObject.SetActive(value != null);
            if (value)
                transform.position = value.transform.position;
        }
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);

        if (value)
            particleSystem.Play();
    }

    LevelMenu.Region m_CurrentRegion;
}
