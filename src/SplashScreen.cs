/*
 * Shows one splash image whose material alpha is faded by iTween. It is paired with an optional
 * sound effect named by m_AudioName, which starts on fade-in and stops on fade-out or hide.
 */
using System;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    public string m_AudioName;

    void Awake()
    {
        // Starts fully transparent so that FadeIn reveals the image from nothing.
        renderer.material.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    public void FadeIn(float time)
    {
        iTween.FadeTo(gameObject, 1.0f, time);

        if (!String.IsNullOrEmpty(m_AudioName))
        {
            AudioManager audioManager = Singleton<AudioManager>.Instance;
            audioManager.PlayFX(m_AudioName, 1.0f);
        }
    }

    public void FadeOut(float time)
    {
        iTween.FadeTo(gameObject, 0.0f, time);

        if (!String.IsNullOrEmpty(m_AudioName))
        {
            AudioManager audioManager = Singleton<AudioManager>.Instance;

            if (audioManager.IsPlayingFX(m_AudioName))
                audioManager.StopFX(m_AudioName);
        }
    }

    public void StopSound()
    {
        if (!String.IsNullOrEmpty(m_AudioName))
        {
            AudioManager audioManager = Singleton<AudioManager>.Instance;

            if (audioManager.IsPlayingFX(m_AudioName))
                audioManager.StopFX(m_AudioName);
        }
    }

    public void CancelFadeAndShow()
    {
        // Stops the running tween first so it cannot overwrite the alpha set below.
        iTween.Stop(gameObject);

        renderer.material.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    public void CancelFadeAndHide()
    {
        // The cancel methods set the colour directly rather than fading, so their result is
        // immediate.
        iTween.Stop(gameObject);

        StopSound();

        renderer.material.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
    }
}
