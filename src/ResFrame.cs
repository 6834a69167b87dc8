/*
 * Resource counter frame that can flash a red overlay. Awake finds the object's own GuiBehavior
 * and the "resRedFrame" child, makes the red overlay transparent, and sets both frames
 * non-clickable. Blink, run as a coroutine, fades the red overlay in and out and schedules
 * StopBlink after four tween legs. StopBlink halts the tween, hides the overlay and cancels any
 * pending call, and m_IsBlinking guards both paths.
 */
using UnityEngine;
using System.Collections;

public class ResFrame : MonoBehaviour
{
    private GuiBehavior m_NormalFrame;
    private GuiBehavior m_RedFrame;
    private bool m_IsBlinking;
    
    private static float BLINK_TIME = 0.25f;
    private static Hashtable BLINK_PARAMS = iTween.Hash( "time", BLINK_TIME,
                                                         "alpha", 1f,
                                                         "looptype", iTween.LoopType.pingPong );
    private static Color TRANSPARENT = new Color(1f, 1f, 1f, 0f) ;

    public string LabelCount
    {
        set
        {
            if( m_NormalFrame != null )
            {
                m_NormalFrame.Label.text = value;
            }
        }
    }

    public int ResourceFrame
    {
        set
        {
            if (m_NormalFrame != null)
            {
                m_NormalFrame.FrameGlobal = value;
            }
            if (m_RedFrame != null)
            {
                m_RedFrame.FrameGlobal = value;
            }
        }
    }

    void Awake()
    {
        m_IsBlinking = false;

        m_NormalFrame = gameObject.transform.GetComponent<GuiBehavior>();
        m_RedFrame = gameObject.transform.FindChild("resRedFrame").GetComponent<GuiBehavior>();

        // The red overlay starts fully transparent, and the blink tween ping-pongs its alpha
        // between this and 1.
        m_RedFrame.renderer.material.color = TRANSPARENT;

        m_NormalFrame.Clickable = false;
        m_RedFrame.Clickable = false;
    }

    public IEnumerator Blink()
    {
        m_IsBlinking = true;

        yield return new WaitForSeconds(0.01f);

        // A StopBlink during the wait has called the blink off.
        if (!m_IsBlinking)
        {
            yield break;
        }

        iTween.FadeTo(m_RedFrame.gameObject, BLINK_PARAMS);

        // With BLINK_TIME at 0.25, StopBlink fires after 1 second, which covers two full fade-in
        // and fade-out cycles.
        Invoke("StopBlink", BLINK_TIME * 4);
    }

    public void StopBlink()
    {
        if (m_IsBlinking)
        {
            iTween.Stop(m_RedFrame.gameObject);
            m_RedFrame.renderer.material.color = TRANSPARENT;
            m_IsBlinking = false;
            
            // Cancels the scheduled stop when StopBlink is called early from elsewhere.
            if (IsInvoking("StopBlink"))
            {
                CancelInvoke("StopBlink");
            }
        }
    }
}
