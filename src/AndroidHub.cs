/*
 * Bridges the game to the Android activity through AndroidJavaObject calls for analytics logging
 * and in-app billing. Start takes the current activity and marks the hub live only outside the
 * editor; every call into Java returns early unless that happened. Billing state is tracked by two
 * flags: isBillDone turns true once a billing setup or purchase-check result string arrives, and
 * isBuyRequested blocks a second TryBuy until a purchase result, error or restore result clears
 * it. Purchased SKUs are applied through User, and then the game or the result menu is refreshed.
 */
using UnityEngine;

public class AndroidHub : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the last awoken instance is the one other classes reach.
	/// </summary>
	public static AndroidHub Instance = null;

	private AndroidJavaObject activity;
    private AndroidJavaClass unityPlayerClass;

    /// <summary>
    /// True only after Start has found the activity outside the editor; every Java call is gated on
    /// it.
    /// </summary>
    private bool isHub = false;
    /// <summary>
    /// Start sets this true so the editor never waits on billing, then false on a device until a
    /// billing result handler sets it again.
    /// </summary>
    private bool isBillDone = false;
    /// <summary>
    /// Guards against overlapping purchases; only the purchase and restore result handlers reset
    /// it.
    /// </summary>
    private bool isBuyRequested = false;

    public bool IsBillDone() {
        return this.isBillDone;
    }

    void Awake() {
        Instance = this;
    }

	// Use this for initialization
	void Start () {
		Util.d ("AndroidHub.Start");

        this.isHub = false;
        this.isBillDone = true;
        this.isBuyRequested = false;
        if (!Application.isEditor) {
            this.isBillDone = false;

            Util.d("c0");
            // UnityPlayer.currentActivity is the running Android activity, and the Java methods
            // called below by name are invoked on it.
            unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            Util.d("c1");
            activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            this.isHub = true;
            if (GameConfig.USE_FLURRY)
            {
                this.InitFlurry();
            }
            // Billing starts after the optional analytics setup; its outcome comes back through
            // the string handlers further down.
            this.InitBill();
        }
    }

    public void Release()
    {
        if (!this.isHub) return;

        Util.d("AndroidHub.Release");
        if (activity != null)
        {
            activity.Call("ReleaseAll", new object[] { });
            Util.d("AndroidHub.Release Done");
        }
    }

    private void InitFlurry() {
        if (!this.isHub) return;

        if (activity != null) {
            activity.Call("InitFlurry", GameConfig.FLURRY_KEY);
			Util.d("InitFlurry Done");
		}
	}

	public void LogEvent(string log) {
        if (!this.isHub) return;
        if (!GameConfig.USE_FLURRY)
        {
            return;
        }

		if (activity != null) {
            activity.Call("LogEvent", log);
			Util.d("Flurry log: " + log);
		}
	}
    
	public void LogEvent_Result(string distance, string playerID, string mapID) {
        if (!this.isHub) return;
        if (!GameConfig.USE_FLURRY)
        {
            return;
        }

		if (activity != null) {
            // Sends the three strings to the Java method "LogEvent_CH", for example the distance,
            // player ID and map ID of a finished run.
            activity.Call("LogEvent_CH", distance, playerID, mapID);
			Util.d("Flurry log: " + distance + "," + playerID + "," + mapID);
		}
	}

    void InitBill() {
        if (!this.isHub) return;
        Util.d("InitBill");
        if (activity != null) {
            activity.Call("InitBill", "YOUR_BILLING_LICENSE_KEY");
            Util.d("InitBill Done");
        }
    }

    /// <summary>
    /// Success and error both set isBillDone, so the flag means billing setup has answered, not
    /// that it succeeded.
    /// </summary>
    private void BillUtilSuccess(string message) {
        Util.d("BillUtilSuccess: " + message);
        this.isBillDone = true;
    }

    private void BillUtilError(string message) {
        Util.d("BillUtilError: " + message);
        this.isBillDone = true;
    }

    private void CheckPurchaseDone(string skuList) {
        Util.d("CheckPurchaseDone sku list:" + skuList);
        // The list is colon separated, so "a:b" applies two SKUs; an empty string still yields one
        // empty entry that is passed to User.
        string[] skus = skuList.Split(':');
        foreach(string sku in skus) {
            User.Instance.UpdateWithSku(sku);
        }
        this.isBillDone = true;
    }

    private void BuyMultipleDone(string skuList) {
        Util.d("BuyMultipleDone sku list:" + skuList);
        string[] skus = skuList.Split(':');
        foreach (string sku in skus)
        {
            User.Instance.UpdateWithSku(sku);
        }
        this.isBillDone = true;
    }

    public void TryBuy(string sku) {
        if (!this.isHub) return;
        // A second request while one is pending is dropped silently rather than queued.
        if (this.isBuyRequested) return;
        Util.d("TryBuy " + sku);
        this.isBuyRequested = true;
        if (activity != null) {
            activity.Call("TryBuy", sku);
        }
    }

    private void BuyDone(string sku) {
        Util.d("BuyDone sku:" + sku);
        Util.LogEvent(string.Format("buy {0}", sku));
        User.Instance.UpdateWithSku(sku);
        // The no-ads SKU changes the ad setting through GameController; any other SKU refreshes
        // the result menu's purchase display.
        if (sku.Equals("item_no_ads")) {
            GameController.Instance.UpdateWithAdsOption();
        } else {
            ResultMenu.Instance.UpdateWithIAB();
        }
        // Cleared last, after the purchase has been applied, so another TryBuy is accepted from
        // here on.
        this.isBuyRequested = false;
    }

    private void BillUtilPurchaseError(string message) {
        Util.d("BillUtilPurchaseError: " + message);
        this.isBuyRequested = false;
    }

    private void ResultBuyItem(string result) {
        Util.d("ResultBuyItem " + result);
        this.isBuyRequested = false;
    }

    public void RestoreCompletedTransactions() {
    }

    /// <summary>
    /// Handles a restored SKU the same way as BuyDone, logging "restore" instead of "buy".
    /// </summary>
    public void ResultRestoreItem(string sku)
    {
        Util.d("RestoreDone sku:" + sku);
        Util.LogEvent(string.Format("restore {0}", sku));
        User.Instance.UpdateWithSku(sku);
        if (sku.Equals("item_no_ads"))
        {
            GameController.Instance.UpdateWithAdsOption();
        }
        else
        {
            ResultMenu.Instance.UpdateWithIAB();
        }
        this.isBuyRequested = false;
    }
}
