/*
 * Marker that follows a target object. Assigning Target activates the marker, copies the target's
 * layer and sorting layer, places it at the target's position plus m_Offset, and starts an endless
 * linear scale pulse between Min and Max. Assigning null hides the marker and stops the tween.
 */
using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
    public Vector3 m_Offset;
    public float Min;
    public float Max;
    public float Time;
    
    bool Forward = false;

    public GameObject Target
    {
        set
        {
            gameObject.SetActive( value != null );
            
            if(value)
            {
                gameObject.layer = value.layer;
                // One below the target's sortingOrder, so the marker draws behind the target.
                renderer.sortingOrder = value.renderer.sortingOrder - 1;
                renderer.sortingLayerID = value.renderer.sortingLayerID;
                transform.position = value.transform.position + m_Offset;
                transform.localScale = new Vector2(Min,Min);
                iTween.ScaleTo(gameObject, iTween.Hash( "time", Time,
                                                        "scale", new Vector3(Max,Max),
                                                        "looptype", iTween.LoopType.pingPong,
                                                        "easeType", iTween.EaseType.linear));
            }
            else
            {
                iTween.Stop(gameObject);
            }
        }
    }
}
