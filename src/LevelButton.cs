/*
 * Reads an optional "digit" field from the DynamicFields component on Awake and, when it exists,
 * shows the "number" child sprite at the frame that matches that digit.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    void Awake ()
    {
        DynamicFields dynFields = (DynamicFields) GetComponent(typeof(DynamicFields));
        if(   dynFields != null 
           && dynFields.HasField("digit")
          )
        {
            Transform numberTransform = transform.FindChild("number");
            Renderer numberRenderer = (SpriteRenderer) numberTransform.GetComponent(typeof(SpriteRenderer));
            FrameAssist frame = (FrameAssist) numberTransform.GetComponent(typeof(FrameAssist));
            // Frames are zero-based, so a digit of 3 selects frame 2.
            frame.Frame = Utils.ToInt(dynFields.GetValue("digit"), 0) - 1 ;
            numberRenderer.enabled = true;
        }
    }	
}
