using UnityEngine;

//a basic example of usnig iTween.MoveBy() - the same applies to MoveTo()
//see iTweenEvent.cs for a list of all availible methods
public class MoveSample : MonoBehaviour {

	/// <summary>
	/// Moves 2 units on x, ping-ponging with a 0.1 second delay between loops.
	/// </summary>
	void Start () {
		//move up 2 unities over 1 second, ease between all keyframes, and loop back and forth with a 0.1 second delay between iterations
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
	}

}
