// The start: the game boots through its splash screen to the main menu.
using Start;
using UserInterface;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootsToTheMainMenu() => Isolated.Run(() =>
        {
            Host.Boot();
            Run("wait 15");
            string screen = Host.Screen();
            Assert.StartsWith("scenes: Player MainMenu\n[Menu]\n  New Game\n  Settings\n  Credits\n  Exit\n", screen.Replace("\r", ""));
            Assert.Contains("buttons: NewGame, Settings, Credits, Exit, WishlistMenu, Mail, Twitter, Instagram, Facebook, Discord, DevSetProgress", screen);
            Assert.Equal(MenuType.mainMenu, MainMenu.INSTANCE.CurrentType);
        });

        [Fact]
        public void KeySkipsTheSplash() => Isolated.Run(() =>
        {
            Host.Boot();
            Run("wait 1");
            Assert.Equal("scenes: SplashScreen", Host.Screen());
            Run("key Space");
            // Without the skip the menu shows 10 s after the start: the splash lasts 8 s, the menu camera's move 2 s.
            Run("wait 3");
            Assert.Contains("New Game", Host.Screen());
        });
    }
}
