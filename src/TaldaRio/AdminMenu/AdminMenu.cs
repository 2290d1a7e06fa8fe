#if !NOT_UNITY3D && UNITY_EDITOR
using TaldaRio.Editor;
#endif

#if !NOT_UNITY3D
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TaldaRio.Extensions;
using UnityEngine.Events;

namespace TaldaRio
{
	public class AdminMenu : AdminMenuWidget
	{
        public const string ADMIN_PROP_FORMAT = "game.admin.{0}.";

		[Header("Basic Config")]
		public GameObject CategoryButtonPrefab;

        static List<Category> categories;

        Category currentCategory;
		IAdminMenuCategory currentSpawnedCategory;

		static AdminMenu instance;

		UnityEngine.UI.Button closeButton;
		UnityEngine.UI.Button hideButton;
		UnityEngine.UI.Button showButton;
		ScrollRect categoryPanel;
		RectTransform contentPanel;
		Text categoryTitle;
		RectTransform mainPanel;
		bool isHidden;

        static AdminMenu()
        {
            categories = new List<Category>();

            categories.Add(AdminGameMenu.CreateCategory());
            categories.Add(AdminLogMenu.CreateCategory());
			categories.Add(AdminRemoteClientMenu.CreateCategory());
			categories.Add(AdminPerfMenu.CreateCategory());
            categories.Add(AdminIntegrationsMenu.CreateCategory());
            categories.Add(PrefsAdminMenu.CreateCategory());
        }

        protected override void OnAwake()
        {
			base.OnAwake();

            mainPanel = this.GetChild<RectTransform>("MainPanel");

            closeButton = this.GetChild<UnityEngine.UI.Button>("CloseButton");
			closeButton.onClick.AddListener(() => { Close(); });

			hideButton = this.GetChild<UnityEngine.UI.Button>("HideButton");
			hideButton.onClick.AddListener(() => { Show(false); });
            showButton = this.GetChild<UnityEngine.UI.Button>("ShowButton");
			showButton.onClick.AddListener(() => { Show(true); });

			categoryPanel = this.GetChild<ScrollRect>("CategoryPanel");
			contentPanel = this.GetChild<RectTransform>("ContentPanel");
			categoryTitle = this.GetChild<Text>("CategoryTitleText");

			ProjectSettings.AdminMenuSettingsEntry menuSettings = BaseSettings<ProjectSettings>.GetInstance().GameSettings.AdminMenuSettings;

            List<Category> categories = new List<Category>(AdminMenu.categories);
            categories.AddRange(menuSettings.Categories.GenerateListCopy());

			for (int c = 0; c < categories.Count; ++c)
			{
                Category category = categories[c];

                if (!category.AdminOnly || PersistentSingleton<GameClient>.Instance.IsPlayerAdmin())
                {
                    UnityEngine.UI.Button categoryButton = Instantiate(CategoryButtonPrefab).GetComponent<UnityEngine.UI.Button>();
                    categoryButton.transform.SetParent(categoryPanel.content, false);
                    categoryButton.GetComponentInChildren<Text>().text = category.GetDisplayTitle();

                    category.CategoryButton = categoryButton;

                    categoryButton.onClick.AddListener(() => { OpenCategory(category); });
                }
			}

			Show(true);
		}

		void OpenCategory(Category category)
		{
            // Are we traveling to a new category?
            if (currentCategory != category)
            {
			    // If we are visiting a category, close it first.
			    if (currentSpawnedCategory != null)
			    {
                    currentSpawnedCategory.OnClose();
                    Utils.DestroyNow(currentSpawnedCategory.GetGameObject());
                    currentSpawnedCategory = null;
			    }

			    categoryTitle.text = category.Title; // Set the Title to the new category

			    // Load the new category
			    GameObject newCategoryPanel =  category.LoadPrefab();
                
                if (newCategoryPanel != null)
                {
			        currentSpawnedCategory = newCategoryPanel.GetComponent<IAdminMenuCategory>();
			        currentSpawnedCategory.GetGameObject().transform.SetParent(contentPanel, false);
                    currentSpawnedCategory.OnOpen();
                }

                // If we don't have a current category, we don't need to toggle buttons.
                if (currentCategory != null)
                {
                    currentCategory.CategoryButton.interactable = true;
                }

                category.CategoryButton.interactable = false;

                currentCategory = category;
            }
		}

