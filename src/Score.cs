/*
 * Shows an integer score on a child TextMesh and sets the object's GuiBehavior, if one exists, to
 * non-clickable.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
    private TextMesh m_Score;
    
    public int ScoreText
    {
        set
        {
            m_Score.text = value.ToString();
        }
    }
        
    void Awake()
    {
        m_Score = GetComponentInChildren<TextMesh>();
        GuiBehavior guiBehavior = GetComponent<GuiBehavior>();
        if( guiBehavior != null ) guiBehavior.Clickable = false;
    }
}
