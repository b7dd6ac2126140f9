// The start: the game boots through its splash screen to the main menu.
using Start;
using UserInterface;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootsToTheMainMenu() => Isolated.Run(() =>
        {
            Host.Boot();
            Host.Execute("wait 15");
            string screen = Host.Screen();
            Assert.StartsWith("scenes: Player MainMenu\n[Menu]\n  New Game\n  Settings\n  Credits\n  Exit\n", screen.Replace("\r", ""));
            Assert.Contains("buttons: NewGame, Settings, Credits, Exit, WishlistMenu, Mail, Twitter, Instagram, Facebook, Discord, DevSetProgress", screen);
            Assert.Equal(MenuType.mainMenu, MainMenu.INSTANCE.CurrentType);
        });

        [Fact]
        public void KeySkipsTheSplash() => Isolated.Run(() =>
        {
            Host.Boot();
            Host.Execute("wait 1");
            Assert.Equal("scenes: SplashScreen", Host.Screen());
            Host.Execute("key Space");
            // Without the skip the menu shows 10 s after the start: the splash lasts 8 s, the menu camera's move 2 s.
            Host.Execute("wait 3");
            Assert.Contains("New Game", Host.Screen());
        });
    }
}
