/*
 * Shape on a UI canvas that can be dragged, scaled within bounds taken from its starting size,
 * rotated about z and recolored. With newInstance set it acts as a toolbox template: AddToPad
 * clones that prefab at its spot and returns the template to TargetLocation, which MoveToTarget
 * can also animate toward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TransformableObject : MonoBehaviour {
	
	public GameObject newInstance;
	public GameObject handle;
	private Image objectImage;
	protected RectTransform rectTransform;
	protected Vector3 targetLocation;
	
	/// <summary>
	/// Bounds are set once in Start from the starting x scale: a start of 1 gives 0.75 to 4, and a
	/// 0.4 tool gives 0.3 to 1.6.
	/// </summary>
	protected float minScale;
	protected float maxScale;
	protected float currentScale;
	private float scaleFactor = 1.0f;
	
	private float minScaleAmount = 0.75f;
	private float maxScaleAmount = 4.0f;
	
	/// <summary>
	/// Color.clear means no color was passed in; AddToPad sets this on a fresh copy before the
	/// copy's Start runs, and Start applies it.
	/// </summary>
	protected Color initialColor = Color.clear;
		
	protected virtual void Start()
	{
		float currentModelScale = gameObject.transform.localScale.x;
		currentScale = currentModelScale;
		minScale = currentModelScale * minScaleAmount;
		maxScale = currentModelScale * maxScaleAmount;	
		
		objectImage = gameObject.GetComponent<Image>();
		if (initialColor != Color.clear)
		{
			objectImage.color = initialColor;
		}
		// The spawn position is where a template returns to by default.
		targetLocation = transform.position;
		rectTransform = gameObject.GetComponent<RectTransform>();
	}
	
	public Color InitialColor {
		get {
			return initialColor;
		}
	}
	
	public Vector3 TargetLocation {
		get {
			return targetLocation;
		}
		set {
			targetLocation = value;
		}
	}
		
	public void Move(Vector3 moveVector)
	{
		// Fetched here too because a new copy is moved in the same frame AddToPad creates it,
		// before its Start sets the field.
		if (rectTransform == null)
		{
			rectTransform = gameObject.GetComponent<RectTransform>();
		}
		rectTransform.position += moveVector;
		// Moves the shape to the end of its siblings so it draws above them.
		rectTransform.SetAsLastSibling();
	}
	
	public bool IsToolbox()
	{
		return newInstance != null;
	}	
	
	public TransformableObject AddToPad(GameObject padController)
	{
		Vector3 currentPosition = rectTransform.position;
		Quaternion rotation = Quaternion.identity;
		GameObject newObject = Instantiate(newInstance, currentPosition, rotation) as GameObject;
		newObject.transform.SetParent(padController.transform);
		newObject.transform.localScale = Vector3.one;
		TransformableObject newTransformableObject = newObject.GetComponent<TransformableObject>();
		newTransformableObject.initialColor = objectImage.color;
		// The template snaps back to its target at once; the clone, parented to the pad at scale
		// one, is returned for the caller to keep dragging.
		rectTransform.position = targetLocation;
		return newTransformableObject;
	}
	
	public void Scale(float scaleAmount)
	{
		// Scaling multiplies the stored scale, not the transform's: 1.0 times 1.1 gives 1.1, while
		// 3.9 times 1.1 is clamped to 4; z stays 1.
		float newScale = Mathf.Clamp(currentScale * scaleAmount * scaleFactor, minScale, maxScale);
		Debug.Log (string.Format("Scale: scaleAmount {0} currentScale: {1} newScale: {2}", scaleAmount, currentScale, newScale));
		Vector3 newLocalScale = new Vector3(newScale, newScale, 1.0f);
		currentScale = newScale;
		gameObject.GetComponent<RectTransform>().localScale = newLocalScale;
	}
	
	public void Rotate(float rotationAngle)
	{
		Debug.Log ("Rotate: rotationAngle: " + rotationAngle);
		this.gameObject.transform.Rotate(0.0f, 0.0f, rotationAngle);
	}
	
	public void ChangeColor(Color color) 
	{
		Debug.Log ("ChangeColor: " + gameObject.name + ": color: " + color.ToString());
		objectImage.color = color;
	}
	
	public void SetSelected(bool isSelected)
	{
		if (handle != null)
		{
			handle.SetActive(isSelected);
		}
	}
	
	public void MoveToTarget(float time)
	{
		Debug.Log("Attempting to move to target");
		// A time of zero jumps straight to the target; any other time animates over that many
		// seconds.
		if (time == 0.0f)
		{
			transform.position = targetLocation;
		}
		else
		{
			StartCoroutine(AnimatedMove(transform, transform.position, targetLocation, time));
		}	
	}
	
	/// <summary>
	/// With time 0.25, t reaches 1 after about 0.25 s; the last step can take t past 1, which Lerp
	/// clamps, so the move ends at endPos.
	/// </summary>
	public IEnumerator AnimatedMove(Transform thisTransform, Vector3 startPos, Vector3 endPos, float time)
	{
		float t = 0.0f;	
		float rate = 1.0f / time;	
		while (t < 1.0f)
		{
		 	t += Time.deltaTime * rate;
			thisTransform.position = Vector3.Lerp(startPos, endPos, t);
			yield return null;
		}
	}
}
