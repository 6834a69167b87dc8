/*
 * Changes scenes by way of a loading scene. LoadLevel stores the destination in a static field and
 * opens the loading scenes. Once this component starts there, it loads the destination:
 * asynchronously with a progress bar when the Pro license check passes, and directly otherwise.
 * Child objects are shown or hidden by edition flag.
 */
using UnityEngine;
using System.Collections;

public class LoadingMenu : MonoBehaviour
{
    public static string LevelToLoad = "mainMenu";

    GuiProgressbar m_ProgressBar = null;

    AsyncOperation m_LoadingOperation;
    bool m_bLoading;

    public static void LoadLevel(string levelName)
    {
        LevelToLoad = levelName;

        // preLoadingMenu replaces the open scenes, then loadingMenu is added on top of it; unused
        // assets are released before and after the additive load.
        Application.LoadLevel("preLoadingMenu");

        Application.runInBackground = true;
        Resources.UnloadUnusedAssets();
        Application.LoadLevelAdditive("loadingMenu");
        Resources.UnloadUnusedAssets();
        Application.runInBackground = false;
    }

    void Awake()
    {
        transform.FindChild("loadingText").GetComponent<TextMesh>().text = Singleton<LangManager>.Instance.GetText("loading");

        foreach(Transform tr in transform)
        {
            // Children whose name contains CE are hidden unless SaveManager.CE is set, and
            // children whose name contains SE are hidden when it is set.
            if(tr.name.Contains("CE") && !SaveManager.CE){
                tr.gameObject.SetActive(false);
            }else if(tr.name.Contains("SE") && SaveManager.CE){
                tr.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        m_ProgressBar = transform.GetComponentInChildren<GuiProgressbar>();
        m_ProgressBar.Value = 0;

        m_bLoading = false;

        if (string.IsNullOrEmpty(LevelToLoad))
        {
            Debug.Log("Level to load is empty or null! Loading main menu...");

            if (Application.HasProLicense())
            {
                StartCoroutine(LoadLevelWithProgress("mainMenu"));
            }
            else
            {
                Application.LoadLevel("mainMenu");
            }

        }
        else
        {
            Debug.Log("Loading level: " + LevelToLoad);

            if (Application.HasProLicense())
            {
                StartCoroutine(LoadLevelWithProgress(LevelToLoad));
            }
            else
            {
                Application.LoadLevel(LevelToLoad);
            }
        }       
    }

    IEnumerator LoadLevelWithProgress(string levelToLoad)
    {
        m_LoadingOperation = Application.LoadLevelAsync(levelToLoad);

        m_bLoading = true;
        // Activation is held back so that Update can drive the bar, and Update is what releases
        // it.
        m_LoadingOperation.allowSceneActivation = false;

        yield return m_LoadingOperation;
    }

    void Update()
    {
        if (m_bLoading)
        {
            m_ProgressBar.Value = m_LoadingOperation.progress;
            // While activation is held, progress stops at 0.9, so that value is treated as
            // finished: the bar is filled and the scene is allowed to switch.
            if (m_LoadingOperation.progress >= 0.9f)
            {
                m_ProgressBar.Value = 1;
                m_LoadingOperation.allowSceneActivation = true;
            }
        }
    }

}
