/// <summary>
/// Holds static state the store scripts share: the current level, which Scenes value is showing,
/// and fromStoreToGamePlay.
/// </summary>
public class Constant
{
    public enum Scenes
    {
        LevelSelect,
        Store,
        BuyCash,
        BuyGold
    }

    public class SceneNames
    {
        public const string Level_Select = "LevelSelect";
    }

    public static int CURRENT_LEVEL = 1;
    public static bool fromStoreToGamePlay = false;
    public static Scenes Current_Scene = Scenes.LevelSelect;
}
