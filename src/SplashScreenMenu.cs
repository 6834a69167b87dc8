/*
 * Plays a sequence of splash screens and then loads the main menu through LoadingMenu. Start first
 * builds the resolution list for SettingsMenu and picks a default mode. After that,
 * ShowSplashScreen and HideSplashScreen alternate on Invoke timers: m_Counter indexes
 * m_SplashScreens, and m_IsFadingOut records which phase is pending. A click skips the current
 * phase by cancelling the pending Invoke and calling the next step at once.
 */
using UnityEngine;
using System.Linq;

public class SplashScreenMenu : MonoBehaviour
{
    private void Awake()
    {
        SaveManager saveManager = Singleton<SaveManager>.Instance;
        m_IsFadingOut = false;
        m_CurrentSplashScreen = null;
        m_Counter = 0;
    }	

	void Start () 
    {
        SetResolution();
        ShowSplashScreen();

        Singleton<IAPManager>.Instance.RequestProductsData();
	}

    private void SetResolution(){
        Resolution[] allResolutions = Screen.resolutions;
        SettingsMenu.ResolutionList = new System.Collections.Generic.List<Resolution>();
        System.Collections.Generic.List<Resolution> res = SettingsMenu.ResolutionList;

        bool usingResolutionFound = false;
        bool foundAtLeast1920x1080 = false;
        bool foundAtLeast1366x768 = false;
        bool foundAtLeast1024x768 = false;
        // Keeps only 1024x768, 1366x768 and 1920x1080 from the supported modes and notes which
        // were present; usingResolutionFound records whether the saved width matches any mode at
        // all.
        foreach(Resolution r in allResolutions){
            if(r.width == 1024 && r.height == 768){
                foundAtLeast1024x768 = true;
                res.Add(CreateResolution(r.width, r.height));
            }
            if(r.width == 1366 && r.height == 768){
                foundAtLeast1366x768 = true;
                res.Add(CreateResolution(r.width, r.height));
            }
            if(r.width == 1920 && r.height == 1080){
                foundAtLeast1920x1080 = true;
                res.Add(CreateResolution(r.width, r.height));
            }

            if(Singleton<SaveManager>.Instance.ScreenWidht == r.width)
                usingResolutionFound = true;
        }

        // The second pass adds 1280x800 only when 1366x768 is missing, and 1680x1050 only when
        // 1920x1080 is missing.
        foreach(Resolution r in allResolutions){
            if(!foundAtLeast1366x768 && r.width == 1280 && r.height == 800){
                res.Add(CreateResolution(r.width, r.height));
            }
            if(!foundAtLeast1920x1080 && r.width == 1680 && r.height == 1050){
                res.Add(CreateResolution(r.width, r.height));
            }
            
            if(Singleton<SaveManager>.Instance.ScreenWidht == r.width)
                usingResolutionFound = true;
        }

        // A size listed at several refresh rates counts once.
        SettingsMenu.ResolutionList = res = res.Distinct().ToList();

        // The list count picks the mode, so a fallback entry can count toward it. Three entries
        // select 1920x1080, two select 1366x768, and fewer than two select 1024x768.
        if(!usingResolutionFound || Singleton<SaveManager>.Instance.ScreenHight == 0){
            if     (res.Count == 3){
                Screen.SetResolution(1920, 1080, true);}
            else if(res.Count == 2){
                Screen.SetResolution(1366,  768, true);}
            else if(res.Count  < 2){
                Screen.SetResolution(1024,  768, true);}
            
            // Fullscreen state and the current resolution are saved only in this branch, that is,
            // when the saved width matched no mode or the saved height is zero.
            Singleton<SaveManager>.Instance.ToggleFullscreen(Screen.fullScreen);
            PlayerPrefs.SetInt("screenWidth", Screen.currentResolution.width);
            PlayerPrefs.SetInt("screenHeight", Screen.currentResolution.height);                      
        }
    }

    private Resolution CreateResolution(int width, int height){
        return new Resolution(){ width = width, height = height };
    }
    
    private void ShowSplashScreen()
    {
        m_IsFadingOut = false;

        // An index past the end shows nothing; HideSplashScreen handles the step after the last
        // screen.
        if (m_Counter < m_SplashScreens.Length)
        {
            // In the CE edition, an SE-named screen is swapped for a scene object with the
            // matching CE name if one exists. The array slot itself is replaced, so later steps
            // use the swapped object.
            if(m_SplashScreens[m_Counter].name.Contains("SE") && SaveManager.CE){
                string ceName = m_SplashScreens[m_Counter].name.Replace("SE", "CE");
                GameObject found = GameObject.Find(ceName);
                if(found != null){
                    m_SplashScreens[m_Counter] = found.transform;
                }
                
                
            }
            
            m_CurrentSplashScreen = m_SplashScreens[m_Counter].GetComponent<SplashScreen>();

            // The last screen fades in over a fifth of m_FadeInTime with no wait, so 2 s becomes
            // 0.4 s. HideSplashScreen then goes straight to the main menu without fading it out.
            if (m_Counter == m_SplashScreens.Length - 1)
            {
                m_CurrentSplashScreen.FadeIn(m_FadeInTime * 0.2f);
                Invoke("HideSplashScreen", m_FadeInTime * 0.2f);
            }
            else
            {
                m_CurrentSplashScreen.FadeIn(m_FadeInTime);
                Invoke("HideSplashScreen", m_FadeInTime + m_WaitTime);
            }
        }
    }

    private void HideSplashScreen()
    {
        m_Counter++;

        // Reaching the end loads the main menu while the last screen stays visible. Otherwise the
        // current screen fades out, and the next one is shown after the fade time plus
        // m_BlackTime.
        if (m_Counter == m_SplashScreens.Length)
        {
            GotoMainMenu();

        }
        else
        {
            m_CurrentSplashScreen.FadeOut(m_FadeOutTime);
            m_IsFadingOut = true;

            Invoke("ShowSplashScreen", m_FadeOutTime + m_BlackTime);

        }
    }

    private void GotoMainMenu()
    {
        // The last screen is never faded out, so its sound is stopped here.
        m_CurrentSplashScreen.StopSound();

        LoadingMenu.LoadLevel("mainMenu");
    }

    private void OnMouseUpAsButton()
    {
        // Clicks are ignored while either flag is set.
        if (m_IsWaitingForOBB || m_DownloadFailed)
        {
            return;
        }

        // During a fade-out, a click hides the screen at once and shows the next one. During a
        // fade-in or wait, a click forces the screen opaque and starts hiding it now, so two
        // clicks are needed to reach the next screen.
        if (m_IsFadingOut)
        {
            m_CurrentSplashScreen.CancelFadeAndHide();
            CancelInvoke("ShowSplashScreen");
            ShowSplashScreen();
        }
        else
        {
            m_CurrentSplashScreen.CancelFadeAndShow();
            CancelInvoke("HideSplashScreen");
            HideSplashScreen();
        }
    }

    public Transform[] m_SplashScreens;

    public float m_FadeInTime, m_FadeOutTime, m_WaitTime, m_BlackTime;

    private bool m_IsFadingOut;
    private SplashScreen m_CurrentSplashScreen;
    private int m_Counter;

    private bool m_IsWaitingForOBB;
    private bool m_DownloadFailed;
}
