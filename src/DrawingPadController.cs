/*
 * Draws world-space lines with LineRenderer from the first touch. A touch that begins creates a
 * new line object, and every later frame of that touch, moving or not, appends the touch point
 * projected 10 units in front of the main camera. All created objects are kept so ClearAllLines
 * can destroy them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawingPadController : MonoBehaviour
{
	public Camera screenCamera;
	public Material lineMaterial;
	private LineRenderer lineRenderer;
	public Color c1 = Color.yellow;
	public Color c2 = Color.red;
	private int vertexCount;
	private float lineWidth = 0.2f;
	List<GameObject> lines = new List<GameObject> ();
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.touchCount > 0) {
			Touch touch = Input.touches [0];
			if (touch.phase == TouchPhase.Began) {
				lineRenderer = AddLineRenderer ();
				vertexCount = 0;
			} else {
				// Null before the first touch begins and after ClearAllLines, so frames of a touch
				// already in progress add nothing.
				if (lineRenderer != null) {
					Vector2 position = touch.position;
					Debug.Log (string.Format ("touch at ({0}, {1})", position.x, position.y));
					// The count grows by one each frame so the new point can be written at index
					// vertexCount.
					lineRenderer.SetVertexCount (vertexCount + 1);
					Vector3 worldPoint = Get3dPoint (position);
					Debug.Log (string.Format ("world point: ({0}, {1}, {2})", worldPoint.x, worldPoint.y, worldPoint.z));
					lineRenderer.SetPosition (vertexCount, worldPoint);
					vertexCount++;
				}
			}
		}
	}

	LineRenderer AddLineRenderer ()
	{
		GameObject line = new GameObject ();
		LineRenderer lineRenderer = line.AddComponent<LineRenderer> ();
		lineRenderer.material = lineMaterial;
		lineRenderer.SetColors (c1, c2);
		lineRenderer.SetWidth (lineWidth, lineWidth);
		lineRenderer.SetVertexCount (0);
		lines.Add (line);
		return lineRenderer;
	}

	private Vector3 Get3dPoint (Vector2 touchPoint)
	{
		Vector3 screenPoint = new Vector3 (touchPoint.x, touchPoint.y, 10f);

		return Camera.main.ScreenToWorldPoint (screenPoint);
	}

	public void ClearAllLines ()
	{
		foreach (GameObject line in lines) {
			GameObject.Destroy (line);
		}
		lines.Clear ();
		lineRenderer = null;
		vertexCount = 0;
	}
}
