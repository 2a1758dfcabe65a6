/*
 * Touch-driven pad where shapes are dragged, pinched and twisted. Update reads up to two touches
 * each frame: one finger selects the TransformableObject under it and drags it by per-frame
 * deltas, and two fingers scale and rotate it relative to the previous frame. Shapes in the
 * toolbox are templates; dragging one below the toolbox's lower edge spawns a pad copy that takes
 * over the drag, while the template snaps back. Held manipulator buttons repeat their action on
 * the last touched shape at a fixed rate, and ClearAllShapes removes everything placed on the pad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShapePadController : MonoBehaviour
{
	private const float TIME_TO_MOVE = 0.25f;
	/// <summary>
	/// Seconds between repeats while a manipulator action is held; at 0.05 it fires up to about 20
	/// times a second.
	/// </summary>
	private float manipulatorFireRate = 0.05f;
	/// <summary>
	/// Codes stored by OnManipulatorPressed; Update's switch runs the matching action, and NONE or
	/// any other value does nothing.
	/// </summary>
	private const int MANIPULATOR_PRESSED_NONE = 0;
	private const int MANIPULATOR_PRESSED_ROTATE_CW = 1;
	private const int MANIPULATOR_PRESSED_ROTATE_CCW = 2;
	private const int MANIPULATOR_PRESSED_EXPAND = 3;
	private const int MANIPULATOR_PRESSED_SHRINK = 4;
	private const float ROTATION_FACTOR = 10.0f;
	/// <summary>
	/// Per-fire scale steps; holding expand for one second at 20 fires gives 1.05^20, about 2.65
	/// times, before TransformableObject's clamp applies.
	/// </summary>
	private const float SCALE_UP_FACTOR = 1.05f;
	private const float SCALE_DOWN_FACTOR = 0.95f;
	/// <summary>
	/// Order matters: InitPrefabArray puts these at list positions 0 to 14, which are the indexes
	/// the AddNew methods accept.
	/// </summary>
	public GameObject shapePrefab0;
	public GameObject shapePrefab1;
	public GameObject shapePrefab2;
	public GameObject shapePrefab3;
	public GameObject shapePrefab4;
	public GameObject shapePrefab5;
	public GameObject shapePrefab6;
	public GameObject shapePrefab7;
	public GameObject shapePrefab8;
	public GameObject shapePrefab9;
	public GameObject shapePrefab10;
	public GameObject shapePrefab11;
	public GameObject shapePrefab12;
	public GameObject shapePrefab13;
	public GameObject shapePrefab14;
	public GameObject manipulator;
	public RectTransform toolbox;

	private bool useManipulator = false;
	private int manipulatorFunction = MANIPULATOR_PRESSED_NONE;
	/// <summary>
	/// Earliest Time.time at which the held manipulator action may fire again; a fresh press fires
	/// at once unless the last fire was under manipulatorFireRate seconds ago.
	/// </summary>
	private float nextManipulatorTime;
	
	private List<GameObject> shapes = new List<GameObject>();
	private List<Transform> manipulatorButtons;
	/// <summary>
	/// selectedShape is the shape being dragged or pinched and is cleared when the touch ends;
	/// manipulatorTarget is the last shape hit by a touch and stays set, so held buttons keep
	/// acting after the finger lifts.
	/// </summary>
	private TransformableObject selectedShape;
	private TransformableObject highlightedShape;
	private TransformableObject manipulatorTarget;
	
	private Vector3 initialPoint0 = Vector3.zero;
	private Vector3 initialPoint1 = Vector3.zero;
	private List<GameObject> prefabs;
	/// <summary>
	/// Previous touch position; TouchMove moves the shape by the difference from it, so drags are
	/// relative and the grab offset is kept.
	/// </summary>
	private Vector3 lastPoint = Vector2.zero;
	/// <summary>
	/// Finger distance and angle from the previous pinch frame; TouchTransform replaces both each
	/// frame, so scale and rotation are applied as frame-to-frame increments.
	/// </summary>
	private float initialDistance;
	private float initialAngle;
	private Vector3 initialShapePosition;
	private bool canDraw = true;
	
	/// <summary>
	/// World y of the toolbox's bottom edge, taken from its bottom-left corner in Start; a template
	/// dragged below it is copied onto the pad.
	/// </summary>
	private float toolboxBottom;
		
	void Awake() 
	{
		Debug.Log ("awake for shapePadController");
		InitPrefabArray();
	}

	// Use this for initialization
	void Start () 
	{
		// New pad shapes are created at the pad's own position captured here.
		initialShapePosition = gameObject.transform.position;
		Vector3[] toolBoxWorldCorners = new Vector3[4];
		toolbox.GetWorldCorners(toolBoxWorldCorners);
		toolboxBottom = toolBoxWorldCorners[0].y;
		manipulatorButtons = new List<Transform>();
		// The manipulator's direct children are treated as its buttons, which ResizeManipulator
		// counter-scales.
		for (int i = 0; i < manipulator.transform.childCount; i ++)
		{
			manipulatorButtons.Add(manipulator.transform.GetChild(i));
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// With two or more touches only the first two are read; the shape under either finger
		// becomes the pinch target if none is selected yet, and the pinch is measured from there.
		if (canDraw && Input.touchCount > 1)
		{
			if (selectedShape == null)
			{
				selectedShape = GetObjectAtTouch(Input.touches[0]);
				if (selectedShape == null)
				{
					selectedShape = GetObjectAtTouch(Input.touches[1]);
				}
				if (selectedShape != null)
				{
					SecondTouchStart(Input.touches[0], Input.touches[1]);
				}
			}
			SetHighlightedShape(selectedShape);
			if (selectedShape != null)
			{
				Touch touch0 = Input.touches[0];
				Touch touch1 = Input.touches[1];
				// A second finger landing re-baselines distance and angle, so the first pinch
				// frame doesn't apply the whole gap between the fingers as a change.
				if (touch1.phase == TouchPhase.Began)
				{
					SecondTouchStart(touch0, touch1);
				}
				else if ((touch0.phase == TouchPhase.Ended) || (touch0.phase == TouchPhase.Canceled) || 
						(touch1.phase == TouchPhase.Ended) || (touch1.phase == TouchPhase.Canceled)
				        )
				{
					TouchEnd();
				}
				else
				{
					// The transform runs only on frames where the second touch reports Moved;
					// movement of the first finger alone is not applied.
					if ((touch1.phase == TouchPhase.Moved) && (selectedShape != null))
					{
						TouchTransform(touch0, touch1);
					}
				}
			}
		}
		else if (canDraw && Input.touchCount > 0)
		{
			Touch touch0 = Input.touches[0];
			if (touch0.phase == TouchPhase.Began)
			{
				// A touch on empty space sets selectedShape to null, so later Moved phases of that
				// touch drag nothing.
				selectedShape = GetObjectAtTouch(touch0);
				SetHighlightedShape(selectedShape);
				if (selectedShape != null)
				{
					TouchStart(touch0);
				}
			}
			else if ((touch0.phase == TouchPhase.Ended) || (touch0.phase == TouchPhase.Canceled))
			{
				TouchEnd();
			}
			else
			{
				if ((touch0.phase == TouchPhase.Moved) && (selectedShape != null))
				{
					TouchMove(touch0);
				}
			}
		}
		// The manipulator repeat runs even when canDraw is false, acting on manipulatorTarget.
		if (Time.time > nextManipulatorTime )
		{
			switch (manipulatorFunction)
			{
				
				case MANIPULATOR_PRESSED_NONE:
					break;
		
				case MANIPULATOR_PRESSED_EXPAND:					
					ManipulatorExpand();
					nextManipulatorTime = Time.time + manipulatorFireRate;
					break;
		
				case MANIPULATOR_PRESSED_SHRINK:					
					ManipulatorShrink();
					nextManipulatorTime = Time.time + manipulatorFireRate;
					break;
		
				case MANIPULATOR_PRESSED_ROTATE_CW:					
					ManipulatorRotateCW();
					nextManipulatorTime = Time.time + manipulatorFireRate;
					break;
		
				case MANIPULATOR_PRESSED_ROTATE_CCW:					
					ManipulatorRotateCCW();
					nextManipulatorTime = Time.time + manipulatorFireRate;
					break;
			}
		}
	}
	public void SetHighlightedShape(TransformableObject newShape)
	{
		// The same shape, including null to null, returns early so SetSelected isn't re-sent on
		// every frame of a gesture.
		if (newShape == highlightedShape)
		{
			return;
		}
		if (highlightedShape != null)
		{
			highlightedShape.SetSelected(false);
		}
		highlightedShape = newShape;
		if (highlightedShape != null)
		{
			highlightedShape.SetSelected(true);
		}		
	}
	private void InitPrefabArray()
	{
		// The guard builds the list once; later calls from the AddNew methods keep it.
		if (prefabs != null)
		{
			return;
		}
		prefabs = new List<GameObject>();
		prefabs.Add(shapePrefab0);
		prefabs.Add(shapePrefab1);
		prefabs.Add(shapePrefab2);
		prefabs.Add(shapePrefab3);
		prefabs.Add(shapePrefab4);
		prefabs.Add(shapePrefab5);
		prefabs.Add(shapePrefab6);
		prefabs.Add(shapePrefab7);
		prefabs.Add(shapePrefab8);
		prefabs.Add(shapePrefab9);
		prefabs.Add(shapePrefab10);
		prefabs.Add(shapePrefab11);
		prefabs.Add(shapePrefab12);
		prefabs.Add(shapePrefab13);
		prefabs.Add(shapePrefab14);
	}
	
	private void TouchStart(Touch theTouch)
	{
		initialPoint0 = theTouch.position;		
		Debug.Log (string.Format("Touch Start x: {0} y: {1}", theTouch.position.x, theTouch.position.y));
		lastPoint = initialPoint0;
		AdjustManipulator();
	}
	private void SecondTouchStart(Touch touch0, Touch touch1)
	{
		Debug.Log ("Second Touch Start");
		initialPoint0 = touch0.position;
		initialPoint1 = touch1.position;
		// Example: fingers at (100,100) and (200,100) give distance 100 and angle 180, since
		// Get2DAngle measures the vector from the second point to the first.
		initialDistance = (initialPoint1 - initialPoint0).magnitude;
		initialAngle = Get2DAngle(initialPoint0, initialPoint1);
		lastPoint = initialPoint0;
	}	
	
	private void TouchEnd()
	{			
		Debug.Log("Touch done");
		if ((selectedShape != null) && (selectedShape.IsToolbox())) 
		{
			// Only toolbox templates glide back to their TargetLocation over 0.25 s; pad shapes
			// stay where they are released.
			selectedShape.MoveToTarget(TIME_TO_MOVE);
		}
		selectedShape = null;
		initialPoint0 = Vector3.zero;
		lastPoint = Vector3.zero;
	}
			
	private void TouchMove(Touch theTouch)
	{
		Vector3 newPoint = new Vector3(theTouch.position.x, theTouch.position.y, 0.0f);
		// Crossing below the toolbox moves the drag onto a new pad copy; AddToPad puts the
		// template back at its target, and the copy is recorded for ClearAllShapes and the
		// manipulator.
		if ((selectedShape.IsToolbox()) && (newPoint.y < toolboxBottom))
		{
			selectedShape = selectedShape.AddToPad(this.gameObject);
			AddShape(selectedShape.gameObject);
			manipulatorTarget = selectedShape;
		}
		// The copy starts at the template's position, so applying the same delta keeps it under
		// the finger.
		selectedShape.GetComponent<TransformableObject>().Move(newPoint - lastPoint);
		lastPoint = newPoint;
		AdjustManipulator();
	}	
	
	private void TouchTransform(Touch touch0, Touch touch1)
	{
		// Toolbox templates can only be dragged, never scaled or rotated.
		if (selectedShape.IsToolbox())
		{
			return;
		}
		initialPoint0 = touch0.position;
		initialPoint1 = touch1.position;
		float newDistance = (initialPoint1 - initialPoint0).magnitude;
		// Example: fingers 100 apart last frame and 110 now give 1.1, which multiplies the shape's
		// current scale; initialDistance becomes 110 for the next frame.
		float scaleAmount = newDistance / initialDistance;
		selectedShape.GetComponent<TransformableObject>().Scale(scaleAmount);
		initialDistance = newDistance;
		float newAngle = Get2DAngle(initialPoint0, initialPoint1);
		// DeltaAngle gives the shortest signed turn, so going from 170 to -170 degrees is +20
		// rather than -340.
		float rotateAngle = Mathf.DeltaAngle(initialAngle, newAngle);
		selectedShape.GetComponent<TransformableObject>().Rotate(rotateAngle);
		initialAngle = newAngle;
		AdjustManipulator();
	}
	
	public float Get2DAngle(Vector3 v0, Vector3 v1)
	{
		Vector3 relative = v0 - v1;	
		// Converts Atan2's radians to degrees in -180..180; v0 (0,1) and v1 (0,0) give 90.
		return Mathf.Atan2(relative.y, relative.x) * 180 / Mathf.PI;
		
	}	
	private TransformableObject GetObjectAtTouch(Touch theTouch)
	{		
		Ray ray = new Ray(theTouch.position, Vector3.back);			
		// The touch's screen position is the origin, and Physics2D takes only the x and y of both
		// vectors.
		RaycastHit2D hitInfo = Physics2D.Raycast(ray.origin, ray.direction);
		if (hitInfo.collider != null)
		{
			GameObject hitObject = hitInfo.collider.transform.gameObject;
			Debug.Log ("HitObject: name: " + hitObject.name);
			// A hit on a child named "Handle" counts as a hit on its parent shape.
			if (hitObject.name == "Handle")
			{
				hitObject = hitObject.transform.parent.gameObject;
			}
			TransformableObject transformableObject = hitObject.GetComponent<TransformableObject>();
			if (transformableObject == null)
			{
				Debug.Log ("Object doesn't have TransformableObject attached");
				return null;
			}
			// Any hit also retargets the manipulator buttons, including hits during the two-finger
			// search.
			manipulatorTarget = transformableObject;
			return transformableObject;
		}
		Debug.Log ("No object hit");
		AdjustManipulator();
		return null;
	}
		
	public void AdjustManipulator()
	{
		if (!useManipulator)
		{
			return;
		}
		// Hidden when nothing is selected or a template is held; otherwise it is centred on the
		// shape and scaled to match it.
		if ((selectedShape == null) || selectedShape.IsToolbox())
		{
			manipulator.SetActive(false);
			return;
		}
		manipulator.SetActive(true);
		manipulator.transform.position = selectedShape.transform.position;
		ResizeManipulator(selectedShape.transform);
	}

	public void ResizeManipulator(Transform referenceTransform)
	{
		Vector3 scale = referenceTransform.localScale;
		// Example: a shape at scale 2 gives the manipulator scale 2 and its buttons 0.5, so the
		// buttons' net scale stays 1 while the frame grows.
		Vector3 desiredScale = new Vector3(1.0f / scale.x, 1.0f / scale.y, 1.0f /scale.z);
		manipulator.transform.localScale = scale;
		foreach (Transform thisTransform in manipulatorButtons)
		{
			thisTransform.localScale = desiredScale;
		}
	}
	
	public void OnManipulatorPressed(int manipulatorPressedFunction)
	{
		// Update keeps firing the matching action until OnManipulatorReleased resets the code to
		// NONE.
		manipulatorFunction = manipulatorPressedFunction;
	}
	
	public void OnManipulatorReleased()
	{
		manipulatorFunction = MANIPULATOR_PRESSED_NONE;
	}
	
	public void ManipulatorExpand()
	{
		if (manipulatorTarget == null)
		{
			return;
		}
		manipulatorTarget.Scale(SCALE_UP_FACTOR);
		// Expand and shrink re-fit the manipulator to the new scale; the rotate actions leave it
		// as is.
		ResizeManipulator(manipulatorTarget.transform);
	}

	public void ManipulatorShrink()
	{
		if (manipulatorTarget == null)
		{
			return;
		}
		manipulatorTarget.Scale(SCALE_DOWN_FACTOR);
		ResizeManipulator(manipulatorTarget.transform);
	}

	public void ManipulatorRotateCW()
	{
		if (manipulatorTarget == null)
		{
			return;
		}
		// Clockwise passes the negated 10-degree step to Rotate; counterclockwise passes it
		// unchanged.
		manipulatorTarget.Rotate(-ROTATION_FACTOR);
	}

	public void ManipulatorRotateCCW()
	{
		if (manipulatorTarget == null)
		{
			return;
		}
		manipulatorTarget.Rotate(ROTATION_FACTOR);
	}

	public void AddNewShapeFromIndex(int shapeIndex, Color itemColor)
	{
		InitPrefabArray();
		// shapeIndex must be 0 to 14, or the list indexer throws; the prefab needs an Image
		// component for the color.
		GameObject prefab = prefabs[shapeIndex];
		Quaternion rotation = Quaternion.identity;
		GameObject myShape = Instantiate(prefab, initialShapePosition, rotation) as GameObject;
		myShape.transform.SetParent(gameObject.transform);
		myShape.transform.localScale = Vector3.one;
		myShape.GetComponent<Image>().color = itemColor;
		Debug.Log (string.Format("AddNewShapeFromIndex: Index: {0} shapeName: {1}", shapeIndex, myShape.name));
		// Pad shapes are recorded so ClearAllShapes can destroy them.
		AddShape(myShape);
	}
	
	public void AddNewToolFromIndex(int shapeIndex, Color itemColor, Vector3 initialPosition)
	{
		InitPrefabArray();
		// Tools appear 16 units above the given position, at 0.4 scale under the toolbox.
		Vector3 offset = new Vector3(0.0f, 16.0f);
		Debug.Log ("AddNewToolFromIndex: shapeIndex: " + shapeIndex);
		Debug.Log ("Size prefabs: " + prefabs.Count);
		Debug.Log ("prefab name: " + prefabs[shapeIndex].name);
		
		GameObject prefab = prefabs[shapeIndex];
		Quaternion rotation = Quaternion.identity;
		
		GameObject myShape = Instantiate(prefab, initialPosition + offset, rotation) as GameObject;
		myShape.transform.SetParent(toolbox.transform);
		myShape.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
		// Setting newInstance makes IsToolbox true and names the prefab AddToPad will clone; tools
		// are not added to shapes, so ClearAllShapes leaves them.
		myShape.GetComponent<TransformableObject>().newInstance = prefab;
		myShape.GetComponent<Image>().color = itemColor;
		Debug.Log (string.Format("AddNewToolFromIndex: Index: {0} shapeName: {1}", shapeIndex, myShape.name));
	}
	
	public void AddShape(GameObject newShape)
	{
		shapes.Add(newShape);
	}
	
	public void ClearAllShapes()
	{
		foreach (GameObject shape in shapes)
		{
			Destroy(shape);
		}
		shapes.Clear();
		// Both references are dropped because their objects were just destroyed; AdjustManipulator
		// then hides the manipulator when it is in use.
		selectedShape = null;
		manipulatorTarget = null;
		AdjustManipulator();
	}
	
	public void SetCanDraw(bool canDraw)
	{
		// Turning drawing off freezes touch handling mid-gesture without clearing selectedShape.
		this.canDraw = canDraw;
	}
}
