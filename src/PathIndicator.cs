/*
 * A single scene-wide helper that draws dots between two fields. BlinkTo destroys any earlier
 * dots, builds new ones from the PathfindingManager path, blinks them, and starts FadeOut. FadeOut
 * waits, fades this object with its child dots, then destroys them. Create starts at the last
 * blocking field of the path. It lays red dots toward element 0 and green dots toward the end, one
 * every m_IndicatorDistance, and jumps to the next field once within 75% of that distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PathIndicator : MonoBehaviour {
  public float m_BlinkTime = 0.08f;
  public float m_IndicatorDistance = 30;
  public float m_WaitTime = 0.8f;
  public float m_FadeOutTime = 0.3f;

  public Object m_PathDotPrefab;

  private List<PathDot> m_Dots;

	public static PathIndicator Instance = null;

  private void Awake() {
		// A second instance only logs; Instance keeps pointing at the first.
		if(Instance == null) {
			Instance = this;
		} else {
			Debug.LogError("Path Indicator already created");
		}

    m_Dots = new List<PathDot>();
  }

  private void OnDestroy() {
    ClearAllDots();
  }

  //Clears all previous dots, and creates new path as designated
  public void BlinkTo(Field HomeField, Field TargetField) {
    // Stops an earlier FadeOut so that it cannot clear the new dots.
    StopCoroutine("FadeOut");
    ClearAllDots();
    Create(HomeField, TargetField);
    foreach (PathDot dot in m_Dots) {
      dot.WhiteBlink(m_BlinkTime);
    }
    StartCoroutine("FadeOut");
  }

  private void ClearAllDots() {
    for (int i = m_Dots.Count - 1; i >= 0; i--) {
      // The null check skips dots already destroyed elsewhere.
      if (m_Dots[i] != null)
        Destroy(m_Dots[i].gameObject);
    }
    m_Dots = new List<PathDot>();
  }

  private IEnumerator FadeOut() {
    yield return new WaitForSeconds(m_WaitTime);
    iTween.FadeTo(gameObject, 0, m_FadeOutTime);
    yield return new WaitForSeconds(m_FadeOutTime);
    ClearAllDots();
  }

  private void Create(Field HomeField, Field TargetField) {
  	if (TargetField == null){
  		return;
  	}

    int unblockedFieldNum = 0;

    //Path finder finds list from indicator field to target
    PathfindingManager.Path path = Singleton<PathfindingManager>.Instance.FindPathForIndicators(HomeField, TargetField);
    if (path == null) {
    	Debug.LogError("There is no path to selected object. Your fields may not be connected.");
      return;
    }

    // The last element is never checked. The highest blocking index wins, and the walk starts at 0
    // when nothing blocks.
    for (int i = 0; i < path.Count() - 1; i++) {
      if (path.ElementAt(i).isBlocking()) {
        unblockedFieldNum = i;
      }
    }

    //Algorithm generates dots from those fields as they are spaced by indicator distance
    //Dot generation begins at first non-blocked field/and/or greed fields near car
    Vector3 currentPos = path.ElementAt(unblockedFieldNum).transform.position;
    int index = unblockedFieldNum;
    Field nextField = path.ElementAt(unblockedFieldNum);
    Vector3 dir = Vector3.zero;
    while (true) {
      // With a distance of 30 the threshold is 22.5. From a field 70 away, dots go at 0, 30 and
      // 60, and then the walk targets the next field.
      if (Vector3.Distance(currentPos, nextField.transform.position) < m_IndicatorDistance * 0.75) {
        index--;
        // Past element 0, a final dot is placed wherever the walk stopped.
        if (index < 0) {
          AddDot(currentPos);
          break;
        }
        nextField = path.ElementAt(index);
      } else {
        AddDot(currentPos);
        dir = nextField.transform.position - currentPos;
        dir.Normalize();
        currentPos += dir * m_IndicatorDistance;
      }
    }

    currentPos = path.ElementAt(unblockedFieldNum).transform.position;
    index = unblockedFieldNum;
    // When the start is the last element, no green dots are drawn.
    if(unblockedFieldNum + 1 >= path.Count()){
      return;
    }

    nextField = path.ElementAt(unblockedFieldNum + 1);
    dir = Vector3.zero;
    while (true) {
      if (Vector3.Distance(currentPos, nextField.transform.position) < m_IndicatorDistance * 0.75) {
        index++;
        if (index >= path.Count()) {
          AddDot(currentPos, true);
          break;
        }
        nextField = path.ElementAt(index);
      } else {
        AddDot(currentPos, true);
        dir = nextField.transform.position - currentPos;
        dir.Normalize();
        currentPos += dir * m_IndicatorDistance;
      }
    }
  }

  private void AddDot(Vector3 currentPos, bool green = false) {
    PathDot newDot = (Instantiate(m_PathDotPrefab, currentPos, Quaternion.identity) as GameObject).GetComponent<PathDot>();
    m_Dots.Add(newDot);
    if (green) newDot.Green();
    else newDot.Red();
    // Parenting makes the dots fade with this object in FadeOut.
    newDot.transform.parent = transform;
  }
} //class PathIndicator
