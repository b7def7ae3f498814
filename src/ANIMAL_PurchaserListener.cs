using UnityEngine.Purchasing;

/// <summary>
/// Ascoltatore dello store (Unity IAP): unico per tutta l'app (ANIMAL_Purchaser._listener),
/// gira ogni chiamata dello store al pannello IAP aperto tramite gli eventi.
/// </summary>
public class ANIMAL_PurchaserListener : IStoreListener
{
	public delegate void DelegateOnInitialized(IStoreController controller, IExtensionProvider extensions);
	public event DelegateOnInitialized Event_OnInitialized;

	public delegate void DelegateOnInitializeFailed(InitializationFailureReason error);
	public event DelegateOnInitializeFailed Event_OnInitializeFailed;

	public delegate void DelegateOnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	public event DelegateOnPurchaseFailed Event_OnPurchaseFailed;

	public delegate PurchaseProcessingResult DelegateProcessPurchase(PurchaseEventArgs args);
	public event DelegateProcessPurchase Event_ProcessPurchase;

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		if (Event_OnInitialized != null) Event_OnInitialized(controller, extensions);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		if (Event_OnInitializeFailed != null) Event_OnInitializeFailed(error);
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		if (Event_OnPurchaseFailed != null) Event_OnPurchaseFailed(product, failureReason);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// nessun pannello aperto: la transazione resta in sospeso e lo store la ripropone
		if (Event_ProcessPurchase == null) return PurchaseProcessingResult.Pending;

		return Event_ProcessPurchase(args);
	}
}
