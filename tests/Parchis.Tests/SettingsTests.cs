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
            BundleSettings.GetInstance().Settings.UseStaticCDN = true;
            try
            {
                // The settings file runs Dev against the stand-in server on this machine.
                Assert.Equal("http://127.0.0.1:8765", ProjectSettings.GetGameHost());
                Assert.Equal("dev", ProjectSettings.GetEnvironmentLabel());
                Assert.Equal("static.talsavik.com/pre", ProjectSettings.GetCDNUrl());

                // The admin menu's saved environment wins over the file.
                settings.GameSettings.ProdGameHost = "http://prod.example";
                PlayerPrefs.SetInt(AdminGameMenu.GetPropKey("environment"), (int)GameController.EnvironmentType.Production);
                ProjectSettings.ResetCache();
                Assert.Equal("http://prod.example", ProjectSettings.GetGameHost());
                Assert.Equal("prod", ProjectSettings.GetEnvironmentLabel());
                Assert.Equal("static.talsavik.com/pro", ProjectSettings.GetCDNUrl());
            }
            finally
            {
                // The settings assets and prefs go with the next Engine.Reset; the cached environment stays.
                ProjectSettings.ResetCache();
            }
        }

        [Fact]
        public void AdminMenuListsItsCategoriesOnceHoweverOftenItOpens()
        {
            Engine.Reset();
            new GameObject("GameClient").AddComponent<GameClient>();
            ProjectSettings.GetInstance().GameSettings.AdminMenuSettings.Categories
                .Add(new AdminMenu.Category { Title = "Game Extras", PrefabResource = "AdminMenu/Menus/GameExtras" });
            int[] counts = new int[2];
            for (int i = 0; i < 2; i++)
            {
                AdminMenu.Open();
                var panel = Object.FindObjectOfType<AdminMenu>().GetChild<UnityEngine.UI.ScrollRect>("CategoryPanel");
                counts[i] = panel.content.childCount;
                Assert.Contains("Game Extras", panel.content.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
                AdminMenu.Close();
                Engine.Frame();
                Assert.False(AdminMenu.IsOpen());
            }
            // Game, Log, Perf and the settings' own category; the admin-only ones stay hidden.
            Assert.Equal(new[] { 4, 4 }, counts);
        }
    }
}
