/*
 * Runs a two-sided portrait dialogue. PlayDialogue clears and activates the panels.
 * ShowDialogueWindow slides two matte bars in and shows the first line. Each accepted click
 * through OnSortedMouseUp calls ShowNextDialogue, until DialogueManager returns no data for the
 * next index. Then HideDialogueWindow slides the bars out, and OnHiddenDialogueWindow routes to
 * the briefing menu, the level end or a per-dialogue ending. Lines are fetched by dialogue id and
 * a 1-based index. The previous line's side and character choose the crossfade, and a line's
 * special event runs on the following click before advancing. Tweens ignore time scale and waits
 * use real time, so the menu animates even when the time scale is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expects children named characterLeft, characterRight, dialogueUp, dialogueDown, fieldForLeft,
/// fieldForRight and button, and a BoxCollider2D on its own object that catches clicks anywhere on
/// screen.
/// </summary>
public class DialogueMenu : MonoBehaviour
{
   
    /// <summary>
    /// Particle prefab spawned over each plant by KillAllPlants.
    /// </summary>
    public GameObject BoomFlower;
	/// <summary>
	/// Particle prefab spawned over the e09Cabinet object by the e09diamond event and by
	/// KillDiamond.
	/// </summary>
	public GameObject BoomDiamond;
	
    /// <summary>
    /// Child references are filled by name in Awake; a missing child leaves its field null and
    /// makes PlayDialogue throw.
    /// </summary>
    private GameObject m_characterLeft = null;
    private GameObject m_characterRight = null;
    private GameObject m_dialogueUp = null;
    private GameObject m_dialogueDown = null;
    private GameObject m_fieldForLeft = null;
    private GameObject m_fieldForRight = null;

    private TextMesh m_nameForLeft = null;
    private TextMesh m_nameForRight = null;
    private TextMesh m_textForLeft = null;
    private TextMesh m_textForRight = null;
    private TextMesh m_continueForLeft = null;
    private TextMesh m_continueForRight = null;

    private GameObject m_skipButton = null;

    /// <summary>
    /// Seconds the matte bars take to slide out in HideDialogueWindow.
    /// </summary>
    private static float MATTE_HIDE_TIME = 0.6f;
    /// <summary>
    /// Intro and outro slide-in times are chosen in ShowDialogueWindow by whether the dialogue id
    /// contains "intro".
    /// </summary>
    private static float MATTE_INTRO_SHOW_TIME = 1f;
    private static float MATTE_OUTRO_SHOW_TIME = 1f;
    /// <summary>
    /// Seconds for every side fade and crossfade.
    /// </summary>
    private static float BLEND_TIME = 0.2f;
    /// <summary>
    /// Width values passed to Utils.SetText for the name and body text.
    /// </summary>
    private static int NAME_LENGTH = 350;
    private static int DIALOGUE_LENGTH = 495;

    /// <summary>
    /// Key handed to DialogueManager together with m_currentDialogueId; KillAllPlants overwrites it
    /// before reopening the window.
    /// </summary>
    private string m_dialogueId = "a01intro";
    /// <summary>
    /// 1-based line index, reset to 0 on open and pre-incremented before each fetch, so the first
    /// line read is index 1.
    /// </summary>
    private int m_currentDialogueId = 0;
    /// <summary>
    /// Side, character, name and text of the line on screen, compared with the incoming line in
    /// UpdateDialogueFields to choose the crossfade.
    /// </summary>
    private bool m_prevLeft = false;
    private string m_prevCharacter;
    private string m_prevName;
    private string m_prevDialogue;
    /// <summary>
    /// Last special event taken from a line; PerformSpecialEvent and PostPerformSpecialEvent both
    /// switch on it.
    /// </summary>
    private string m_prevSpecialEvent;
    /// <summary>
    /// Event attached to the line on screen; a non-empty value makes the next ShowNextDialogue run
    /// it instead of advancing.
    /// </summary>
    private string m_dialSpecialEvent;
    /// <summary>
    /// Set to "a06Hangar" by the show-hangar event so HideDialogueWindow knows to start hiding the
    /// hangar.
    /// </summary>
    private string m_currentEvent = String.Empty;

    private BoxCollider2D m_clickDetector = null;
    /// <summary>
    /// True from the first shown line until HideDialogueWindow starts; OnSortedMouseUp ignores
    /// clicks while false.
    /// </summary>
    private bool m_canClick = false;

    /// <summary>
    /// Set when the skip button closes the dialogue; a05results and e09finale endings take a
    /// shorter path when it is true.
    /// </summary>
    private bool m_skipped = false;
    /// <summary>
    /// Raised during fades that must finish before a click is taken.
    /// </summary>
    private bool m_fadeSameSideSkipped = false;
    
    /// <summary>
    /// Guards SetUpa06FinalEscape, which both the a06SetUpEnd event and closing an a06ready
    /// dialogue can call.
    /// </summary>
    private bool a06EscapeSetUp = false;
    /// <summary>
    /// Set when the e09begin dialogue closes; read through isE09Done.
    /// </summary>
    private bool e09done = false; //dialog played
    /// <summary>
    /// When true, e09finale finishes the level without the diamond explosion.
    /// </summary>
    private bool e09IsDiamondHidden = false;
    
	//
	// CameraPinch handling to pose the game when showing the dialogue
	private CameraPinch m_CameraPinch = null;
	/// <summary>
	/// CameraPinch's enabled state before the window opened, restored when it hides.
	/// </summary>
	private bool m_CameraPinchEnabled = false;
	//
	
	//
	// Sprite unloading to save some memory
	Sprite m_CurrentSprite = null;
	/// <summary>
	/// Portrait from the line before, whose texture is released at the next line change or when the
	/// window closes.
	/// </summary>
	Sprite m_SpriteToUnload = null;
	//
	
	
	public bool isE09Done()
	{
		return e09done;
	}

    void Awake()
    {
        // Only direct children are matched by name; the two field objects are searched one more
        // level for their text meshes.
        foreach (Transform child in transform)
        {
            switch (child.name)
            {
                case "characterLeft": 
                    m_characterLeft = child.gameObject;
                break;
                case "characterRight":
                    m_characterRight = child.gameObject;
                break;
                case "dialogueDown":
                    m_dialogueDown = child.gameObject;
                break;
                case "dialogueUp":
                    m_dialogueUp = child.gameObject;
                break;
                case "fieldForRight":
                    m_fieldForRight = child.gameObject;
                    // Fields start inactive and are switched on by PlayDialogue.
                    m_fieldForRight.SetActive(false);
                    foreach (Transform child2 in m_fieldForRight.transform)
                    {
						switch (child2.name)
                            {
                            case "nameForRight":
                                m_nameForRight = child2.GetComponent<TextMesh>();
                            break;
                            case "textForRight":
                                m_textForRight = child2.GetComponent<TextMesh>();
                            break;
                            case "continueForRight":
                                m_continueForRight = child2.GetComponent<TextMesh>();
								// The click-to-continue label gets its localized text once here
								// and is not touched per line.
								Utils.SetText(child2.GetComponent<TextMesh>(), Singleton<LangManager>.Instance.GetText("clickToContinue"), 450f);
                            break;
                        }
                    }
                break;
                case "fieldForLeft":
                    m_fieldForLeft = child.gameObject;
                    m_fieldForLeft.SetActive(false);
                    foreach (Transform child2 in m_fieldForLeft.transform)
                    {
                        switch (child2.name)
                        {
                            case "nameForLeft":
                                m_nameForLeft = child2.GetComponent<TextMesh>();
                            break;
                            case "textForLeft":
                                m_textForLeft = child2.GetComponent<TextMesh>();
                            break;
                            case "continueForLeft":
                                m_continueForLeft = child2.GetComponent<TextMesh>();
								Utils.SetText(child2.GetComponent<TextMesh>(), Singleton<LangManager>.Instance.GetText("clickToContinue"), 450f);
                            break;
                        }
                    }
                break;
                case "button":
                    m_skipButton = child.gameObject;
                    m_skipButton.SetActive(false);
                    // Skipping marks the dialogue as skipped and goes straight to the hide
                    // sequence, whatever line or event is pending.
                    m_skipButton.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior gui) =>
                    {
                        m_skipped = true;
                        StartCoroutine(HideDialogueWindow());
                        return;
                    };
                    // The skip button's collider stays off until ShowFirstDialogue, so it cannot
                    // be pressed while the bars slide in.
                    m_skipButton.GetComponent<PolygonCollider2D>().enabled = false;

	
					TextMesh skipLabel = m_skipButton.transform.FindChild("label").GetComponent<TextMesh>();
					String text = Singleton<LangManager>.Instance.GetText("dialogueSkipButton");
					float word_width = 200f;
					Utils.SetText(skipLabel, text,word_width);
                break;
            }
        }


        // Turned off until the window is shown, so clicks on this object do nothing while the menu
        // is closed.
        m_clickDetector = transform.GetComponent<BoxCollider2D>();
        m_clickDetector.enabled = false;
        
        // For pausing the game by CameraPinch 
         m_CameraPinch = FindObjectOfType<CameraPinch>();

        // Resets per-dialogue state; e09done starts false each time this component wakes.
        m_currentEvent = string.Empty;
        m_currentDialogueId = 0;
        e09done = false;
    }

    public void PlayDialogue(string dialogueId)
    {
        // A null id fails here with an exception on the comparison path below rather than this
        // log, since only the empty string is checked.
        if(dialogueId == string.Empty)
        {
            Debug.LogError("CRITICAL FAIL! No dialogue triggered to play!");
            return;
        }
        // Turned back off in OnHiddenDialogueWindow when the window has fully hidden.
        ObjectBase.IgnoreCollisionsOnObjects = true;

        
        // A zero-time fade to alpha 0, so the panels appear transparent the moment they are
        // activated and only fade in later.
        Hashtable setAlphaZeroParams = new Hashtable();
        setAlphaZeroParams.Add("ignoretimescale", true);
        setAlphaZeroParams.Add("alpha", 0f);
        setAlphaZeroParams.Add("time", 0f);

        iTween.FadeTo(m_skipButton, setAlphaZeroParams);
        iTween.FadeTo(m_fieldForLeft, setAlphaZeroParams);
        iTween.FadeTo(m_fieldForRight, setAlphaZeroParams);

        Color clEmpty = new Color(1f, 1f, 1f, 0f);
        // Material alpha is also zeroed directly on every field, text and label, covering meshes
        // the zero-time tweens do not reach before the first frame.
        m_fieldForLeft.renderer.material.color = clEmpty;
        m_fieldForRight.renderer.material.color = clEmpty;
        m_textForRight.renderer.material.color = clEmpty;
        m_textForLeft.renderer.material.color = clEmpty;
        m_nameForRight.renderer.material.color = clEmpty;
        m_nameForLeft.renderer.material.color = clEmpty;
        m_continueForLeft.renderer.material.color = clEmpty;
        m_continueForRight.renderer.material.color = clEmpty;

        m_skipButton.renderer.material.color = clEmpty;

        m_skipButton.SetActive(true);
        m_fieldForLeft.SetActive(true);
        m_fieldForRight.SetActive(true);
        m_characterLeft.SetActive(true);
        m_characterRight.SetActive(true);

        m_skipped = false;
        m_currentDialogueId = 0;
        // Stored before the coroutine starts, because ShowDialogueWindow, ShowFirstDialogue and
        // later steps all read it.
        m_dialogueId = dialogueId;

        StartCoroutine(ShowDialogueWindow());
    }

    public IEnumerator ShowDialogueWindow()
    {
        float showTime = 0f;
        // Any id containing "intro" uses the intro time; every other id uses the outro time.
        if(m_dialogueId.Contains("intro"))
        {
            showTime = MATTE_INTRO_SHOW_TIME;
        }
        else
        {
            showTime = MATTE_OUTRO_SHOW_TIME;
        }

        // Sizes against the GUI camera if one is tagged, otherwise the main camera, which must be
        // orthographic for the sizes to hold.
        GameObject cameraObject = GameObject.FindWithTag("GuiCamera");
        Camera camera = null;
        if (cameraObject != null)
        {
            camera = cameraObject.camera;
        }
        else
        {
            camera = Camera.main;
        }
        float height = camera.orthographicSize * 2;
        // Width follows the screen aspect; for example, orthographicSize 384 on a 1024x768 screen
        // gives height 768 and width 1024, then 1034 after the line below.
        float width = height * Screen.width / Screen.height;
        width = width + 10; // for some reason, these visually correct boundaries for GUI styles (t.i. game) provided numerically incorrect window width

        // Both bars span the full width at 115 units high, and the click collider covers the whole
        // view.
        m_dialogueUp.transform.localScale = new Vector3(width, 115, 1);
        m_dialogueDown.transform.localScale = new Vector3(width, 115, 1);
        m_clickDetector.size = new Vector2(width, height);
        m_clickDetector.enabled = true;
		
        // Bars slide to y 330 and -330; HideDialogueWindow later moves them out to 450 and -450.
        iTween.MoveTo(m_dialogueUp, iTween.Hash("position", new Vector3(0, 330, 0), "time", showTime,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        iTween.MoveTo(m_dialogueDown, iTween.Hash("position", new Vector3(0, -330, 0), "time", showTime,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));
		
		
		//
		// If we have CameraPinch - we handle pausing and resuming the game
		// by pausing and resuming the process of raising/lowering the CameraPinch screen
		if(m_CameraPinch != null)
		{
			// The previous state is stored so HideDialogueWindow restores it instead of forcing
			// CameraPinch on.
			m_CameraPinchEnabled = m_CameraPinch.enabled;
			m_CameraPinch.enabled = false;
		}
		//

        yield return StartCoroutine(WaitForRealSeconds(showTime));

        // The fields become visible only after the slide-in; their alpha is still 0 until
        // SetDialogueFields fades one side in.
        Utils.SetVisible(m_fieldForLeft, true);
        Utils.SetVisible(m_fieldForRight, true);
        ShowFirstDialogue();
    }

    public void BlendSideDialogueFields(bool left, float alpha, float time)
    {
        // Child names are built from the side, so renaming a fieldFor, nameFor, textFor or
        // character child breaks these lookups.
        string side = left ? "Left" : "Right";
        Transform fieldFor = transform.FindChild("fieldFor" + side);

        Hashtable iTweenParameters = new Hashtable();
        iTweenParameters.Add("ignoretimescale", true);
        iTweenParameters.Add("alpha", alpha);
        iTweenParameters.Add("time", time);
        
        // Fades the field, name, text and portrait on one side; the click-to-continue label is not
        // faded here.
        iTween.FadeTo(fieldFor.gameObject, iTweenParameters);
        iTween.FadeTo(fieldFor.FindChild("nameFor" + side).gameObject, iTweenParameters);
        iTween.FadeTo(fieldFor.FindChild("textFor" + side).gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("character" + side).gameObject, iTweenParameters);
    }

    public void ShowFirstDialogue()
    {
        // The skip button shows instantly and its collider is enabled only now, after the bars
        // have arrived.
        iTween.FadeTo(m_skipButton, iTween.Hash("alpha", 1f, "time", 0f, "ignoretimescale", true));
        m_skipButton.GetComponent<PolygonCollider2D>().enabled = true;

        m_currentDialogueId++;
        bool left = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Left;
        string character = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Character;
        string name = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Name;
        string dialogue = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Dialogue;
        m_dialSpecialEvent = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).DialSpecial;

        // Speaker names are localization keys prefixed with "dial_"; the line text is shown as
        // stored.
        name = Singleton<LangManager>.Instance.GetText("dial_" + name);
        SetDialogueFields(left, character, name, dialogue);

        // Stored so the next UpdateDialogueFields can compare sides and characters.
        m_prevLeft = left;
        m_prevCharacter = character;
        m_prevName = name; 
        m_prevDialogue = dialogue;

        // Clicks are accepted only once a line is on screen.
        m_canClick = true;
    }

    /// <summary>
    /// Puts a line on one side and fades that side to full alpha; the other side's panel is left as
    /// it is.
    /// </summary>
    public void SetDialogueFields(bool left, string character, string name, string text)
    {
        //
        // Sprite loading and unloading
        // To conserve the unused memory, we have to unload previously used sprite during this dialogue
        
        Sprite spriteNeeded = Resources.Load<Sprite>("game/menu/dialogueMenu/images/Dial" + character);
        
        // The sprite shown now becomes current, so it is released only when a later line replaces
        // it; a portrait shown now is never the one unloaded.
        m_CurrentSprite = spriteNeeded;
        if(m_SpriteToUnload == spriteNeeded)
        {
            // no needs to unload just loaded sprite - it will be used as-is anyway
            m_SpriteToUnload = null;
        }
        
        // Text widths come from NAME_LENGTH and DIALOGUE_LENGTH, and the sprite is set on that
        // side's character renderer.
        if (left) 
        {
			Utils.SetText(m_nameForLeft, name, NAME_LENGTH);
			Utils.SetText(m_textForLeft, text, DIALOGUE_LENGTH); 
            m_characterLeft.GetComponent<SpriteRenderer>().sprite = spriteNeeded;
        } 
        else 
        {
			Utils.SetText(m_nameForRight, name, NAME_LENGTH);
			Utils.SetText(m_textForRight, text, DIALOGUE_LENGTH); 
            m_characterRight.GetComponent<SpriteRenderer>().sprite = spriteNeeded;
        }

        BlendSideDialogueFields(left, 1f, BLEND_TIME);
    }

    /// <summary>
    /// Either runs the pending special event of the line on screen, or advances to the next line,
    /// or closes the window when no next line exists.
    /// </summary>
    public IEnumerator ShowNextDialogue()
    {
        // A pending event takes this click; the dialogue does not advance here, and hangar events
        // advance it themselves through ShowDialogueAfterHangar.
        if (m_dialSpecialEvent != string.Empty)
        {
            m_prevSpecialEvent = m_dialSpecialEvent;
            m_dialSpecialEvent = string.Empty;
            // The "_Wait" suffix fades both sides out before the event; for example,
            // "a06ShowHangar_Wait" hides both panels and then runs a06ShowHangar.
            if(m_prevSpecialEvent.Contains("_Wait"))
            {
                m_prevSpecialEvent = m_prevSpecialEvent.Replace("_Wait", string.Empty);
                BlendSideDialogueFields(true, 0f, BLEND_TIME);
                BlendSideDialogueFields(false, 0f, BLEND_TIME);
                // Blocks clicks during the fade, so a click cannot stop this coroutine and skip the
                // event already cleared above.
                m_fadeSameSideSkipped = true;
                yield return StartCoroutine(WaitForRealSeconds(BLEND_TIME));
                m_fadeSameSideSkipped = false;
                PerformSpecialEvent();
            }
            else
            {
                PerformSpecialEvent();
            }

            yield break;
        }

        m_currentDialogueId++;
        // Data past the last line is null, which ends the dialogue.
        if (Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId) == null)
        {
            StartCoroutine(HideDialogueWindow());
            yield break;
        }
        bool left = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Left;
        string character = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Character;
        string name = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Name;
        string dialogue = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).Dialogue;
        m_dialSpecialEvent = Singleton<DialogueManager>.Instance.GetData(m_dialogueId, m_currentDialogueId).DialSpecial;

        name = Singleton<LangManager>.Instance.GetText("dial_" + name);
        // Runs while m_prev fields still hold the outgoing line, which the crossfade choice
        // depends on.
        UpdateDialogueFields(left, character, name, dialogue);

        m_prevLeft = left;
        m_prevCharacter = character;
        m_prevName = name;
        m_prevDialogue = dialogue;

        // Runs with the event last performed, so a hangar event snaps the hangar to its shown or
        // hidden state after the line changes.
        PostPerformSpecialEvent();
    }
    /// <summary>
    /// Picks how to move from the line on screen to the new one, and rotates the portrait being
    /// released.
    /// </summary>
    public void UpdateDialogueFields(bool left, string character, string name, string text)
    {
        //
        // Sprite loading and unloading
        // To conserve the unused memory, we have to unload previously used sprite during this dialogue
        
        // Unload the sprite, which should be unloaded by now if it was used
        if(m_SpriteToUnload != null)
        {
            Resources.UnloadAsset(m_SpriteToUnload.texture);
            m_SpriteToUnload = null;
        }
        
        m_SpriteToUnload = m_CurrentSprite;

      // Checked first: the same character on either side only swaps the text, with no new sprite
      // or fade.
      if (m_prevCharacter == character) 
    	{
          CrossfadeSameCharacterSameSide(left, text);
          
    	} 
    	else if (m_prevLeft == left) 
    	{
            StartCoroutine(CrossfadeDifCharacterSameSide(left, character, name, text));
    	} 
    	else 
    	{
        	CrossfadeFull(left, character, name, text);
    	} 
    }

    /// <summary>
    /// Sets the text on the given side and keeps the current portrait; returns BLEND_TIME.
    /// </summary>
    public float CrossfadeSameCharacterSameSide(bool left, string text)
    {
        //
        // sprite is the same as previously loaded - do not unload it
        m_SpriteToUnload = null;
        
        if (left) 
        {
			Utils.SetText(m_textForLeft, text, DIALOGUE_LENGTH);
        } 
        else 
        {
			Utils.SetText(m_textForRight, text, DIALOGUE_LENGTH);
        }

        return BLEND_TIME;
    }

    /// <summary>
    /// Fades the side out over BLEND_TIME, then refills it with the new speaker and fades it back
    /// in through SetDialogueFields.
    /// </summary>
    public IEnumerator CrossfadeDifCharacterSameSide(bool left, string character, string name, string text)
    {
        string side = left ? "Left" : "Right";
        Transform fieldFor = transform.FindChild("fieldFor" + side);

        // Stops any tween already running on these objects, so an unfinished fade-in cannot fight
        // the fade-out.
        iTween.Stop(fieldFor.FindChild("nameFor" + side).gameObject);
        iTween.Stop(fieldFor.FindChild("textFor" + side).gameObject);
        iTween.Stop(transform.FindChild("character" + side).gameObject);

        Hashtable iTweenParameters = new Hashtable();
        iTweenParameters.Add("ignoretimescale", true);
        iTweenParameters.Add("alpha", 0f);
        iTweenParameters.Add("time", BLEND_TIME);

        iTween.FadeTo(fieldFor.FindChild("nameFor" + side).gameObject, iTweenParameters);
        iTween.FadeTo(fieldFor.FindChild("textFor" + side).gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("character" + side).gameObject, iTweenParameters);
        // The new line is stored here because the refill after the wait reads these fields, not
        // the parameters.
        m_prevLeft = left;
        m_prevCharacter = character;
        m_prevName = name;
        m_prevDialogue = text;
        // Blocks clicks for the fade-out; a click then would stop this coroutine and leave the
        // side blank.
        m_fadeSameSideSkipped = true;

        yield return StartCoroutine(WaitForRealSeconds(BLEND_TIME));

        m_fadeSameSideSkipped = false;
        side = m_prevLeft ? "Left" : "Right";
        fieldFor = transform.FindChild("fieldFor" + side);

        iTween.Stop(fieldFor.FindChild("nameFor" + side).gameObject);
        iTween.Stop(fieldFor.FindChild("textFor" + side).gameObject);
        iTween.Stop(transform.FindChild("character" + side).gameObject);

        iTweenParameters = new Hashtable();
        iTweenParameters.Add("ignoretimescale", true);
        iTweenParameters.Add("alpha", 1f);
        iTweenParameters.Add("time", BLEND_TIME);

        SetDialogueFields(m_prevLeft, m_prevCharacter, m_prevName, m_prevDialogue);
    }

    /// <summary>
    /// Hides the side opposite the new speaker and shows the speaker's side, used when the speaking
    /// side changes.
    /// </summary>
    public void CrossfadeFull(bool left, string character, string name, string text)
    {
        // Inverted on purpose: for a left speaker, "Right" is faded out, and SetDialogueFields
        // fades "Left" in.
        string side = !left ? "Left" : "Right";

        Hashtable iTweenParameters = new Hashtable();
        iTweenParameters.Add("ignoretimescale", true);
        iTweenParameters.Add("alpha", 0f);
        iTweenParameters.Add("time", BLEND_TIME);

        iTween.FadeTo(transform.FindChild("fieldFor" + side).gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("character" + side).gameObject, iTweenParameters);

        SetDialogueFields(left, character, name, text);
    }

    /// <summary>
    /// Reached at the end of the lines or from the skip button; clicks and skipping are shut off
    /// first, so neither can start it twice.
    /// </summary>
    public IEnumerator HideDialogueWindow()
    {
        m_skipButton.GetComponent<PolygonCollider2D>().enabled = false;
        m_canClick = false;

        Hashtable iTweenParameters = new Hashtable();
        iTweenParameters.Add("ignoretimescale", true);
        iTweenParameters.Add("alpha", 0f);
        iTweenParameters.Add("time", BLEND_TIME);

        iTween.FadeTo(transform.FindChild("fieldForLeft").gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("fieldForRight").gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("characterLeft").gameObject, iTweenParameters);
        iTween.FadeTo(transform.FindChild("characterRight").gameObject, iTweenParameters);
        
        // The hangar opened by an a06ShowHangar event is closed again when the window hides, if
        // that object still exists.
        if(m_currentEvent == "a06Hangar" && GameObject.Find("a06Hangar") != null)
        {
            GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartHidingHangar();
        }
        // Skipping an a06ready dialogue still sets up the escape; the guard flag stops a second
        // setup if the event already ran.
        if(m_dialogueId.Contains("a06ready"))
        {
            SetUpa06FinalEscape();
        }

        iTween.MoveTo(m_dialogueUp, iTween.Hash("position", new Vector3(0, 450, 0), "time", MATTE_HIDE_TIME,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        iTween.MoveTo(m_dialogueDown, iTween.Hash("position", new Vector3(0, -450, 0), "time", MATTE_HIDE_TIME,
            "easetype", iTween.EaseType.linear, "ignoretimescale", true));

        iTween.FadeTo(m_skipButton, iTween.Hash("alpha", 0f, "time", 0f, "ignoretimescale", true));
		
		//
		// If we have CameraPinch - we handle pausing and resuming the game
		// by pausing and resuming the process of raising/lowering the CameraPinch screen
		if(m_CameraPinch != null)
		{
			// Restores the state saved in ShowDialogueWindow.
			m_CameraPinch.enabled = m_CameraPinchEnabled;
		}
		//

        yield return StartCoroutine(WaitForRealSeconds(MATTE_HIDE_TIME));

        // Runs only after the bars have finished leaving, in real time.
        OnHiddenDialogueWindow();
    }

    /// <summary>
    /// Only events named in this switch do anything; for others the click just clears the event and
    /// the next click advances.
    /// </summary>
    public void PerformSpecialEvent()
    {
        float aniTime = 0f;
        switch (m_prevSpecialEvent)
        {
            case "a06ShowHangar":
            m_currentEvent = "a06Hangar";
            // StartShowingHangar returns the animation length, and the dialogue resumes through
            // Invoke after that many seconds.
            aniTime = GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartShowingHangar();
            // Invoke looks the method up by name, so renaming ShowDialogueAfterHangar silently
            // stops the resume.
            Invoke("ShowDialogueAfterHangar", aniTime);
            break;
            case "a06SetUpEnd":
            SetUpa06FinalEscape();
            ShowDialogueAfterHangar();
            break;
            case "a06MapGone":
            GameObject.Find("a06Hangar").GetComponent<A06Hangar>().HideMap();
            ShowDialogueAfterHangar();
            break;
            case "a06CloseHangar":
            aniTime = GameObject.Find("a06Hangar").GetComponent<A06Hangar>().StartHidingHangar();
            Invoke("ShowDialogueAfterHangar", aniTime);
            break;
            case "e09diamond":
            FrameAssist e09Cabinet = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
			GameObject boomObject = Instantiate(BoomDiamond) as GameObject;
			ParticleSystem boomDiamond = boomObject.GetComponent<ParticleSystem>();
			boomDiamond.transform.position = e09Cabinet.transform.position;
			// Does not resume the dialogue; the next click advances, and OnSortedMouseUp runs
			// HideDiamond first if the 0.5 s delay has not passed.
			Invoke("HideDiamond", 0.5f);
            break;
        }
    }

    public void HideDiamond()
    {
        FrameAssist e09Cabinet = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
        // Frame 1 is the cabinet's state after the diamond is destroyed; KillDiamond checks for
        // frame 0 to know it has not happened.
        e09Cabinet.Frame = 1;
    }

    /// <summary>
    /// Invoke target that advances the dialogue after a hangar animation or an instant event.
    /// </summary>
    public void ShowDialogueAfterHangar()
    {
        StartCoroutine(ShowNextDialogue());
    }

    /// <summary>
    /// Finishes the hangar state for the last performed event once the next line is on screen.
    /// </summary>
    public void PostPerformSpecialEvent()
    {
        switch (m_prevSpecialEvent)
        {
            case "a06ShowHangar":
            GameObject.Find("a06Hangar").GetComponent<A06Hangar>().ShowHangar();
            break;
            case "a06CloseHangar":
            GameObject.Find("a06Hangar").GetComponent<A06Hangar>().HideHangar();
            break;
        }
    }

    public void OnHiddenDialogueWindow()
    {
        // Undoes the collision flag set in PlayDialogue.
        ObjectBase.IgnoreCollisionsOnObjects = false;
		
		//
		// Sprite unloading - unload both for Left and Right
		if(m_SpriteToUnload != null)
		{
			Resources.UnloadAsset(m_SpriteToUnload.texture);
			m_SpriteToUnload = null;
		}
		
		if(m_CurrentSprite != null)
		{
			Resources.UnloadAsset(m_CurrentSprite.texture);
			m_CurrentSprite = null;
		}
		//
		
        m_clickDetector.enabled = false;

        m_fieldForLeft.SetActive(false);
        m_fieldForRight.SetActive(false);
        m_skipButton.SetActive(false);
        m_characterLeft.SetActive(false);
        m_characterRight.SetActive(false);
        
        // Routing is by substring: an id such as "a01intro" opens the briefing menu, one
        // containing "outro" finishes the level, and any other id goes to OnSpecialDialogueEnd.
        if (m_dialogueId.Contains("intro"))
        {
            IngameMenu.Instance.showBriefingMenu(true);
        }
        else if(m_dialogueId.Contains("outro"))
        {
            GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
        }
        else
        {
            OnSpecialDialogueEnd();
        }
    }
    
    /// <summary>
    /// Hides the van, sets it to level 2, and places both workers idle at fixed positions on the
    /// van's field. It runs at most once per component.
    /// </summary>
    public void SetUpa06FinalEscape()
    {
        if(a06EscapeSetUp)
        {
            return;
        }
        GameObject vanObject = GameObject.Find("Van").gameObject;
        Van van = vanObject.GetComponent<Van>();
        vanObject.SetActive(false);
        van.setExactLevel(2, false);
        
        GameObject w1o = GameObject.Find("worker1").gameObject;
        GameObject w2o = GameObject.Find("worker2").gameObject;
        Worker w1 = w1o.GetComponent<Worker>();
        Worker w2 = w2o.GetComponent<Worker>();
        w1.ChangeVisibility(true);
        w2.ChangeVisibility(true);
        w1.ParentField = van.ParentField;
        w2.ParentField = van.ParentField;
        w1o.transform.position = new Vector3(-50f, 141f, 0f);
        w2o.transform.position = new Vector3(-100f, 129f, 0f);
        w1.setIdle();
        w2.setIdle();
        a06EscapeSetUp = true;
    }
    
    /// <summary>
    /// Explodes the four bed plants and four water plants, resets them to frame 0, then opens the
    /// a05outro dialogue.
    /// </summary>
    public IEnumerator KillAllPlants()
    {
    		Plant plant;
            // Indices 1 to 4; each of BedAPlant1 to BedAPlant4 and WaterAPlant1 to WaterAPlant4
            // must exist, or Find returns null and this throws.
            for(int i = 1; i < 5; i ++)
            {
                plant = GameObject.Find("BedAPlant" + i).GetComponent<Plant>();
                GameObject boomObject = Instantiate(BoomFlower) as GameObject;
                ParticleSystem boomFlower = boomObject.GetComponent<ParticleSystem>();
                boomFlower.transform.position = plant.transform.position;
                plant = GameObject.Find("WaterAPlant" + i).GetComponent<Plant>();
                boomObject = Instantiate(BoomFlower) as GameObject;
                boomFlower = boomObject.GetComponent<ParticleSystem>();
                boomFlower.transform.position = plant.transform.position;
            }
            // Uses scaled time, unlike WaitForRealSeconds, so these waits stall while the time
            // scale is zero.
            yield return new WaitForSeconds(0.5f);
            for(int i = 1; i < 5; i ++)
            {
                plant = GameObject.Find("BedAPlant" + i).GetComponent<Plant>();
                plant.SetFrame(0);
                plant = GameObject.Find("WaterAPlant" + i).GetComponent<Plant>();
                plant.SetFrame(0);
            }
            // Because the new id contains "outro", closing that dialogue finishes the level.
            m_dialogueId = "a05outro";
            yield return new WaitForSeconds(1f);
            PlayNextDialogue();
    }
    
    public IEnumerator KillDiamond()
    {
  		FrameAssist e09Cabinet = GameObject.Find("e09Cabinet").GetComponent<FrameAssist>();
  		
  		// Only a skipped finale can leave the cabinet at frame 0, so the explosion plays here
  		// before the level ends.
  		if (m_skipped && e09Cabinet.Frame == 0)
  		{
   			GameObject boomObject = Instantiate(BoomDiamond) as GameObject;
  			ParticleSystem boomDiamond = boomObject.GetComponent<ParticleSystem>();
  			boomDiamond.transform.position = e09Cabinet.transform.position;
  			yield return new WaitForSeconds(0.5f);
  			e09Cabinet.Frame = 1;
  		}
  		GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
    }

    /// <summary>
    /// Reopens the window for the id already in m_dialogueId; it does not clear the material colors
    /// or set the collision flag as PlayDialogue does.
    /// </summary>
    public void PlayNextDialogue()
    {
        Hashtable setAlphaZeroParams = new Hashtable();
        setAlphaZeroParams.Add("ignoretimescale", true);
        setAlphaZeroParams.Add("alpha", 0f);
        setAlphaZeroParams.Add("time", 0f);

        iTween.FadeTo(m_skipButton, setAlphaZeroParams);
        iTween.FadeTo(m_fieldForLeft, setAlphaZeroParams);
        iTween.FadeTo(m_fieldForRight, setAlphaZeroParams);

        m_skipButton.SetActive(true);
        m_fieldForLeft.SetActive(true);
        m_fieldForRight.SetActive(true);
        m_characterLeft.SetActive(true);
        m_characterRight.SetActive(true);

        m_skipped = false;
        m_currentDialogueId = 0;

        StartCoroutine(ShowDialogueWindow());
        
    }
    
    public void OnSpecialDialogueEnd()
    {
        // Ids not listed here end with nothing further happening.
        switch (m_dialogueId)
        {
            case "a05results":
                // Skipping the a05results dialogue ends the level at once; otherwise the plants
                // are destroyed and the outro follows.
                if(m_skipped)
                {
                    GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
                }
                else
                {
                    StartCoroutine(KillAllPlants());
                }
            break;
            case "a06ready":
                // Keeps the level from finishing, sends both workers to field1 and starts the
                // guard chase.
                GameWorld.Instance.SetLevelFinished = false;
                GameWorld.Instance.StopTime = true;
                Worker w1 = GameObject.Find("worker1").GetComponent<Worker>();
                Worker w2 = GameObject.Find("worker2").GetComponent<Worker>();
                Field f = GameObject.Find("field1").GetComponent<Field>();
                w1.Goto(f);
                w2.Goto(f);
                GameObject.Find("SecurityGuardsManager").GetComponent<A06SecurityGuards>().ChaseAfterPlayer();
            break;
            case "b06sundial":
            	Debug.Log("play");
                GameWorld.Instance.Play();
            break;
            case "e09begin":
                // Read by other code through isE09Done before the briefing menu is hidden.
                e09done = true;
                IngameMenu.Instance.OnHiddenBriefingMenu();
            break;
            case "e09finale":
                if(e09IsDiamondHidden)
                {
                    GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
                }
                else
                {
                    StartCoroutine(KillDiamond());
                }
            break;
			case "weddingBegins":
				// The wedding endings act only in the villaMenu scene.
				if (Application.loadedLevelName == "villaMenu")
				{
					VillaGui villaGui = (GameObject.Find ("villaGui").GetComponent<VillaGui> ());
					StartCoroutine(villaGui.ShowOutroSpash());
				}
                break;
			case "weddingNotReady":
				if (Application.loadedLevelName == "villaMenu")
				{
					VillaGui villaGui2 = (GameObject.Find ("villaGui").GetComponent<VillaGui> ());
					villaGui2.showGui (true);
				}
                break;
        }
    }

    /// <summary>
    /// Counts real time, so it ends on schedule even with time scale 0; a time of 0 ends without
    /// waiting a frame.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }



    public void OnSortedMouseUp()
    {
        // Clicks count only while a line is shown and no same-side crossfade or fade before a
        // special event is running.
        if (!(m_canClick && !m_fadeSameSideSkipped))
        {
            return;
        }
        // Stops every coroutine on this component, including a crossfade or hide in progress and
        // any pending WaitForRealSeconds.
        StopAllCoroutines();
        // A pending diamond hide runs now, because CancelInvoke below would drop it.
        if(IsInvoking("HideDiamond"))
        {
            HideDiamond();
        }
        // Also cancels a pending ShowDialogueAfterHangar, since this click advances the dialogue
        // itself.
        CancelInvoke();
        StartCoroutine(ShowNextDialogue());
    }
}
