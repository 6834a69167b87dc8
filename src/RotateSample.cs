using UnityEngine;

//a basic example of usnig iTween.RotateBy() - the same applies to RotateTo()
//see iTweenEvent.cs for a list of all availible methods
public class RotateSample : MonoBehaviour {

	/// <summary>
	/// RotateBy takes amounts in whole turns, so .25 is a quarter turn about x, ping-ponging with a
	/// 0.4 second delay.
	/// </summary>
	void Start () {
		//rotate .25 around the x-axis over 1 second, ease between all keyframes, and loop back and forth with a 0.4 second delay between iterations
		iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}

}
