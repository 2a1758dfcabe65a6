/*
 * Lets the player drag four cards into order with one finger and reports the current order to the
 * turn controller. Start records each child card's position as a fixed slot, then ShuffleItems
 * deals the cards into random slots. During a drag, TouchMove moves the card with the finger, and
 * SwapItems trades it with a neighbour whenever it crosses that neighbour's slot, reporting the
 * new order each time. TouchEnd eases the dragged card into its slot. The items list holds the
 * cards in slot order, so items[i] belongs at itemPositions[i].
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OrderPadController : MonoBehaviour 
{
    private const float TIME_TO_MOVE = 0.25f;

	public OrderTurnController turnController;
    private GameObject selectedItem;
    private int selectedItemIndex = -1;
    private Vector3 initialPoint0 = Vector3.zero;
    private Vector3 lastPoint = Vector2.zero;
    private float initialDistance;
    private float initialAngle;
    private bool initialized;

    private float touchStartTime;
    private bool canDraw = true;
	private List<OrderItem> items = new List<OrderItem>();
	private List<Vector3> itemPositions = new List<Vector3>();

	void Awake () 
	{
	}

	void Start()
	{
		OrderItem[] loadedItems = GetComponentsInChildren<OrderItem>();
		foreach(OrderItem item in loadedItems)
		{
			items.Add(item);
			itemPositions.Add(item.transform.position);
		}

		initialized = true;
		ShuffleItems();
	}

	public void ShuffleItems()
	{
		// ShuffleItems does nothing if it is called before Start has filled the lists.
		if(!initialized)
		{
			return;
		}

		// The slot count is fixed at four here, so the pad needs at least four cards.
		List<int> indices = new List<int>(){0, 1, 2, 3};
		NumberUtility.Shuffle<int>(indices);

		List<OrderItem> shuffledItems = new List<OrderItem>();
		List<int> shuffledIndices = new List<int>();

		for(int x = 0; x < indices.Count; x++)
		{
			// Example: shuffled indices [2, 0, 3, 1] put the old items[2] in slot 0 and items[0]
			// in slot 1, and so on. The reported order lists each slot's InitialIndex.
			int index = indices[x];
			OrderItem item = items[index];
			shuffledItems.Add(items[index]);
			item.TargetLocation = itemPositions[x];
			item.MoveToTarget(0f);

			shuffledIndices.Add(item.InitialIndex);
		}

		items = shuffledItems;

		turnController.SetItemOrder(shuffledIndices);
	}

	public void ShowCorrectOrder(List<int> correctOrder)
	{
		for(int x = 0; x < items.Count; x++)
		{
			OrderItem item = items[x];
			// correctOrder lists InitialIndex values by slot, so IndexOf gives this card's slot:
			// with [3, 1, 0, 2], the card with InitialIndex 0 goes to slot 2. The items list
			// itself is not reordered.
			int targetLocationIndex = correctOrder.IndexOf(item.InitialIndex);
			item.TargetLocation = itemPositions[targetLocationIndex];
			item.MoveToTarget(0f);
		}
	}

	void Update () 
	{
        if(canDraw && Input.touchCount > 0) 
        {
            Touch theTouch = Input.touches[0];
            
            if(theTouch.phase == TouchPhase.Began)
            {
                selectedItem = GetObjectAtTouch(theTouch);
                
				if(selectedItem == null)
                {
                    return;
                }

                // Gives the slot index of the touched card by matching instance IDs in slot order.
                selectedItemIndex = items.FindIndex(r => r.gameObject.GetInstanceID() == selectedItem.gameObject.GetInstanceID());
                Debug.Log("selected Index: " + selectedItemIndex);
                TouchStart(theTouch);
            }
            else if(theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled)
            {
                TouchEnd();
            }
            else if(theTouch.phase == TouchPhase.Moved && selectedItem != null)
            {
                TouchMove(theTouch);
            }
        }
	}

    private void TouchStart(Touch theTouch)
    {
        initialPoint0 = theTouch.position;
        Debug.Log(string.Format("Touch Start x: {0} y: {1}", theTouch.position.x, theTouch.position.y));
        lastPoint = initialPoint0;
        touchStartTime = Time.time;
    }

    private void TouchEnd()
    {
        Debug.Log("Touch done");

        if(selectedItem != null)
        {
            OrderItem item = selectedItem.GetComponent<OrderItem>();

            item.MoveToTarget(TIME_TO_MOVE);
        }

        selectedItem = null;
        selectedItemIndex = -1;
        initialPoint0 = Vector3.zero;
        lastPoint = Vector3.zero;
        touchStartTime = 0f;
    }

    private void TouchMove(Touch theTouch)
    {
        Vector3 newPosition = new Vector3(theTouch.position.x, theTouch.position.y, 0);

        selectedItem.GetComponent<TransformableObject>().Move(newPosition - lastPoint);

        int leftIndex = selectedItemIndex - 1;
        int rightIndex = selectedItemIndex + 1;
        Vector3 itemPosition = selectedItem.transform.position;
        // Crossing a neighbour slot's x swaps the card with that neighbour, and at most one swap
        // happens per move event. Example: a card in slot 1 dragged left of slot 0's x runs
        // SwapItems(1, 0).
        if(leftIndex >= 0 && itemPosition.x < itemPositions[leftIndex].x)
        {
            SwapItems(selectedItemIndex, leftIndex);
        }
        else if(rightIndex < items.Count && itemPosition.x > itemPositions[rightIndex].x)
        {
            SwapItems(selectedItemIndex, rightIndex);
        }

        lastPoint = newPosition;
    }

	private void SwapItems(int movingItemIndex, int swappingItemIndex)
	{
        Debug.Log("SwapItems " + movingItemIndex + " " + swappingItemIndex);
		OrderItem movingItem = items[movingItemIndex];
		OrderItem swappingItem = items[swappingItemIndex];

		swappingItem.TargetLocation = itemPositions[movingItemIndex];
		movingItem.TargetLocation = itemPositions[swappingItemIndex];
		
		items[movingItemIndex] = swappingItem;
		items[swappingItemIndex] = movingItem;

		// The index follows the dragged card, so later moves compare against its new neighbours.
		selectedItemIndex = swappingItemIndex;
		List<int> itemInitialIndicies = new List<int>();
		foreach(OrderItem item in items)
		{
			itemInitialIndicies.Add(item.InitialIndex);
		}
		turnController.SetItemOrder(itemInitialIndicies);

		// Only the displaced card animates now. The dragged card stays under the finger until
		// TouchEnd moves it to its new slot.
		swappingItem.MoveToTarget(TIME_TO_MOVE);
	}

    private GameObject GetObjectAtTouch(Touch theTouch) 
    {
        Ray theRay = new Ray(theTouch.position, Vector3.back);
        RaycastHit2D theHit = Physics2D.Raycast(theRay.origin, theRay.direction);
        if(theHit.collider != null) 
        {
            GameObject hitObject = theHit.collider.transform.gameObject;
            Debug.Log("HitObject: name: " + hitObject.name);
			OrderItem item = hitObject.GetComponent<OrderItem>();

			if(item == null)
			{
				Debug.Log("Object doesn't have OrderItem attached");
				return null;
			}
			
            return hitObject;
        }
        
        Debug.Log("No object hit");
        return null;
    }

	public void SetCanDraw(bool canDraw)
	{
		this.canDraw = canDraw;
		foreach(OrderItem item in items)
		{
			item.ShowBox(canDraw);
		}
	}
}
