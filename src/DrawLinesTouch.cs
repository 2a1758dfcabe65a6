/*
 * Records finger strokes as screen-space Vectrosity lines while Enabled is set. Only the first
 * touch is read: a touch that begins starts a new line, and movement and lift-off append points.
 * Every line is kept so the lines can be hidden, shown or destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DrawLinesTouch : MonoBehaviour
{

	public Material lineMaterial;
	public int maxPoints = 5000;
	public float lineWidth = 4f;
	public int minPixelMove = 5;

	private VectorLine curLine;
	private List<VectorLine> lines = new List<VectorLine> ();
	private Vector2 previousPosition;
	private int sqrMinPixelMove;
	private bool canDraw;
	private Touch touch;

	public bool Enabled {
		get;
		set;
	}


	// Use this for initialization
	void Start ()
	{
		// Squared once so Update can compare against sqrMagnitude without a square root; the
		// default 5 becomes 25.
		sqrMinPixelMove = minPixelMove * minPixelMove;
		Enabled = false;
	}


	void Update ()
	{
		// ignore if not enabled yet
		if (!Enabled) {
			return;
		}

		// check for changes
		if (Input.touchCount > 0) {
			touch = Input.GetTouch (0);
			if (touch.phase == TouchPhase.Began) {
				// create a new line
				curLine = new VectorLine ("DrawnLine", new List<Vector2> (), lineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
				curLine.endPointsUpdate = 1;
				curLine.Draw ();
				previousPosition = touch.position;
				curLine.points2.Add (touch.position);
				canDraw = true;
				lines.Add (curLine);
			} else {
				// add a touch
				if (touch.phase == TouchPhase.Moved) {
					Vector2 distance = touch.position - previousPosition;
					// A point is only added once it is more than minPixelMove from the last kept
					// point; a 3,4 offset (squared 25) is not enough at the default 5.
					if (distance.sqrMagnitude > sqrMinPixelMove && canDraw) {
						previousPosition = touch.position;
						curLine.points2.Add (touch.position);
						// At maxPoints, canDraw stops further points until the next touch begins.
						if (curLine.points2.Count >= maxPoints) {
							canDraw = false;
						}
						curLine.Draw ();
					}
				} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					// add a touch
					if (canDraw) {
						// The lift-off point skips the distance check, so the stroke ends where
						// the finger left.
						previousPosition = touch.position;
						curLine.points2.Add (touch.position);
						if (curLine.points2.Count >= maxPoints) {
							canDraw = false;
						}
						curLine.Draw ();
					}
				}
			}
		}
	}


	public void HideLines ()
	{
		for (int i = 0; i < lines.Count; ++i) {
			VectorLine line = lines [i];
			line.active = false;
		}
	}

	public void ShowLines ()
	{
		for (int i = 0; i < lines.Count; ++i) {
			VectorLine line = lines [i];
			line.active = true;
		}
	}

	public void ClearAllLines ()
	{
		for (int i = 0; i < lines.Count; ++i) {
			VectorLine line = lines [i];
			VectorLine.Destroy (ref line);
		}
		lines.Clear ();
		canDraw = false;
	}
}
