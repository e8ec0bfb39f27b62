using UnityEngine.SceneManagement;

/// <summary>
/// The root objects of each scene SceneNavigator loads: a component type name gives a blank object
/// carrying it, a path gives the prefab file under Resources.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("Home", "MainController", "CoinSetter", "DiamondSetter", "EnergyGroup", "ExpSetter",
            "LevelChestButton", "CollectionChestButton", "HomePlayBtnAnim", "ReduceEnergyAnim", "MainGiftEffectController",
            "SoundManager", "TsumAssetManager", "PaymentController");
        SceneManager.Register("Game", "SoundManager", "TsumAssetManager");
        SceneManager.Register("Guide", "SoundManager", "TsumAssetManager");
    }
}
