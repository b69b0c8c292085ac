// Does Unity's part for the store: builds the Store scene's objects, calls Start on them,
// then sends each typed line "Object method [argument]" as the scene's buttons would.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene lives in GameObject's static list, so build may run again, as the tests do, replacing
/// the last run's objects.
/// </summary>
public class StoreScene
{
    // Loads the Store scene, as its scene file would set it up, with the receipts posted to verifyUrl.
    public static void build(string verifyUrl)
    {
        // Loading first drops the previous build's objects; anything made before this call would
        // go with them.
        Application.LoadLevel("Store");
        GameObject handlerObject = GameObject.Find("InAppHandler");
        // A handler that survived the load is reused, and newHandler keeps it from getting Start
        // twice.
        bool newHandler = handlerObject == null;
        if (newHandler)
        {
            handlerObject = new GameObject("InAppHandler");
            handlerObject.AddComponent<InAppHandler>();
        }
        // Set even on a reused handler, so each build points receipts at the given address.
        handlerObject.GetComponent<InAppHandler>().verifyUrl = verifyUrl;

        GameObject music = new GameObject("BGMusic");
        music.AddComponent<BGAudio>();
        // BGAudio looks up its AudioSource only when it plays, so adding the source second is
        // enough.
        music.AddComponent<AudioSource>();

        GameObject topBar = new GameObject("TopBar");
        TopBarScript topBarScript = topBar.AddComponent<TopBarScript>();
        topBarScript.cashText = new GameObject("CashText").AddComponent<TextMesh>();
        topBarScript.goldText = new GameObject("GoldText").AddComponent<TextMesh>();

        GameObject hud = new GameObject("HUD");
        hud.AddComponent<HUDScript>();
        hud.AddComponent<TextMesh>();

        InAppScreenHandler store = new GameObject("Store").AddComponent<InAppScreenHandler>();
        setField(store, "CashPanel", new GameObject("CashPanel"));
        setField(store, "GoldPanel", new GameObject("GoldPanel"));
        setField(store, "MainContainer", new GameObject("MainContainer"));
        setField(store, "TopBar", topBar);

        // GameObject here never calls Start on its own, so it is sent explicitly.
        if (newHandler)
        {
            handlerObject.SendMessage("Start");
        }
        store.gameObject.SendMessage("Start");
    }

    /// <summary>
    /// A name with no matching non-public instance field makes GetField return null, and SetValue
    /// then throws.
    /// </summary>
    static void setField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// The panel printed is the last active one in list order: if MainContainer and CashPanel are
    /// both active, it reads CashPanel.
    /// </summary>
    static void show()
    {
        string panel = "none";
        foreach (string name in new string[] { "MainContainer", "CashPanel", "GoldPanel" })
        {
            if (GameObject.Find(name) != null)
            {
                panel = name;
            }
        }
        string screen = "[screen] level: " + Application.loadedLevelName + ", scene: " + Constant.Current_Scene + ", panel: " + panel;
        GameObject topBar = GameObject.Find("TopBar");
        if (topBar != null)
        {
            TopBarScript labels = topBar.GetComponent<TopBarScript>();
            screen += ", cash: " + labels.cashText.text + ", gold: " + labels.goldText.text;
        }
        Console.WriteLine(screen);
    }

    public static void Main()
    {
        build(VerifyServer.start());
        show();
        Console.WriteLine("Type: Object method [argument], e.g. Store showCashPanel, InAppHandler purchasItem cs.250cash");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line splits into at most three parts with empties dropped, so "a  b c d" gives
            // a, b and "c d" and the argument keeps its inner spaces.
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
            {
                Console.WriteLine("Type: Object method [argument]");
                continue;
            }
            GameObject target = GameObject.Find(words[0]);
            if (target == null)
            {
                Console.WriteLine("No object named " + words[0]);
                continue;
            }
            // Without a third word null is passed, and SendMessage gives the value only to methods
            // that take a parameter.
            target.SendMessage(words[1], words.Length > 2 ? words[2] : null);
            show();
        }
    }
}
