/*
 * Forwards a mouse press on this object's collider to the game scene controller.
 */
using UnityEngine;

public class focusHandController : MonoBehaviour {

	public GameSceneController gameSceneController;

	void OnMouseDown()
	{
		Debug.Log ("focusHandController.OnMouseDown");
		gameSceneController.pushFocusButton ();
	}
}
