// Stand-in for the Amazon IAP plugin's AmazonIAPManager events; no store is reached, so none is ever raised.
#pragma warning disable 0067
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
}
