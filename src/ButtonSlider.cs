/*
 * Shows a concealed word only while it is held: press swaps the cover for the word and marks it
 * viewed on the turn controller; release hides it again.
 */
using UnityEngine;

public class ButtonSlider : MonoBehaviour
{

	public GameObject cover;
	public GameObject concealedWord;
	public TimedTurnController timedTurnController;

	// Use this for initialization
	void Start ()
	{
	}
	
	public void OnPressed ()
	{
		Debug.Log ("OnPressed");
		cover.SetActive (false);
		concealedWord.SetActive (true);
		timedTurnController.SetWordViewed ();
	}

	public void OnReleased ()
	{
		Debug.Log ("OnReleased");
		cover.SetActive (true);
		concealedWord.SetActive (false);
	}
}
