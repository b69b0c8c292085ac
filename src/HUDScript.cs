using UnityEngine;

public class HUDScript : MonoBehaviour
{
    public int maxBullets = 30;
    public int bullets = 0;

    // Refills the bullets and shows the count on the HUD's label.
    public void updateBulletStatus()
    {
        bullets = maxBullets;
        GetComponent<TextMesh>().text = bullets.ToString();
        Debug.Log("Bullets refilled: " + bullets);
    }
}
