// The scene builders: one per scene that the game loads (PersistingSceneSwitcher's names), each in a file of its
// own. A builder creates the objects that its scene's jobs need and sets their serialized fields.
using UnityEngine.SceneManagement;

namespace Start
{
    public static partial class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.SplashSceneName, BuildSplashScreen);
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.PlayerSceneName, BuildPlayer);
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.MainMenuSceneName, BuildMainMenu);
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.WorkshopSceneName, BuildWorkshop);
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.ShootingRangeSceneName, BuildShootingRange);
            SceneManager.RegisterBuilder(PersistingSceneSwitcher.CQBSceneName, BuildCQB);
        }
    }
}
