using UnityEngine;
using System;

/// <summary>
/// Paged help overlay for a level. Pages are looked up by id as level id + "p" + page number, and
/// page numbering starts at 1.
/// </summary>
public class GuideMenu : MonoBehaviour
{
    /* component */
    TextMesh m_guideText;
    GuiBehavior m_NextBeh;
    GuiBehavior m_PrevBeh;
    GuiBehavior m_ExitBeh;
    SpriteRenderer m_ImageRenderer;
    
    /* misc */
    int m_CurrentPageNumber;
    GuideManager m_GuideManager;
    string m_LevelId;
    bool m_Visable;
    public bool Visable { get { return m_Visable; } }

    
    // Use this for initialization
	void Start () 
    {
        m_GuideManager = Singleton<GuideManager>.Instance;
        m_CurrentPageNumber = 1;
      
        // Child objects are matched by their exact names. A child that is missing or renamed
        // leaves its field null, and the later calls that use it will throw.
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "guideLeft":
                    m_PrevBeh = child.GetComponentInChildren<GuiBehavior>();
                    break;
                case "guideRight":
                    m_NextBeh = child.GetComponentInChildren<GuiBehavior>();
                    break;
                case "guideX":
                    m_ExitBeh = child.GetComponentInChildren<GuiBehavior>();
                    break;
                case "guideTextFrame":
                    m_guideText = child.GetComponentInChildren<TextMesh>();
                    break;
                case "guideImage":
                    m_ImageRenderer = child.GetComponentInChildren<SpriteRenderer>();
                    break;
            }
        }
        
		// Hidden at start. showComponents also resets m_Visable and clears the collision-ignore
		// flag.
		showComponents(false);
	}

    // want to call this when it has been setup
    public void SetGuideMenu( GuiBehavior.MouseDelegate exitAction )
    {
        /* have to setup button shiz */
        m_PrevBeh.OnMouseClick = (b) => LeftButtonClick();
        // Must run after Start has found the buttons, or the button fields are still null.
        m_NextBeh.OnMouseClick = (b) => RightButtonClick();

        if (exitAction != null)
        {
            // The caller's action replaces any handler set before, and hide is then chained after
            // it. So for one exit click the caller's code runs before the overlay closes.
            m_ExitBeh.OnMouseClick = exitAction;
            m_ExitBeh.OnMouseClick += (b) => hide();
        }
        else
            m_ExitBeh.OnMouseClick = (b) => hide();
    }


    #region BandButtons
    private void LeftButtonClick()
    {
        m_CurrentPageNumber--;
        setupPage(); 
    }

    private void RightButtonClick()
    {
        m_CurrentPageNumber++;
        setupPage();
    }
    #endregion

    /// <summary>
    /// GetData must return page data for the current id. The text and image reads below do not
    /// check for null, so the arrows must only reach pages that exist.
    /// </summary>
    private void setupPage()
    {
        string pageId = m_LevelId + "p" + m_CurrentPageNumber;
        GuideManager.GuideData gData = m_GuideManager.GetData(pageId);

        // set/show text and image 
        string imageString = gData.Image;
        string guideText   = gData.Text;

        // Both the escaped sequence "\n" and the XML entity "&#10;" from the data are turned into
        // real line breaks.
        guideText = guideText.Replace("\\n", Environment.NewLine);
        guideText = guideText.Replace("&#10;", Environment.NewLine);

        // set image
        Sprite[] sprites = Resources.LoadAll<Sprite>("game/menu/guideMenu/images/" + imageString);
        
		// If no sprites are found, the image from the previous page stays on screen.
		if( sprites != null && sprites.Length > 0 )
        {
            m_ImageRenderer.gameObject.GetComponentInChildren<FrameAssist>().Frames = sprites;
            if( sprites.Length > 0 )
            {
                m_ImageRenderer.sprite = sprites[0] ; //set first frame
            }
        }
        
        // set text
        Utils.SetText( m_guideText, guideText, 350); // hard coded pixel width limit that the text fits before wrapping
                                                    // this is the same as the width of the black box
        int prevPage = m_CurrentPageNumber - 1;
        GuideManager.GuideData prevData = m_GuideManager.GetData(m_LevelId + "p" + prevPage);

        int nextPage = m_CurrentPageNumber + 1;
        GuideManager.GuideData nextData = m_GuideManager.GetData(m_LevelId + "p" + nextPage);

        // An arrow is shown only when its neighbour page exists. For example, on page 1 the lookup
        // for "<id>p0" fails, so the left arrow is hidden.
        m_PrevBeh.gameObject.SetActive( (prevData != null) );
        m_NextBeh.gameObject.SetActive( (nextData != null) );
    }

    public void show( string id )
    {
        // m_LevelId is set after showComponents but before setupPage builds the page ids. The
        // current page number is reset only for another id, so reopening the overlay for the same
        // id resumes on the last page viewed, and another id starts on its page 1.
        showComponents(true);
        if(id != m_LevelId) m_CurrentPageNumber = 1;
        m_LevelId = id;
        setupPage();
        // This must come after showComponents, which clears the same flag to false.
        ObjectBase.IgnoreCollisionsOnObjects = true;

        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1);
    }

    public void hide()
    {
        showComponents(false);
        Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1);
    }

    private void showComponents(bool isTrue)
    {
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        foreach ( Renderer r in renders )
        r.enabled = isTrue;

        PolygonCollider2D[] cols = gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach( Collider2D c in cols)
            c.enabled = isTrue;

        m_Visable = isTrue;
        ObjectBase.IgnoreCollisionsOnObjects = false;
    }

}