		void Show(bool show)
		{
			mainPanel.SetActive(show);
			showButton.SetActive(!show);
			isHidden = !show;
		}

        public static void Init()
        {
            if (BaseSettings<ProjectSettings>.GetInstance().GameSettings.AdminMenuSettings.OpenOnStartup)
            {
                AdminMenu.Open();
            }
        }

		public static void Open()
		{
			if (CanOpen())
			{
				instance = (UnityEngine.Object.Instantiate(Redirector.LoadResource("AdminMenu/AdminMenu")) as GameObject).GetComponent<AdminMenu>();
				GameObject.DontDestroyOnLoad(instance.gameObject);
			}
		}

		public static void Close()
		{
			if (instance != null)
			{
				Utils.Destroy(instance.gameObject, 0);
			}
		}

		public static bool CanOpen()
		{
			return instance == null;
		}

		public static bool CanShowMenuButton()
		{
            return PersistentSingleton<GameClient>.GetInstance().IsPlayerAdmin();
		}

		public static bool IsOpen()
		{
			return (instance != null);
		}

		public static bool IsShowing()
		{
			return (instance != null && !instance.isHidden);
		}

		public static bool IsHidden()
		{
			return (instance != null && instance.isHidden);
		}

		void SendKillConnection()
		{
			PersistentSingleton<GameClient>.Instance.SendAdminCommand(new GameClient.AdminCommand(GameClient.AdminCommandType.KillConnection));
		}

		void StartAdminServer()
		{
			PersistentSingleton<GameClient>.Instance.StartAdminServer();
		}

		void StopAdminServer()
		{
			PersistentSingleton<GameClient>.Instance.StopAdminServer();
		}

		bool IsAdminServerActive()
		{
			return PersistentSingleton<GameClient>.Instance.IsAdminServerActive();
		}

        [Serializable]
        public class Category : ICopyable<Category>
        {
            public String Title;
            public String PrefabResource;
            public bool AdminOnly;

            [NonSerialized, HideInInspector]
            public UnityEngine.UI.Button CategoryButton;

            public string GetDisplayTitle()
            {
                return AdminOnly ? string.Format("{0} (A)", Title) : Title;
            }

            public Category GenerateCopy()
            {
                Category result = new Category();

                result.PrefabResource = PrefabResource.Copy();
                result.Title = Title.Copy();
                result.AdminOnly = AdminOnly;

                return result;
            }

            public GameObject LoadPrefab()
            {
                UnityEngine.Object result = Redirector.LoadResource(PrefabResource);

                if (result != null)
                {
                    return (GameObject)UnityEngine.Object.Instantiate(result);
                }

                PSLog.W(CommonLogCategories.Core).Invoke(PSLog.Format(CommonLogCategories.Core, "Failed to load admin category {0} from resource '{1}'", Title, PrefabResource));

                return null;
            }
        }
    }

    public abstract class AdminMenuCategory<T> : AdminMenuWidget, IAdminMenuCategory where T : AdminMenuCategory<T>
    {
        static string cachedPropRoot;
        protected AdminMenuCategory() { }

        public virtual void OnOpen() { }
        public virtual void OnClose() { }

        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        public static string GetPropKey(String key)
        {
            if (cachedPropRoot == null)
            {
                cachedPropRoot = string.Format(AdminMenu.ADMIN_PROP_FORMAT, typeof(T));
            }

            return cachedPropRoot + key;
        }
    }

    public class AdminMenuWidget : MonoBehaviour, UI.UITypes.IUpdateHandler
    {
        // Startup Callbacks
        public void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
            // Stub.
        }

