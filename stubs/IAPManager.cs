using UnityEngine;

/// <summary>
/// Stand-in for the app store's in-app purchases. There is no store here: a product request finds
/// none, so no product data arrives and the full game stays unpaid. Only a test sets the purchase.
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
	public bool IsFullgamePurchased { get; set; }
	public bool HasProductsData { get; private set; }
	public bool IsRequestingProductsData { get; private set; }

	public void RequestProductsData()
	{
		Debug.Log("IAPManager: no store to request products from");
		IsRequestingProductsData = false;
		HasProductsData = false;
	}
}
