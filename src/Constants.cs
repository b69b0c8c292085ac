public class Constants
{
    // Prices in dollars: the 250, 500, 1000, 2500, 5000 and 6000 cash packs.
    public static float[] InAppPriceForCash = new float[] { 0.99f, 1.99f, 3.99f, 7.99f, 14.99f, 17.99f };
    // Prices in dollars: the 10, 50, 100, 200, 500 and 750 gold bars.
    public static float[] InAppPriceForGold = new float[] { 0.99f, 4.99f, 8.99f, 16.99f, 39.99f, 54.99f };
}
