/*
 * Keeps coin and gold totals in PlayerPrefs; each add reads the stored total and writes the sum,
 * so an unset key starts from 0.
 */
using UnityEngine;

public class PreferenceManager
{
    public static void addGameCoins(int coins)
    {
        PlayerPrefs.SetInt("GameCoins", getGameCoins() + coins);
    }

    public static void addGameGold(int gold)
    {
        PlayerPrefs.SetInt("GameGold", getGameGold() + gold);
    }

    public static int getGameCoins()
    {
        return PlayerPrefs.GetInt("GameCoins");
    }

    public static int getGameGold()
    {
        return PlayerPrefs.GetInt("GameGold");
    }
}
