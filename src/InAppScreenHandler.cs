/*
 * Drives the store screen. On start it marks the current scene as Store, slides in the top bar and
 * main container, finds the persisting InAppHandler and refreshes the top bar. Button handlers
 * switch between the main container and the cash or gold panels with slide-in animations and
 * update Constant.Current_Scene to match. While enabled, it listens to InAppHandler's static
 * purchase events and reloads the top bar whenever currency is credited.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InAppScreenHandler : MonoBehaviour
{

    [SerializeField]
    GameObject CashPanel;
    [SerializeField]
    GameObject GoldPanel;
    [SerializeField]
    GameObject MainContainer;
    [SerializeField]
    GameObject TopBar;  
    /// <summary>
    /// Found by name in Start, so a GameObject named InAppHandler must exist when the store opens;
    /// removeADs and restorePurchase use this reference.
    /// </summary>
    InAppHandler inapp;
    // Use this for initialization
    void Start()
    {
        Constant.fromStoreToGamePlay = false;
        StartCoroutine(startAnimation());
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":Store");
        inapp = GameObject.Find("InAppHandler").GetComponent<InAppHandler>();
        Constant.Current_Scene = Constant.Scenes.Store;
        // Safe to repeat because the static guard in InAppHandler.initialize skips a second
        // GoogleIAB.init call.
        InAppHandler.initialize();      
        reloadCash();
        MainContainer.SetActive(true);
        CashPanel.SetActive(false);
        GoldPanel.SetActive(false);
        AdManager.ShowPHContent("store_open");
    }
    /// <summary>
    /// Moves the top bar 250 left and 300 up, then tweens it back over one second. For example, x
    /// 100 moves to -150 and tweens back to 100. After that, the main container tweens 850 units
    /// left.
    /// </summary>
    IEnumerator startAnimation()
    {
        //TOPBAR
        TopBar.transform.position =new Vector3(TopBar.transform.position.x-250,TopBar.transform.position.y+300,TopBar.transform.localPosition.z);

        iTween.MoveTo(TopBar, new Vector3(TopBar.transform.position.x+250, TopBar.transform.position.y-300 , TopBar.transform.localPosition.z) ,1f);
        yield return new WaitForSeconds(1f);

      
        iTween.MoveTo(MainContainer, new Vector3(MainContainer.transform.position.x - 850, MainContainer.transform.position.y, MainContainer.transform.position.z), 1f);
        yield return new WaitForSeconds(1f);
    }


    /// <summary>
    /// Subscribes to InAppHandler's static events; OnDisable removes the same handlers so a closed
    /// store screen stops receiving them.
    /// </summary>
    void OnEnable()
    {
        InAppHandler.AdStatusRecieved += AdStatus;
		InAppHandler.CashPurchased+=updateCash;
		InAppHandler.GoldPurchased+=updateGold;
    }
    void OnDisable()
    {
        InAppHandler.AdStatusRecieved -= AdStatus;
		InAppHandler.CashPurchased-=updateCash;
		InAppHandler.GoldPurchased-=updateGold;
    }

    /// <summary>
    /// The amount is only printed; the displayed totals are re-read through
    /// TopBarScript.setGameData.
    /// </summary>
    void updateCash(int c)
    {
        print("cash bought" + c.ToString());
        reloadCash();
    }
    void updateGold(int c)
    {
        print("cash bought" + c.ToString());
        reloadGold();
    }
    void reloadGold()
    {
        GameObject.Find("TopBar").GetComponent<TopBarScript>().setGameData();
    }
    void reloadCash()
    {
        GameObject.Find("TopBar").GetComponent<TopBarScript>().setGameData();
    }
    /// <summary>
    /// When status is true, repeats the AdManager updates InAppHandler already made: it sets the
    /// removed flag and hides the banner.
    /// </summary>
    void AdStatus(bool status)
    {
        print("Ad Status = " + status.ToString());
        if (status)
        {
            AdManager.AdsRemoved = true;
            AdManager.hideAdmob();
        }
    }



    void FreeGoldBtn()
    {
    }

    void restorePurchase()
    {
        inapp.restorePurchase();

    }
    void showCashPanel()
    {

        StartCoroutine(ShowCashPanelAnim());
    }
    /// <summary>
    /// Swaps the main container for the cash panel, places the panel 800 units to the right, and
    /// tweens it back. For example, x 0 goes to 800 and then tweens back to 0.
    /// </summary>
    IEnumerator ShowCashPanelAnim()
    {
        Constant.Current_Scene = Constant.Scenes.BuyCash;
        MainContainer.SetActive(false);
        CashPanel.SetActive(true);

        CashPanel.transform.position = new Vector3(CashPanel.transform.position.x +  800, CashPanel.transform.position.y, CashPanel.transform.localPosition.z);
        iTween.MoveTo(CashPanel, new Vector3(CashPanel.transform.position.x - 800, CashPanel.transform.position.y, CashPanel.transform.localPosition.z), 1f);
        yield return new WaitForSeconds(1f);
    }
    public void hideCashPanel()
    {
        StartCoroutine(HideCashPanelAnim());
    }
    /// <summary>
    /// Reverse of the show animation: the main container reappears and slides in from 800 units to
    /// the right.
    /// </summary>
    IEnumerator HideCashPanelAnim()
    {
        Constant.Current_Scene = Constant.Scenes.Store;
        CashPanel.SetActive(false);
        MainContainer.SetActive(true);
        MainContainer.transform.position = new Vector3(MainContainer.transform.position.x + 800, MainContainer.transform.position.y, MainContainer.transform.localPosition.z);
        iTween.MoveTo(MainContainer, new Vector3(MainContainer.transform.position.x - 800, MainContainer.transform.position.y, MainContainer.transform.localPosition.z), 1f);
        yield return new WaitForSeconds(1f);
    }


    void showGoldPanel()
    {

        StartCoroutine(ShowGoldPanelAnim());
    }
    IEnumerator ShowGoldPanelAnim()
    {
        Constant.Current_Scene = Constant.Scenes.BuyGold;
        MainContainer.SetActive(false);
        GoldPanel.SetActive(true);

        GoldPanel.transform.position = new Vector3(GoldPanel.transform.position.x + 800, GoldPanel.transform.position.y, GoldPanel.transform.localPosition.z);
        iTween.MoveTo(GoldPanel, new Vector3(GoldPanel.transform.position.x - 800, GoldPanel.transform.position.y, GoldPanel.transform.localPosition.z), 1f);
        yield return new WaitForSeconds(1f);
    }

    IEnumerator HideGoldPanelAnim()
    {
        Constant.Current_Scene = Constant.Scenes.Store;
        GoldPanel.SetActive(false);
        MainContainer.SetActive(true);

        MainContainer.transform.position = new Vector3(MainContainer.transform.position.x + 800, MainContainer.transform.position.y, MainContainer.transform.localPosition.z);
        iTween.MoveTo(MainContainer, new Vector3(MainContainer.transform.position.x - 800, MainContainer.transform.position.y, MainContainer.transform.localPosition.z), 1f);
        yield return new WaitForSeconds(1f);
    }

    public void hideGoldPanel()
    {
        StartCoroutine(HideGoldPanelAnim());
    }

    /// <summary>
    /// Starts the non-consumable remove-ads purchase; it is credited only after server verification
    /// in InAppHandler.
    /// </summary>
    void removeADs()
    {
        EventLogManager.logGAEvents("Level" + Constant.CURRENT_LEVEL + ":IAP");
        inapp.Purchase_AdRemoval();
    }
    void resetAds()
    {
    }

    /// <summary>
    /// Sets the scene marker before loading Level Select and shows the AdMob banner again on the
    /// way out.
    /// </summary>
    public void BackButtonPressed()
    {
        Constant.Current_Scene = Constant.Scenes.LevelSelect;
        AdManager.showAdmob();
		Application.LoadLevel (Constant.SceneNames.Level_Select);

    }

}
