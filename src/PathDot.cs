/*
 * One dot of a path indicator, with a base colour of green or red. WhiteBlink tweens it to white
 * for green dots, or light grey otherwise, over the blink time. ResetColor, invoked after that
 * time, tweens it back to the base colour over the same time.
 */
using UnityEngine;
using System.Collections;

public class PathDot : MonoBehaviour {
  private Color m_Color;
  private float m_BlinkTime;

  public void Green() {
    m_Color = Color.green;
    renderer.material.color = m_Color;
  }

  public void Red() {
    m_Color = Color.red;
    renderer.material.color = m_Color;
  }

  public void WhiteBlink(float blinkTime) {
    m_BlinkTime = blinkTime;
    iTween.Stop(gameObject);
    Hashtable param;
    // A dot never given Green or Red keeps the default colour and takes the grey branch.
    if (m_Color == Color.green) {
      param = new Hashtable();
      param.Add("includechildren", false);
      param.Add("color", Color.white);
      param.Add("time", m_BlinkTime);
    } else {
      param = new Hashtable();
      param.Add("includechildren", false);
      param.Add("color", new Color(0.75f, 0.75f, 0.75f));
      param.Add("time", m_BlinkTime);
    }

    iTween.ColorTo(gameObject, param);
    Invoke("ResetColor", m_BlinkTime);
  }

  private void ResetColor() {
    // Stopping first keeps the blink tween from overriding the return tween.
    iTween.Stop(gameObject);
    Hashtable param;
    param = new Hashtable();
    param.Add("includechildren", false);
    param.Add("color", m_Color);
    param.Add("time", m_BlinkTime);
    iTween.ColorTo(gameObject, param);
  }
} //class PathDot