        public void Start()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {
            // Stub.
        }

        public void Reset()
        {
            OnReset();
        }

        protected virtual void OnReset()
        {
            // Stub.
        }

        public void OnDestroy()
        {
            OnDie();
        }

        protected virtual void OnDie()
        {
            // Stub.
        }

        public void OnValidate()
        {
            if (!Application.isPlaying)
            {
                OnEditorChanged();
            }
        }

        protected virtual void OnEditorChanged()
        {
            // Stub.
        }

        // State Callbacks

        public void OnEnable()
        {
            OnActiveChanged(true);
        }

        public void OnDisable()
        {
            OnActiveChanged(false);
        }

        protected virtual void OnActiveChanged(bool enable)
        {
            // Stub.
        }

        public void OnBecameInvisible()
        {
            OnVisibilityChanged(false);
        }

        public void OnBecameVisible()
        {
            OnVisibilityChanged(true);
        }

        protected virtual void OnVisibilityChanged(bool visible)
        {
            // Stub.
        }

        public void OnApplicationPause(bool pause)
        {
            OnPause(pause);
        }

        protected virtual void OnPause(bool pause)
        {
            // Stub.
        }

        // Update Callbacks

        public bool CanUpdate()
        {
            return isActiveAndEnabled;
        }

        public int GetUpdateOrder()
        {
            return 2147482649;
        }

        public void HandleLateUpdate()
        {
            OnLateUpdate();
        }

        protected virtual void OnLateUpdate()
        {
            // Stub.
        }

        public void HandleUpdate()
        {
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            // Stub.
        }

        // Child Utilities

        public T GetChild<T>(string childName, bool onlyActive = false)
            where T : Component
        {
            return GetChild<T>(gameObject, childName, onlyActive);
        }

