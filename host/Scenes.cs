/*
 * Names the root objects of the Home, Game and Guide scenes so that SceneManager can build each
 * one when it loads; Program.Main calls Register before its first LoadScene.
 */
using UnityEngine.SceneManagement;

/// <summary>
/// The root objects of each scene SceneNavigator loads: a component type name gives a blank object
/// carrying it, a path gives the prefab file under Resources.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Home takes SoundManager as a bare component type, while Game and Guide load the
        // Scenes/Game/SoundManager prefab instead.
        SceneManager.Register("Home", "MainController", "Scenes/Home/CoinSetter", "Scenes/Home/DiamondSetter", "Scenes/Home/EnergyGroup", "ExpSetter",
            "Scenes/Home/LevelChestButton", "Scenes/Home/CollectionChestButton", "HomePlayBtnAnim", "ReduceEnergyAnim", "MainGiftEffectController",
            "SoundManager", "Prefabs/TsumAssetManager", "Prefabs/PaymentController");
        // Guide reuses the Game scene's prefabs for the line drawer, tsum and fever groups,
        // effects, texts and sound, so a change to those prefabs shows in both scenes.
        SceneManager.Register("Game", "Scenes/Game/GameController", "Scenes/Game/GameBoard", "Scenes/Game/LineDrawer", "Scenes/Game/TsumGroup",
            "Scenes/Game/FeverGroup", "Scenes/Game/FeverEffectController", "Scenes/Game/GameFinalReward", "Scenes/Game/ExplodeEffects",
            "Scenes/Game/ConnectionText", "Scenes/Game/CoinsText", "Scenes/Game/FeverBounsText", "Scenes/Game/SoundManager",
            "Prefabs/TsumAssetManager", "ReduceEnergyAnim", "Prefabs/PaymentController");
        SceneManager.Register("Guide", "Scenes/Guide/GuideController", "Scenes/Guide/GuideGameBoard", "Scenes/Guide/GuideCanvas", "Scenes/Game/LineDrawer",
            "Scenes/Game/TsumGroup", "Scenes/Game/FeverGroup", "Scenes/Game/FeverEffectController", "Scenes/Game/ExplodeEffects",
            "Scenes/Game/ConnectionText", "Scenes/Game/CoinsText", "Scenes/Game/FeverBounsText", "Scenes/Game/SoundManager", "Prefabs/TsumAssetManager");
    }
}
