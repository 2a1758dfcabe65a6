/*
 * Callback contract for reporting an in-app purchase result and product id.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IAPResponseInterface : IEventSystemHandler  {
	void PurchaseResponse(bool success, string productId);
}
