/*
 * Groups the four child particle systems of a diver's wake and switches their emission on and off
 * together. Awake finds them by child name and registers with a parent Diver when there is one. It
 * then starts all four with emission off, so nothing shows until PlayAll.
 */
using UnityEngine;

public class DiverParticles : MonoBehaviour
{
    private ParticleSystem m_BubbleBig;
    private ParticleSystem m_BubbleSmall;
    private ParticleSystem m_CircleWake;
    private ParticleSystem m_CircleWakeShadow;

    void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.name == "BubbleWakeBig")
            {
                m_BubbleBig = child.GetComponent<ParticleSystem>();
            }
            else
                if (child.name == "BubbleWakeSmall")
                {
                    m_BubbleSmall = child.GetComponent<ParticleSystem>();
                }
                else
                    if (child.name == "CircleWake")
                    {
                        m_CircleWake = child.GetComponent<ParticleSystem>();
                    }
                    else
                        if (child.name == "CircleWakeShadow")
                        {
                            m_CircleWakeShadow = child.GetComponent<ParticleSystem>();
                        }

        }
        if (transform.parent != null)
        {
            Diver diver = transform.parent.GetComponent<Diver>();
            if (diver != null)
            {
                diver.SetDiverParticles(this);
            }
        }

        // The systems keep playing from here on. StopAll and PlayAll only toggle emission, so
        // particles already emitted live out their lifetime.
        StopAll();
        m_BubbleSmall.Play();
        m_CircleWake.Play();
        m_CircleWakeShadow.Play();
        m_BubbleBig.Play();
    }
	
	// methods
	    public void StopAll()
    {
        m_BubbleBig.enableEmission = false;
        m_BubbleSmall.enableEmission = false;
        m_CircleWake.enableEmission = false;
        m_CircleWakeShadow.enableEmission = false;
    }

    public void PlayAll() 
    {
        m_CircleWake.enableEmission = true;
        m_CircleWakeShadow.enableEmission = true;
        // Wake circles start at once and bubbles half a second later, through a by-name Invoke of
        // PlaySecondPart.
        Invoke("PlaySecondPart", 0.5f);
    }

    void PlaySecondPart()
    {
        m_BubbleSmall.enableEmission = true;
        m_BubbleBig.enableEmission = true;
    }
}