        public T GetChild<T>(GameObject parent, string childName, bool onlyActive = false)
            where T : Component
        {
            foreach (Transform transform in parent.transform)
            {
                T search = transform.GetComponent<T>();
                if (search && transform.gameObject.name == childName)
                {
                    return search;
                }

                if (transform.gameObject != null)
                {
                    search = GetChild<T>(transform.gameObject, childName, onlyActive);
                    if (search != null)
                    {
                        return search;
                    }
                }
            }

            return null;
        }
    }

    public class AdminGameMenu : AdminMenuCategory<AdminGameMenu>
    {
        public const string MENU_TITLE = "Game Settings";
        public const string MENU_PREFAB = "AdminMenu/Menus/AdminGameMenu";

        const string ENV_PROP = "environment";
        const string HOST_URL_PROP = "hosturl";

        public Dropdown environmentDropdown;
        public InputField environmentHost;
        public UnityEngine.UI.Button environmentSaveButton;
        public UnityEngine.UI.Button environmentResetButton;

        const string THEME_PROP = "theme.override";

        public Dropdown themeDropdown;
        public InputField themeCustom;
        public UnityEngine.UI.Button themeSaveButton;
        public UnityEngine.UI.Button themeResetButton;

        public static AdminMenu.Category CreateCategory()
        {
            AdminMenu.Category category = new AdminMenu.Category();
            category.AdminOnly = false;
            category.Title = MENU_TITLE;
            category.PrefabResource = MENU_PREFAB;
            return category;
        }

        public static GameController.EnvironmentType ValidateEnvironment(GameController.EnvironmentType currentEnv)
        {
            return (GameController.EnvironmentType)Prefs.Get<int>(GetPropKey(ENV_PROP), (int)currentEnv);
        }

        public static string ValidateHost(string currentHost)
        {
            string urlString = Prefs.Get<string>(GetPropKey(HOST_URL_PROP), currentHost);

            return !string.IsNullOrEmpty(urlString) ? urlString : currentHost;
        }

        public override void OnOpen()
        {
            base.OnOpen();

            // Environment
            environmentDropdown.AddOptions(TaldaRio.Extensions.MiscExt.EnumNames(typeof(GameController.EnvironmentType)).ToList());
            environmentDropdown.value = (int)ProjectSettings.GetEnvironment();

            environmentDropdown.onValueChanged.AddListener(OnEnvChanged);
            environmentHost.text = ProjectSettings.GetGameHost();
            environmentSaveButton.onClick.AddListener(SaveEnvironment);
            environmentResetButton.onClick.AddListener(ResetEnvironment);

            // Theme
            themeDropdown.AddOptions(TaldaRio.Extensions.MiscExt.EnumNames(typeof(ThemeManager.PredefinedThemes)).ToList());
            try
            {
                themeDropdown.value = (int)Singleton<ThemeManager, SingletonNoFeatures>.Instance.CurrentTheme.ToEnum<ThemeManager.PredefinedThemes>();
            }
            catch (Exception e)
            {
                themeDropdown.value = 0;
            }

            themeDropdown.onValueChanged.AddListener(OnThemeChanged);
            themeCustom.text = Singleton<ThemeManager, SingletonNoFeatures>.Instance.CurrentTheme;
            themeSaveButton.onClick.AddListener(SaveTheme);
            themeResetButton.onClick.AddListener(ResetTheme);
        }

        private void OnEnvChanged(int value)
        {
            environmentHost.text = ProjectSettings.GetGameHost((GameController.EnvironmentType)environmentDropdown.value);
        }

        private void SaveEnvironment()
        {
            Prefs.Set(GetPropKey(ENV_PROP), environmentDropdown.value);
            Prefs.Set(GetPropKey(HOST_URL_PROP), environmentHost.text);

            ReloadGame();
        }

        private void ResetEnvironment()
        {
            Prefs.DeleteKey(GetPropKey(ENV_PROP));
            Prefs.DeleteKey(GetPropKey(HOST_URL_PROP));

            ReloadGame();
        }

        private void ReloadGame()
        {
            PersistentSingleton<GameController>.Instance.Connection.ForceDisconnect(DisconnectionFlag.GoToLogin.True, DisconnectionFlag.ClearToken.True, DisconnectionFlag.SfsOnly.False, (success) => { Application.Quit(); });
        }

        private void OnThemeChanged(int value)
        {
            themeCustom.text = ThemeManager.GetThemeName((ThemeManager.PredefinedThemes)themeDropdown.value);
        }

        private void SaveTheme()
        {
            SetThemeOverride(themeCustom.text);
        }

        private void ResetTheme()
        {
            ClearThemeOverride();

            try
            {
                themeDropdown.value = (int)Singleton<ThemeManager, SingletonNoFeatures>.Instance.CurrentTheme.ToEnum<ThemeManager.PredefinedThemes>();
            }
            catch (Exception e)
            {
                themeDropdown.value = 0;
            }
        }

        private void BackToEntry()
        {
            GameController.GetCurrentScene().TravelToScene("EntryScene");
        }

        public static string GetThemeOverride(string currentTheme)
        {
            return Prefs.Get<string>(GetPropKey(THEME_PROP), currentTheme);
        }

        public static void SetThemeOverride(string theme)
        {
            Prefs.Set(GetPropKey(THEME_PROP), theme);

            if (Application.isPlaying)
            {
                Singleton<ThemeManager, SingletonNoFeatures>.Instance.UpdateTheme(theme);
                GameController.GetCurrentScene().RefreshBackgroundMusic();
            }
        }

        public static void ClearThemeOverride()
        {
            Prefs.DeleteKey(GetPropKey(THEME_PROP));

            if (Application.isPlaying)
            {
                Singleton<ThemeManager, SingletonNoFeatures>.Instance.UpdateTheme("default");
                GameController.GetCurrentScene().RefreshBackgroundMusic();
            }
        }
    }

    public class AdminIntegrationsMenu : AdminMenuCategory<AdminIntegrationsMenu>
    {
		public const string MENU_TITLE = "Integrations Settings";
        public const string MENU_PREFAB = "AdminMenu/Menus/AdminIntegrationsMenu";

        public GameObject integrationItemPrefab;

        ScrollRect scrollPanel;

        public static AdminMenu.Category CreateCategory()
        {
            AdminMenu.Category category = new AdminMenu.Category();
            category.AdminOnly = true;
            category.Title = MENU_TITLE;
            category.PrefabResource = MENU_PREFAB;
            return category;
        }

        public override void OnOpen()
        {
            base.OnOpen();

            scrollPanel = GetComponent<ScrollRect>();
            
            ShowCurrentSettings();
        }

        private void ShowCurrentSettings()
        {
            var values = System.Enum.GetValues(typeof(IntegrationSettings.IntegrationType));

            foreach (var targetIntegrationValue in values)
            {
                var itemObject = Instantiate(integrationItemPrefab);
                itemObject.transform.SetParent(scrollPanel.content, false);

                var targetIntegration = (IntegrationSettings.IntegrationType)targetIntegrationValue;

                Toggle toggle = GetChild<Toggle>(itemObject, "IntegrationToggle");
                toggle.onValueChanged.AddListener((b) => { this.ToggleIntegration(targetIntegration, b); });
                toggle.isOn = IntegrationSettings.IsEnabled(targetIntegration);

                Text text = GetChild<Text>(toggle.gameObject, "IntegrationText");
                text.text = System.Enum.GetName(typeof(IntegrationSettings.IntegrationType), targetIntegration);
            }
        }

        private void ToggleIntegration(IntegrationSettings.IntegrationType integration, bool state)
        {
            IntegrationSettings.SetEnabled(integration, state);
        }
    }

    public class AdminLogMenu : AdminMenuCategory<AdminLogMenu>
    {
        public const string MENU_TITLE = "Log Settings";
        public const string MENU_PREFAB = "AdminMenu/Menus/AdminLogMenu";
        const string LOG_CAT_PROP = "logcategories.{0}";

		public GameObject LogCatPrefab;

		ScrollRect scrollPanel;

		public static AdminMenu.Category CreateCategory()
		{
            AdminMenu.Category category = new AdminMenu.Category();
            category.AdminOnly = false;
            category.Title = MENU_TITLE;
            category.PrefabResource = MENU_PREFAB;
            return category;
        }

        static String GetCategoryPropKey(string logcat)
        {
            return GetPropKey(string.Format(LOG_CAT_PROP, logcat));
        }

        public static bool IsEnabledPref(LogCatItem category)
        {
            String key = GetCategoryPropKey(category.Category);

            if (Prefs.HasKey(key))
            {
                return Prefs.Get<int>(key, !category.Enabled ? 0 : 1) == 1;
            }

            return category.Enabled;
        }

        public override void OnOpen()
        {
            base.OnOpen();

            scrollPanel = GetComponent<ScrollRect>();

            var logSettings = BaseSettings<ProjectSettings>.GetInstance().GameSettings.LogSettings;

            for (int c = 0; c < logSettings.LogCategories.Count; ++c)
            {
                GameObject itemObject = Instantiate(LogCatPrefab);
                itemObject.transform.SetParent(scrollPanel.content, false);

                var logCat = logSettings.LogCategories[c];
                Toggle toggle = GetChild<Toggle>(itemObject, "LogCategoryToggle");
                toggle.isOn = PSLog.IsEnabled(logCat.Category);
                toggle.onValueChanged.AddListener((b) => { this.EnableLogCat(logCat, b); });

                Text text = GetChild<Text>(toggle.gameObject, "LogCategoryText");
                text.text = string.Format("<b>{0}</b> <i>({1})</i>", logCat.FriendlyName, logCat.Category);
            }
        }

        void EnableLogCat(LogCatItem logCat, bool enable)
        {
            Prefs.Set(GetCategoryPropKey(logCat.Category), !enable ? 0 : 1);

            if (enable)
            {
                PSLog.EnableLogCat(logCat.Category);
            }
            else
            {
                PSLog.SuppressLogCat(logCat.Category);
            }
        }
	}
}
#endif
