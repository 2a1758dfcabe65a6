/*
 * Controls one memory-game tile. Clicks are passed to the turn controller, while the flip,
 * flip-back, match and move methods drive Animator triggers, sounds and position. The flip flag
 * makes repeated flip calls do nothing, and two tiles match when they were given the same sprite
 * resource name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MemoryTileController : MonoBehaviour
{

	public MemoryTurnController taskController;
	private Animator animator;
	private AudioSource audioSource;
	private string spriteName;
	private int tileIndex;
	private bool isFlipped;

	public int TileIndex {
		get {
			return tileIndex;
		}

		set {
			tileIndex = value;
		}
	}

	public bool IsFlipped {
		get {
			return isFlipped;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Fetched once here, so the flip and match methods need Start to have run.
		animator = GetComponent<Animator> ();
		audioSource = GetComponent<AudioSource> ();
	}
	
	public void TileClicked ()
	{
		Debug.Log ("TileClicked");
		taskController.SelectTile (this);
	}

	public void FlipTile ()
	{
		Debug.Log ("FlipTile");
		if (isFlipped) {
			return;
		}
		isFlipped = true;
		animator.SetTrigger ("flip");
		SoundUtil.Instance.PlaySound (audioSource, "card_flip", 1);
	}

	public void FlipTileBack ()
	{
		Debug.Log ("FlipTileBack");
		if (!isFlipped) {
			return;
		}
		isFlipped = false;
		animator.SetTrigger ("flip back");
	}

	public void MatchedTile ()
	{
		Debug.Log ("MatchedTile");
		// Only a face-up tile plays the match effect, and it stays flipped.
		if (!isFlipped) {
			return;
		}
		SoundUtil.Instance.PlaySound (audioSource, "cling", 1);
		animator.SetTrigger ("correct");
	}

	public void MoveTile (Vector3 endPos, float time, bool shouldDestroy)
	{
		StartCoroutine (MoveObject (this.transform, this.transform.position, endPos, time, shouldDestroy));
	}

	public void TakeAwayTile ()
	{
		Debug.Log ("TakeAwayTile");
		MoveTile (new Vector3 (-100, 100, 0), 0.3f, true);
	}

	public System.Collections.IEnumerator MoveObject (Transform thisTransform, Vector3 startPos, Vector3 endPos, float time, bool shouldDestroy)
	{
		var i = 0.0f;
		// i grows by the share of time elapsed each frame: with time 0.3 and 0.1 s frames it rises
		// about 0.33 per frame, so the move takes about three frames and Lerp clamps at endPos.
		var rate = 1.0f / time;
		while (i < 1.0f) {
			i += Time.deltaTime * rate;
			thisTransform.position = Vector3.Lerp (startPos, endPos, i);
			yield return null;
		}

		if (shouldDestroy) {
			GameObject.Destroy (this.gameObject);
		}
	}

	public void SetSpriteResource (String resourceName)
	{
		spriteName = resourceName;
		// Expects a child named Tile Back that holds an Image.
		GameObject tileBack = this.transform.Find ("Tile Back").gameObject;
		tileBack.GetComponent<Image> ().sprite = Resources.Load<Sprite> (resourceName);
	}

	public bool DoesSpriteMatch (MemoryTileController otherTile)
	{
		if (otherTile == null) {
			return false;
		}
		return otherTile.spriteName == this.spriteName;
	}
}
