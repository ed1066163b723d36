/*
 * Shows a popup offering an item for a price in the virtual currency and spends savings when the
 * player confirms. Show instantiates the prefab and fills in the texts through ShowInstance. Start
 * then anchors the popup to the camera centre and sizes a screen-wide collider. BuyHandler deducts
 * the price and runs the callback when savings cover it, and otherwise flashes a feedback message.
 * A mouse release anywhere off the buy button dismisses the popup.
 */
using System;

using UnityEngine;

public class vcBuyPopupScript : MonoBehaviour
{
	System.Action callback;
	int price;
	tk2dButton buyButton;
	bool isClosing;	
	RaycastHit hitInfo;
	string itemName;
	
	public static void Show(string itemName, int price, System.Action callback)
	{
		GameObject instance = Instantiate(Resources.Load("vcBuyPopup")) as GameObject;
		instance.GetComponent<vcBuyPopupScript>().ShowInstance(itemName, price, callback);		
	}
	
	void Start ()
	{		
		transform.parent = tk2dCamera.inst.transform.FindChild("CenterAnchor");
		transform.localPosition = new Vector3(0, 0, -3);
		
		if(GetComponent<BoxCollider>() == null) {
			gameObject.AddComponent<BoxCollider>();
		}
		((BoxCollider)collider).size = new Vector3(Settings.ScaledRes.x, Settings.ScaledRes.y, 1);
        ((BoxCollider)collider).center = new Vector3(0, 0, 0.5f);
		
		buyButton = transform.FindChild("enoughCoins/buyNowButton").GetComponent<tk2dButton>();
	}
	
	void Update()
	{
		// isClosing stops a later release from calling Dismiss again before Destroy removes the
		// object at the end of the frame.
		if(!isClosing && Input.GetMouseButtonUp(0) && !IsMouseOverButton())
		{
			isClosing = true;			
			Dismiss();
		}
	}
	
	bool IsMouseOverButton()
	{
		Ray ray = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
		bool hitThisCollider = buyButton.collider.Raycast (ray, out hitInfo, 100000000f);
		return hitThisCollider;
	}
	
	void ShowInstance(string itemName, int price, System.Action callback)
	{
		this.callback = callback;
		this.price = price;	
		this.itemName = itemName;
		
		Util.UpdateText(transform.FindChild("itemName"), itemName);		
		Util.UpdateText(transform.FindChild("priceNumber"), price.ToString() + " W");
		Util.UpdateText(transform.FindChild("savingsNumber"), ScoreManager.Savings.ToString() + " W");
		
		transform.FindChild("feedback").renderer.enabled = false;
	}
	
	public void BuyHandler()
	{	
		if(price <= ScoreManager.Savings)
		{
			ScoreManager.AddToSavings(-price);			
			
			if(callback != null)
				callback();
			
			Metrics.CustomEvent("bought with vc: " + itemName);
			Dismiss();			
		}
		else
		{
			transform.FindChild("feedback").renderer.enabled = true;
			StartCoroutine(AnimUtil.coFade(transform.FindChild("feedback"), 1, 0, 2));
		}
	}
	
	public void Dismiss()
	{
		// The callback is cleared first, so no purchase action can run from this popup once it is
		// dismissed.
		callback = null;
		Destroy(gameObject);
	}
}
