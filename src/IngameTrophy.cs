/*
 * Shows one trophy popup at a time and queues the rest in arrival order. showTrophy loads the
 * trophy's sprites, sets the title and description texts, picks text positions by their lengths
 * and fades the panel in. After m_TrophyVisibleTime, hideTrophyPanel fades it out, and m_FadeTime
 * later showQueuedTrophy clears Shown and shows the next queued trophy, so each popup runs that
 * timed chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IngameTrophy : MonoBehaviour
{
    //singleton
    public static IngameTrophy Instance = null;
    
    /// <summary>
    /// Used for both fades and as the wait before the next queued trophy.
    /// </summary>
    public float m_FadeTime;
    
    public float m_TrophyVisibleTime;
    
    public float m_TitleLength;
    
    public float m_WhatForLength;
    
    /// <summary>
    /// True from showTrophy until showQueuedTrophy, so calls during display or fade-out are queued.
    /// </summary>
    public bool Shown { get; private set; } 
    
    private Transform m_TrophyIcon;
    
    private TextMesh m_TrophyTitleTextObj;
    
    private TextMesh m_TrophyWhatForTextObj;
    
    private Vector2 m_TitleOrgPos;
    
    private Vector2 m_WhatFOrOrgPos;
    
    private Queue<TrophyInfo> m_TrophyQueue = new Queue<TrophyInfo>();
    
    private void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;    
        }
        else
        {
            // A second instance still initializes itself, but Instance keeps the first.
            Debug.LogError("Second ingame trophy menu created. Why?");
        }
        
        m_TrophyIcon = transform.FindChild("trophyIcon");
        m_TrophyTitleTextObj = transform.FindChild("trophyDescTitle").GetComponent<TextMesh>();
        m_TrophyWhatForTextObj = transform.FindChild("trophyDescWhatFor").GetComponent<TextMesh>();

        //make everything invisible
        foreach (Renderer rend in  GetComponentsInChildren<Renderer>())
        {
            // Every child renderer starts fully transparent; showComponents fades them in.
            rend.material.color = new Color(1,1,1,0);
        }
        
    }
    
    private void Start()
    {
        m_TitleOrgPos = m_TrophyTitleTextObj.transform.localPosition;
        m_WhatFOrOrgPos = m_TrophyWhatForTextObj.transform.localPosition;
    }
    
    public void showTrophy (string trophyRealName, int level)
    {
        
        //if already presenting a trophy, queue the trophy
        if (Shown)
        {
            TrophyInfo newTrophy = new TrophyInfo();
            newTrophy.trophyRealName = trophyRealName;
            newTrophy.level = level;
            m_TrophyQueue.Enqueue(newTrophy);
            return;
        }
        
        LangManager langMgr = Singleton<LangManager>.Instance;
        
        // The sprite sheet path is the trophy name plus "_3x1"; level counts from 1, so level 2
        // shows trophySprites[1].
        Sprite[] trophySprites = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/" + trophyRealName
                                                           + "_3x1");
        m_TrophyIcon.GetComponentInChildren<FrameAssist>().Frames = trophySprites;
        
        (m_TrophyIcon.renderer as SpriteRenderer).sprite = trophySprites[level - 1];
        
        //challenge medals are smaller
        if (trophyRealName.Contains("CE"))
        {
            // Names containing "CE" are drawn at half size.
            m_TrophyIcon.transform.localScale = new Vector3(0.5f, 0.5f,1f);
        }
        else
        {
            m_TrophyIcon.transform.localScale = new Vector3(1f, 1f,1f);
        }
        
        // Keys are the trophy name, then "Name" or "Desc", then the level: trophy "T" at level 2
        // uses "TName2" and "TDesc2".
        Utils.SetText(m_TrophyTitleTextObj, langMgr.GetText(trophyRealName + "Name" + level), m_TitleLength);
        // A captured x of 0 falls back to the default layout position.
        if (m_TitleOrgPos.x == 0)
        {
            m_TitleOrgPos = new Vector2(30, 23f);
        }
        m_TrophyTitleTextObj.transform.localPosition = m_TitleOrgPos;
        
        Utils.SetText(m_TrophyWhatForTextObj, langMgr.GetText(trophyRealName + "Desc" + level), m_WhatForLength);
        if (m_WhatFOrOrgPos.x == 0)
        {
            m_WhatFOrOrgPos =  new Vector2(30, -22f);
        }
        
        m_TrophyWhatForTextObj.transform.localPosition = m_WhatFOrOrgPos;
    
        // Layout by length: both long gives 28 and -18, only a long title gives 20 and -28, only a
        // long description gives 34 and -18, otherwise 23 and -22; the stored fields carry over to
        // the next trophy.
        if (m_TrophyTitleTextObj.text.Length > 25)
        {
            if (m_TrophyWhatForTextObj.text.Length > 40)
            {
                m_TitleOrgPos = new Vector2(30, 28f);
                m_WhatFOrOrgPos = new Vector2(30, -18f);
            }
            else
            {
                m_TitleOrgPos = new Vector2(30, 20f);
                m_WhatFOrOrgPos = new Vector2(30, -28f);
            }
        }
        else if (m_TrophyWhatForTextObj.text.Length > 40) 
        {
            m_TitleOrgPos = new Vector2(30, 34f);
            m_WhatFOrOrgPos = new Vector2(30, -18f);
        }
        else
        {
            m_TitleOrgPos = new Vector2(30, 23f);
            m_WhatFOrOrgPos = new Vector2(30, -22f);
        }
        
        m_TrophyWhatForTextObj.transform.localPosition = m_WhatFOrOrgPos;
        m_TrophyTitleTextObj.transform.localPosition = m_TitleOrgPos;
        
        
        Singleton<AudioManager>.Instance.PlayFX ("g_achievement", transform.position, 1f);

        showComponents(true);
        Shown = true;
        // Starts the timed chain that hides the panel and then shows the next queued trophy.
        Invoke("hideTrophyPanel", m_TrophyVisibleTime);
    }
    
    public void hideTrophyPanel()
    {
        showComponents (false);
        // The next trophy waits until the fade-out is done.
        Invoke("showQueuedTrophy", m_FadeTime);
    }
    
    public void showQueuedTrophy()
    {
        Shown = false;
        if (m_TrophyQueue.Count > 0)
        {
            TrophyInfo nextTrophy = m_TrophyQueue.Dequeue();
            // Shown is already false, so this call displays the trophy instead of queueing it
            // again.
            showTrophy(nextTrophy.trophyRealName, nextTrophy.level);
        }
    }
    
    private void showComponents (bool isTrue)
    {
        // The fade covers the whole object, including the icon and both texts.
        if (isTrue)
            iTween.FadeTo(gameObject, 1f, m_FadeTime);
        else
            iTween.FadeTo(gameObject, 0f, m_FadeTime);
        
    }
    /// <summary>
    /// Holds a queued trophy's name and level until it is shown.
    /// </summary>
    public class TrophyInfo
    {
        public string trophyRealName;
        public int level;
    }
}
