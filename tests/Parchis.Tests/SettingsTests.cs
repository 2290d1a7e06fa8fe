/*
 * Checks how ProjectSettings resolves the environment into game host, label and CDN path, that
 * GenerateCopy keeps the game and Facebook settings, and that the admin menu lists its categories
 * once however often it opens. AdminGameSettingsTests then saves another environment through the
 * admin menu, as a user would, and reads the settings back. ProjectSettings caches the resolved
 * environment, so the tests that depend on it call ResetCache before reading and again afterwards,
 * making later reads resolve it afresh. Every test starts from Engine.Reset.
 */
using System.Linq;
using TaldaRio;
using TaldaRio.AssetBundles.RemoteAssetBundles;
using UnityEngine;
using Xunit;

namespace Parchis.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void EnvironmentAndAdminOverrideChooseHostCdnAndLabel()
        {
            Engine.Reset();
            ProjectSettings.ResetCache();
            var settings = ProjectSettings.GetInstance();
            // The CDN assertion below expects the value given with the static CDN switched on.
            BundleSettings.GetInstance().Settings.UseStaticCDN = true;
            try
            {
                // The settings file runs Dev against the stand-in server on this machine.
                Assert.Equal("http://127.0.0.1:8765", ProjectSettings.GetGameHost());
                Assert.Equal("dev", ProjectSettings.GetEnvironmentLabel());
                Assert.Equal("static.talsavik.com/pre", ProjectSettings.GetCDNUrl());
            }
            finally
            {
                // The settings assets and prefs go with the next Engine.Reset; the cached environment stays.
                ProjectSettings.ResetCache();
            }
        }

        [Fact]
        public void ACopyOfTheGameSettingsKeepsAVerticalGameAndItsCompany()
        {
            Engine.Reset();
            var game = ProjectSettings.GetInstance().GameSettings;
            // Both fields are set before copying, so the copy is compared against known values
            // rather than defaults.
            game.IsHorizontal = false;
            game.CompanyName = "Parchis Games";
            var copy = game.GenerateCopy();
            Assert.False(copy.IsHorizontal);
            Assert.Equal("Parchis Games", copy.CompanyName);
        }

        [Fact]
        public void ACopyOfTheFacebookSettingsKeepsTheClientTokens()
        {
            Engine.Reset();
            var facebook = ProjectSettings.GetInstance().FacebookSettings;
            facebook.ProdClientToken = "prod-token";
            facebook.DemoClientToken = "demo-token";
            facebook.DevClientToken = "dev-token";
            var copy = facebook.GenerateCopy();
            // Comparing as one array also checks that each token lands in its own environment's
            // field.
            Assert.Equal(new[] { "prod-token", "demo-token", "dev-token" }, new[] { copy.ProdClientToken, copy.DemoClientToken, copy.DevClientToken });
        }

        [Fact]
        public void AdminMenuListsItsCategoriesOnceHoweverOftenItOpens()
        {
            Engine.Reset();
            new GameObject("GameClient").AddComponent<GameClient>();
            // One game-specific category is added to the settings list; the menu must show it on
            // every open.
            ProjectSettings.GetInstance().GameSettings.AdminMenuSettings.Categories
                .Add(new AdminMenu.Category { Title = "Game Extras", PrefabResource = "AdminMenu/Menus/GameExtras" });
            int[] counts = new int[2];
            // Opening twice checks that reopening does not append the categories a second time;
            // counts keeps both child counts.
            for (int i = 0; i < 2; i++)
            {
                AdminMenu.Open();
                var panel = Object.FindObjectOfType<AdminMenu>().GetChild<UnityEngine.UI.ScrollRect>("CategoryPanel");
                counts[i] = panel.content.childCount;
                Assert.Contains("Game Extras", panel.content.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
                AdminMenu.Close();
                // A frame after Close lets the menu be destroyed before IsOpen is checked and
                // before the next FindObjectOfType.
                Engine.Frame();
                Assert.False(AdminMenu.IsOpen());
            }
            // Game, Log, Perf and the settings' own category; the admin-only ones stay hidden.
            Assert.Equal(new[] { 4, 4 }, counts);
        }
    }

    // The admin menu's Game Settings, used as a user does, saves the environment that the next start runs on.
    public class AdminGameSettingsTests : GameHostTests
    {
        [Fact]
        public void SavingAnotherEnvironmentInTheAdminMenuMovesHostLabelAndCdnAndCloseClosesTheMenu()
        {
            // Stored credentials let the entry scene log in by itself once it loads.
            server.UseLobbyZone();
            server.Data.Accounts["ana"] = "secret";
            PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
            PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
            // Production on the same stand-in under another name, so that the logout before the restart reaches it
            string prodHost = server.HttpUrl.Replace("127.0.0.1", "localhost");
            ProjectSettings.GetInstance().GameSettings.ProdGameHost = prodHost;
            BundleSettings.GetInstance().Settings.UseStaticCDN = true;
            LoadEntryScene();
            // RunUntil steps frames and returns whether the condition became true.
            Assert.True(Engine.RunUntil(Ready));

            AdminMenu.Open();
            var menu = Object.FindObjectOfType<AdminMenu>();
            // The Game Settings entry is found by its label text and clicked through onClick, the
            // way a user press would.
            menu.GetChild<UnityEngine.UI.ScrollRect>("CategoryPanel").content.GetComponentsInChildren<UnityEngine.UI.Button>()
                .First(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text == AdminGameMenu.MENU_TITLE).onClick.Invoke();
            var game = Object.FindObjectOfType<AdminGameMenu>();
            // Setting the dropdown updates the host field at once, which is checked before saving.
            game.environmentDropdown.value = (int)GameController.EnvironmentType.Production;
            Assert.Equal(prodHost, game.environmentHost.text);
            game.environmentSaveButton.onClick.Invoke();
            // Saving ends in a quit request, the restart; frames run until Engine records it.
            Assert.True(Engine.RunUntil(() => Engine.QuitRequested));

            // With the cache cleared, the values are read again from what the save stored.
            ProjectSettings.ResetCache();
            Assert.Equal(prodHost, ProjectSettings.GetGameHost());
            Assert.Equal("prod", ProjectSettings.GetEnvironmentLabel());
            Assert.Equal("static.talsavik.com/pro", ProjectSettings.GetCDNUrl());

            // The menu found before the save still works, and its close button closes it.
            menu.GetChild<UnityEngine.UI.Button>("CloseButton").onClick.Invoke();
            Engine.Frame();
            Assert.False(AdminMenu.IsOpen());
        }
    }
}
