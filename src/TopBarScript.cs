/*
 * Copies the stored coin and gold totals into the two assigned text labels.
 */
using UnityEngine;

public class TopBarScript : MonoBehaviour
{
    public TextMesh cashText;
    public TextMesh goldText;

    public void setGameData()
    {
        cashText.text = PreferenceManager.getGameCoins().ToString();
        goldText.text = PreferenceManager.getGameGold().ToString();
    }
}
