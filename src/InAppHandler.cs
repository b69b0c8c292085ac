/*
 * Runs Google Play billing for the store: it initializes GoogleIAB once, listens to
 * GoogleIABManager callbacks while enabled, and starts purchases after recording the requested
 * product id in the static packageId. When a purchase waits for verification, it posts the
 * purchase data, its MD5 hex and its signature as JSON to verifyUrl. If the server replies with
 * status code "001", it credits the product stored in packageId. Crediting consumes consumable
 * products, updates saved currency or ad settings, logs analytics, and raises static events that
 * store screens subscribe to. initialize must run before any purchase, and packageId must be set
 * before the verification reply arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class InAppHandler : MonoBehaviour
{

    /// <summary>
    /// Product id of the most recent purchase request. purchasItem or purchaseBullets set it, and
    /// WaitForRequest reads it when verification succeeds. Because it is a single static value,
    /// only one pending purchase is tracked at a time.
    /// </summary>
    public static string packageId = string.Empty;
    /// <summary>
    /// Static guard, shared by every instance, so GoogleIAB.init runs at most once per process
    /// however many times initialize is called.
    /// </summary>
    private static bool initialized = false;
    /// <summary>
    /// Becomes true only when the remove-ads product is credited in updateDataOnInAppSuccess.
    /// </summary>
    public static bool areAdsDisabled = false;
    /// <summary>
    /// Endpoint that receives the verification POST built in verifyReceiptForAndroid; being public,
    /// an inspector value replaces this default.
    /// </summary>
    public string verifyUrl = "http://203.0.113.10/inapp/index.php/api/inapp/verify";
    private HUDScript mHud = null;
    /// <summary>
    /// Raised with true after remove-ads is credited; InAppScreenHandler subscribes to it.
    /// </summary>
    public static event Action<bool> AdStatusRecieved;
    /// <summary>
    /// Carries the amount of cash just credited, for example 500 for the 500-cash product.
    /// </summary>
    public static event Action<int> CashPurchased;
    /// <summary>
    /// Carries the number of gold bars just credited.
    /// </summary>
    public static event Action<int> GoldPurchased;
    public static event Action ContinuePurchased;
    public static event Action AirstrikePurchased;

    // Use this for initialization
    void Start()
    {
        
                EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":Store");
		// Restarts the background music only when a BGMusic object exists and its audio is not
		// already playing, so an ongoing track is not restarted.
		if(GameObject.Find("BGMusic")!=null)
		{
			if (!GameObject.Find("BGMusic").GetComponent<BGAudio>().audio.isPlaying) {
				GameObject.Find("BGMusic").GetComponent<BGAudio>().PlayGameMusic();
			}
		}
        // Keeps this handler alive across scene loads, so billing callbacks that arrive after a
        // scene change still reach its subscribed handlers.
        DontDestroyOnLoad(this);
        initialize();
    }

    /// <summary>
    /// Static, so other scripts such as InAppScreenHandler can call it without holding a reference;
    /// repeated calls only log a message.
    /// </summary>
    public static void initialize()
    {
        if (!initialized)
        {
            string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
            GoogleIAB.init(key);
            initialized = true;
           
        }
        else
        {
            Debug.Log("InApp Already initialized.");
        }
    }

    /// <summary>
    /// Subscribes to the plugin's static events while enabled; OnDisable removes the same handlers
    /// so a disabled or destroyed instance is not left attached.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void AdStatus(bool status)
    {
        print("Ad Status = " + status.ToString());
    }

    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// Once billing is reported as supported, queries the inventory for every store SKU; the result
    /// arrives in queryInventorySucceededEvent.
    /// </summary>
    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
        string[] skus = new string[] { "cs.brefill", "cs.noads", "cs.10bars", "cs.50bars", "cs.100bars", "cs.200bars", "cs.500bars", 
					 "cs.750bars", "cs.250cash", "cs.500cash", "cs.1000cash","cs.2500cash", "cs.5000cash"};
        GoogleIAB.queryInventory(skus);
    }
    //Restore Purchase
    public void restorePurchase()
    {
        // Queries only the no-ads SKU; the result goes to queryInventorySucceededEvent like any
        // other inventory query.
        string[] skus = new string[] { "cs.noads" };
        GoogleIAB.queryInventory(skus);
    }


    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// Only logs the returned purchases and SKU details; nothing is credited here.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);
      
    }



    /// <summary>
    /// Entry point for the verification path. The plugin supplies the raw purchase JSON and its
    /// signature, and crediting happens only after the server replies.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        verifyReceiptForAndroid(purchaseData, signature);
    } 

    /// <summary>
    /// Builds the JSON body by hand. hash is the MD5 hex of purchaseData, and signed_data is the
    /// URL-escaped purchaseData. The values are wrapped in quotes and inserted without JSON
    /// escaping. The UTF-8 bytes are sent as a POST with a JSON content type, WaitForRequest
    /// handles the reply, and the WWW object is also returned to the caller.
    /// </summary>
    public WWW verifyReceiptForAndroid(string purchaseData, string signature)
    {
        string base64encodedSig = CalculateMD5Hash(purchaseData);
        string escapeDataStr = WWW.EscapeURL(purchaseData);
        string jsonString = string.Format("\"api_key\" : {0}, \"game_package\" : {1} , \"hash\" : {2} , \"signature\" : {3} , \"signed_data\" : {4}", "\"YOUR_API_KEY\"", "\"com.norrelia.angry.prisoner.shootcop\"", "\"" + base64encodedSig + "\"", "\"" + signature + "\"", "\"" + escapeDataStr + "\"");
        // The doubled braces in the format string produce literal braces, so "a" : 1 becomes {"a"
        // : 1}.
        jsonString = string.Format("{{{0}}}", jsonString);

        Debug.LogError("verifyReceipt: " + escapeDataStr + "end of json string");

        Hashtable Headers = new Hashtable();
        Headers.Add("Content-Type", "application/json");
        UTF8Encoding enc = new UTF8Encoding();
		WWW www = new WWW (verifyUrl, enc.GetBytes(jsonString),Headers);
		StartCoroutine(WaitForRequest(www));
        return www;
    }

    /// <summary>
    /// Encodes the input as ASCII, where non-ASCII characters become '?', hashes it with MD5, and
    /// writes each of the 16 bytes as two uppercase hex digits. The result is always 32 characters;
    /// for example, a byte of 10 becomes "0A".
    /// </summary>
    public string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Waits until the request completes, then parses the reply with MiniJSON_InAPP and reads
    /// status_code as a string. Only "001" credits the product in packageId. A transport error, or
    /// any other code, just logs.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        Debug.Log("++++++++***********++    " + www.error);
        // check for errors
        if (www.error == null)
        {
            string response = www.text;
            Debug.Log("+++++++++++++++++++++++++++    " + response);
            IDictionary search = (IDictionary)MiniJSON_InAPP.jsonDecode(response);
            Debug.Log("Debugging for dictionary    " + search["status_code"]);
            string statusCode = (string)search["status_code"];

            //Checking for Tampering
            if (statusCode.Equals("001"))
            {

                Debug.Log("Purchase successful with Product_id: " + packageId);

                //Update Data
				updateDataOnInAppSuccess(packageId);
                packageId = string.Empty;
            }
            else
            {
                Debug.Log("Fake Purchase");
            }
           
        }
    }
    #region Update Data on InApp Purchase 
	/// <summary>
	/// Only logs; currency is credited solely through the server verification path in
	/// WaitForRequest.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase) {
        Debug.Log("purchaseSucceededEvent: " + purchase);
		
    }
    /// <summary>
    /// Compares the id against each known SKU in separate if blocks, and at most one matches
    /// because the ids differ. A cash or gold match consumes the product so it can be bought again,
    /// adds the amount to PreferenceManager, raises the matching event, and logs the price in
    /// hundredths.
    /// </summary>
    void updateDataOnInAppSuccess(string productID)
    {
        
        if (productID.Equals("cs.250cash"))
        {
            GoogleIAB.consumeProduct("cs.250cash");
            PreferenceManager.addGameCoins(250);
			CashPurchased(250);

            // The price table is indexed by tier: 250, 500, 1000, 2500 and 5000 cash use indices 0
            // to 4. The cast truncates, so a price of 2.5 is logged as 250.
            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[0] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 250 + ":Success");
        }
        if (productID.Equals("cs.500cash"))
        {
            GoogleIAB.consumeProduct("cs.500cash");
            PreferenceManager.addGameCoins(500);
			CashPurchased(500);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[1] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 500 + ":Success");
        }

        if (productID.Equals("cs.1000cash"))
        {
            GoogleIAB.consumeProduct("cs.1000cash");
            PreferenceManager.addGameCoins(1000);
			CashPurchased(1000);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[2] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 1000 + ":Success");
        }
        if (productID.Equals("cs.2500cash"))
        {
            GoogleIAB.consumeProduct("cs.2500cash");
            PreferenceManager.addGameCoins(2500);
			CashPurchased(2500);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[3] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 2500 + ":Success");
        }

        if (productID.Equals("cs.5000cash"))
        {
            GoogleIAB.consumeProduct("cs.5000cash");
            PreferenceManager.addGameCoins(5000);
			CashPurchased(5000);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[4] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 5000 + ":Success");
        }
		if (productID.Equals(string.Empty))
        {
            GoogleIAB.consumeProduct(string.Empty);
            PreferenceManager.addGameCoins(6000);
			CashPurchased(6000);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForCash[5] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Cash" + 6000 + ":Success");
        }

        if (productID.Equals("cs.10bars"))
        {            
			GoogleIAB.consumeProduct("cs.10bars");
			// Gold tiers of 10, 50, 100, 200, 500 and 750 bars map to Constants.InAppPriceForGold
			// indices 0 to 5, in the same order.
			PreferenceManager.addGameGold(10);
			GoldPurchased(10);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[0] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 10 + ":Success");
        }

        if (productID.Equals("cs.50bars"))
        {        
            GoogleIAB.consumeProduct("cs.50bars");
			PreferenceManager.addGameGold(50);
			GoldPurchased(50);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[1] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 50 + ":Success");
        }
        if (productID.Equals("cs.100bars"))
        {        
            GoogleIAB.consumeProduct("cs.100bars");
			PreferenceManager.addGameGold(100);
			GoldPurchased(100);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[2] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 100 + ":Success");
        }

        if (productID.Equals("cs.200bars"))
        {       
            GoogleIAB.consumeProduct("cs.200bars");
			PreferenceManager.addGameGold(200);
			GoldPurchased(200);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[3] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 200 + ":Success");
        }
        if (productID.Equals("cs.500bars"))
        {       
            GoogleIAB.consumeProduct("cs.500bars");
			PreferenceManager.addGameGold(500);
			GoldPurchased(500);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[4] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 500 + ":Success");
        }
        if (productID.Equals("cs.750bars"))
        {       
            GoogleIAB.consumeProduct("cs.750bars");
			PreferenceManager.addGameGold(750);
			GoldPurchased(750);

            EventLogManager.logGABusinessEvents("Store:IAP:Success", (int)(Constants.InAppPriceForGold[5] * 100));
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "Gold" + 750 + ":Success");
        }
        // Remove-ads is not consumed, so the purchase stays owned. It sets the AdManager flag,
        // hides the banner, notifies subscribers and logs a fixed business value of 99.
        if (productID.Equals("cs.noads"))
        {     
            AdManager.AdsRemoved = true;     
			AdManager.hideAdmob();
			AdStatusRecieved (true);
            areAdsDisabled = true;

            EventLogManager.logGABusinessEvents("Store:IAP:Success", 99);
            EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + "RemoveAds:Success");
        }
        #region getData
        // Bullet refill adds no currency; it asks the HUD object's HUDScript to update bullet
        // status, so a GameObject named HUD must exist in the loaded scene.
        if (productID.Equals("cs.brefill"))
        {
            GameObject.Find("HUD").GetComponent<HUDScript>().updateBulletStatus();
        }
        #endregion
    }
    #endregion


    /// <summary>
    /// Logs every failure; a message containing "Item Already Owned" triggers a new inventory query
    /// for the no-ads SKU.
    /// </summary>
    void purchaseFailedEvent(string error) {
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP:Fail");
        Debug.Log("purchaseFailedEvent: " + error);
        if (error.Contains("Item Already Owned"))
        {
            Debug.Log("Item Already Owned, now querying");
            GoogleIAB.queryInventory(new string[] { "cs.noads" });
        }
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    public void Purchase_AdRemoval()
    {
        purchasItem("cs.noads");
    }

    /// <summary>
    /// Records the id before starting the purchase, because the verification reply arrives later
    /// and credits whatever packageId holds then.
    /// </summary>
    public void purchasItem(string itemID)
    {
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP");
        packageId = itemID;
        GoogleIAB.purchaseProduct(itemID);
    }

    /// <summary>
    /// Static twin of purchasItem for callers without an instance reference; it writes the same
    /// shared packageId.
    /// </summary>
    public static void purchaseBullets(string itemID)
    {
         EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP");
        packageId = itemID;
        GoogleIAB.purchaseProduct(itemID);

    }

    public void consumeProduct(string itemID)
    {
        GoogleIAB.consumeProduct(itemID);
    }

    public void cosumeAdTest()
    {
        // Consumes the Google Play static test product so test purchases of it can be repeated.
        GoogleIAB.consumeProduct("android.test.purchased");
    }
}
