/** @file ProjectSettings.cs
 *	@addtogroup Game
 *	@{
 */

using UnityEngine;
using System.Collections.Generic;
using TaldaRio.Extensions;
using TaldaRio.AssetBundles.RemoteAssetBundles;
using TaldaRio.MultithreadingUtils;
using TaldaRio.UI.Panel;

/*! @brief Singleton that holds the project settings for running the different applications.
 */
namespace TaldaRio
{
	/// <summary>
	/// Settings asset reached through BaseSettings.GetInstance. The static getters read it once and
	/// keep the results in static fields that outlive scene changes.
	/// </summary>
	public class ProjectSettings : BaseSettings<ProjectSettings>
	{
		/// <summary>
		/// Each path has one {0} placeholder filled by string.Format. The fields are static and
		/// writable, so a change affects every later URL.
		/// </summary>
		public static string CDN_GR_BASE_PATH = "graphicsResources/mobile/{0}";
		public static string CDN_GAME_ICONS_PATH = "icons/{0}";
		public static string CDN_GAME_WELCOME_PATH = "welcome/{0}";
		public static string CDN_GAME_ITEMS_PATH = "items/{0}";

		#region PRIVATE MEMBERS

		/// <summary>
		/// Sentinel -1 means "not resolved". Ints use -1 and strings use null or empty to mark an
		/// unfilled cache.
		/// </summary>
		private static int cachedEnvironmentType = -1;
		private static string cachedEnvironmentLabel;
		private static string cachedPlatformLabel;
		private static string cachedFacebookAppId;
		private static string cachedFacebookRuntimeAppId;
		private static string cachedFacebookAPIVersion;
		private static string cachedHameHost;
        private static int cachedGameVersion = -1;
		private static string cachedGameVersionLabel;
		private static string cachedGameName;
		private static string cachedParentName;
		private static string cachedResourcesName;
        private static string cachedConfigName;
		private static string cachedResourceFolderCommon;
		private static string cachedResourceFolderGame;
		private static int cachedGameId = -1;
		private static string cachedUPID;
		
		#endregion

		#region PUBLIC ENUMs

		public enum CloneType
		{
			Original = 0,
			Clone = 1,
			Affiliate = 2,
		}

		/// <summary>
		/// Numbering differs from SupportedPlatforms (Android is 1 here and 0 there). Convert with
		/// GetDeviceType and never cast one enum to the other.
		/// </summary>
		public enum DeviceType
		{
			Unknown = -1,
			Flash = 0,
			Android = 1,
			Ios = 2,
			UWP = 3,
		}

		public enum SpinnerType
		{
			None = 0,
			Default = 1,
			Random = 2,
			Game = 3,
		}

		public enum SupportedPlatforms
		{
			Unsupported = -1,
			Android = 0,
			Ios = 1,
			UWP = 2,
		}

		#endregion

		#region PUBLIC MEMBERS

		[Header("Game Config")]
		public string ConfigName = string.Empty;

		[Header("Project Settings")]
		public List<PlatformSettingsEntry> PlatformSettings = new List<PlatformSettingsEntry>();
		public GameSettingsEntry GameSettings = new GameSettingsEntry();
		public GameStyleSettingsEntry GameStyleSettings = new GameStyleSettingsEntry();
		public SceneSettingsEntry SceneSettings = new SceneSettingsEntry();
		public MusciSettingsEntry MusicSettings = new MusciSettingsEntry();
		public IntegrationSettingsEntry IntegrationSettings = new IntegrationSettingsEntry();
		public FacebookSettingsEntry FacebookSettings = new FacebookSettingsEntry();
		public GooglePlusSettingsEntry GooglePlusSettings = new GooglePlusSettingsEntry();
		public RuntimeSettingsEntry RuntimeSettings = new RuntimeSettingsEntry();

		#endregion

		#region PROPERTIES

		/*! @brief Property that indicates if the current app is a Clone */
		public bool IsClone
		{
			get { return CheckCloneType(CloneType.Clone); }
		}

		/*! @brief Property that indicates if the current app is a Original */
		public bool IsOriginal
		{
			get { return CheckCloneType(CloneType.Original); }
		}

		/*! @brief Property that indicates if the current app is a Affiliate */
		public bool IsAffiliate
		{
			get { return CheckCloneType(CloneType.Affiliate); }
		}

		#endregion

		#region PUBLIC METHODS

		protected override void OnLoad()
		{
			base.OnLoad();

			// Redirector is initialised only in play mode, so loading the settings in the editor
			// outside play mode leaves it uninitialised. The base load runs first, before
			// Redirector.Init receives this instance.
			if (Application.isPlaying)
			{
                Redirector.Init(this);
			}
		}

		/*! @brief Useful method to get the platform settings
         * @return the platform settings based on this platform Singleton.
         */
		public static PlatformSettingsEntry GetPlatformSettings()
		{
			var instance = GetInstance();
			if (instance != null)
			{
				return instance.GetCurrentPlatformSettings();
			}
			// Without an instance this returns an Unsupported entry rather than null, so callers
			// can read Platform without a null check.
			return new UnknownPlatformSettingsEntry();
		}

		/*! @brief Obtains the platform settings for a platform. If the platform does not match available, an unknow platform will be returned.
		 * @param platform the requested platform.
		 * @return the plaform settings.
		 */
		public PlatformSettingsEntry GetPlatformSettings(SupportedPlatforms platform)
		{
			// Linear search where the first entry for a platform wins, so later duplicates are
			// ignored. A miss returns a fresh Unsupported entry, never null.
			for (var i = 0; i < PlatformSettings.Count; i++)
			{
				if (PlatformSettings[i].Platform == platform)
				{
					return PlatformSettings[i];
				}
			}
			return new UnknownPlatformSettingsEntry();
		}

		/*! @brief Gets the platform settings for the current platform. If the current platform does not match with a valid platform, an unknow platform will be returned.
		 * @see GetPlatformSettings
		 * @see SupportedPlatforms
		 * @return the current platform settings.
		 */
		public PlatformSettingsEntry GetCurrentPlatformSettings()
		{
			return GetPlatformSettings(GetCompiledPlatform());
		}

		/*! @brief Determines the platform for this given configuration.
         * @return The platform type needed.
         */
		public static SupportedPlatforms GetCompiledPlatform()
		{
			// Always Android, whatever the build target. Every current-platform lookup, label and
			// device type depends on this value.
			return SupportedPlatforms.Android;
		}

		/*! @brief Helper method to get the Device Type needed to compile. 
		 * @see SupportedPlatforms
		 * @return DeviceType for the current platform.
		*/
		public DeviceType GetDeviceType()
		{
			// Throws whenever PlatformSettings has no entry for the compiled platform, because the
			// lookup then returns an Unsupported entry. DeviceType.Flash is never returned.
			switch (GetCurrentPlatformSettings().Platform) {
				case SupportedPlatforms.Android: return DeviceType.Android;
				case SupportedPlatforms.Ios: return DeviceType.Ios;
				case SupportedPlatforms.UWP: return DeviceType.UWP;
				default: throw new System.Exception("Unknown Platform");
			}
		}

		/*! @brief Obtains the current environment.
         * @return the current Environment type.
         */
		public static GameController.EnvironmentType GetEnvironment()
		{
			// -1 marks "not resolved yet". The value is kept for the rest of the run unless
			// ResetCache is called, so changes to RuntimeSettings after the first call are not
			// seen.
			if (cachedEnvironmentType != -1)
			{
				return (GameController.EnvironmentType)cachedEnvironmentType;
			}
			var settings = GetInstance();
			if (settings != null)
			{
                // The editor reads EditorEnvironment and player builds read Environment. Without
                // an instance nothing is cached, so the cast below yields -1 and the next call
                // tries again.
                cachedEnvironmentType = (int)AdminGameMenu.ValidateEnvironment(!Application.isEditor ? settings.RuntimeSettings.Environment : settings.RuntimeSettings.EditorEnvironment);
			}
			return (GameController.EnvironmentType)cachedEnvironmentType;
		}

		/*! @brief Obtains the Environment label.
         * @return the current Environment label.
         */
		public static string GetEnvironmentLabel()
		{
			// String caches test IsNullOrEmpty, so a value configured as empty is recomputed on
			// every call instead of being cached.
			if (!string.IsNullOrEmpty(cachedEnvironmentLabel))
			{
				return cachedEnvironmentLabel;
			}
			var env = GetEnvironment();
			switch (env)
			{
				case GameController.EnvironmentType.Demo:
					cachedEnvironmentLabel = "demo";
					break;
				case GameController.EnvironmentType.Dev:
					cachedEnvironmentLabel = "dev";
					break;
				default:
					cachedEnvironmentLabel = "prod";
					break;
			}
			return cachedEnvironmentLabel;
		}

		/*! @brief Obtains the current platform label.
         * @return the current platform label.
         */
		public static string GetPlatformLabel()
		{
			if (!string.IsNullOrEmpty(cachedPlatformLabel))
			{
				return cachedPlatformLabel;
			}
			var entry = GetPlatformSettings();
			if (entry != null)
			{
				switch (entry.Platform)
				{
					case SupportedPlatforms.Android:
						cachedPlatformLabel = "ANDROID";
						break;
					case SupportedPlatforms.Ios:
						cachedPlatformLabel = "IOS";
						break;
					case SupportedPlatforms.UWP:
						cachedPlatformLabel = "UWP";
						break;
					default:
						cachedPlatformLabel = "unknown";
						// Without an instance the entry is Unsupported and the label becomes
						// "unknown". That label is cached until ResetCache.
						break;
				}
			}
			return cachedPlatformLabel;
		}

		/*! @brief Indicates if the current environment is Dev. 
         * @return true if dev, false if not.
         */
		public static bool IsDev()
		{
			return GetEnvironment() == GameController.EnvironmentType.Dev;
		}

		/*! @brief Indicates if the current environment is Demo. 
         * @return true if demo, false if not.
         */
		public static bool IsDemo()
		{
			return GetEnvironment() == GameController.EnvironmentType.Demo;
		}

		/*! @brief Indicates if the current environment is Production. 
         * @return true if production, false if not.
         */
		public static bool IsProd()
		{
			return GetEnvironment() == GameController.EnvironmentType.Production;
		}

		/*! @brief Helper method to check the right CDN depending on the activation of the feature
		 * @return Returns true if we should be using the static CDN
		 */
		public static bool IsStaticCDN()
		{
			return BundleSettings.GetInstance().Settings.UseStaticCDN;
		}

		/*! @brief Obtains the base CDN URL without reaching to any folder.
         * @return The current CDN GameSettings.
         */
		public static string GetCDNUrl()
		{
			if (IsStaticCDN())
			{
				// The static CDN selects "pro" only for Production. Demo and Dev both use "pre".
				return  string.Format("static.talsavik.com/{0}", IsProd() ? "pro" : "pre");	
			}
			else
			{
				// Without the static CDN the base comes from the server-provided global string, so
				// it depends on globals having been loaded.
				return GameController.GetGlobalString("static_content_server_url");	
			}
		}

		/*! @brief Gets the CDN Url for a specific game
         * @param gameName the game name.
         * @return The CDN root folder for the specifi game.
         */
		public static string GetCDNGameUrl(string gameName)
		{
			// The name is lower-cased before formatting: "Poker" becomes
			// "graphicsResources/mobile/poker". A null gameName throws.
			return Utils.CombinePaths(string.Format(CDN_GR_BASE_PATH, gameName.ToLowerInvariant()));
		}

		/*! @brief Gets the full path to an Icon for a specific game.
         * @param gameName the game name.
         * @param icon the icon path/name.
         * @return The CDN path to the icon for the specific game.
         */
		public static string GetCDNIconUrl(string gameName, string icon)
		{
			// Both the game name and the icon are lower-cased, so the CDN paths must be lower
			// case.
			return Utils.CombinePaths(GetCDNGameUrl(gameName), string.Format(CDN_GAME_ICONS_PATH, icon.ToLowerInvariant()));
		}

		/*! @brief Gets the full path to an welcome graphics for a specific game.
         * @param gameName the game name.
         * @param icon the welcome graphic path/name.
         * @return The CDN path to the welcome graphic for the specific game.
         */
		public static string GetCDNWelcomeUrl(string gameName, string icon)
		{
			return Utils.CombinePaths(GetCDNGameUrl(gameName), string.Format(CDN_GAME_WELCOME_PATH, icon.ToLowerInvariant()));
		}

		/*! @brief Gets the current game CDN Url based on the parent name.
         * @return The current game CDN GameSettings available for content.
         */
		public static string GetCDNCurrentGameUrl()
		{
			return GetCDNGameUrl(GetParentName());
		}

		/*! @brief Gets the current game CDN Url with the Resource appended
         * @return The current game CDN GameSettings available for content.
         */
		public static string GetCDNCurrentGameResourceUrl(string resource)
		{
			return Utils.CombineURL(GetCDNCurrentGameUrl(), resource.ToLowerInvariant());
		}

		/*! @brief Gets the CDN path to an item inside the common folder.
         * @return The CDN path to the item.
         */
		public static string GetCDNItemURL(string item)
		{
			// Always resolves under the "common" game folder. Unlike icons and welcome graphics,
			// the item name keeps its case.
			return Utils.CombinePaths(GetCDNGameUrl("common"), string.Format(CDN_GAME_ITEMS_PATH, item));
		}

		/**
		* Method that resets the cache.
		*/
		public static void ResetCache()
		{
			cachedEnvironmentType = -1;
			cachedEnvironmentLabel = null;
			cachedPlatformLabel = null;
			cachedFacebookAppId = null;
			cachedFacebookRuntimeAppId = null;
			cachedFacebookAPIVersion = null;
			cachedHameHost = null;
			cachedGameVersionLabel = null;
		}

		/*! @brief Based on the current environment it will provide the Facebook AppId.
         * @return The appId for the current Facebook environment configuration.
         */
		public static string GetFacebookAppId()
		{
			if (!string.IsNullOrEmpty(cachedFacebookAppId))
			{
				return cachedFacebookAppId;
			}
			var settings = GetInstance();
			if (settings != null)
			{
				var env = GetEnvironment();
				switch (env)
				{
					case GameController.EnvironmentType.Demo:
						cachedFacebookAppId = settings.FacebookSettings.DemoAppId;
						break;
					case GameController.EnvironmentType.Dev:
						cachedFacebookAppId = settings.FacebookSettings.DevAppId;
						break;
					// Production and any environment other than Demo or Dev use the production app
					// id.
					default:
						cachedFacebookAppId = settings.FacebookSettings.ProdAppId;
						break;
				}
			}
			return cachedFacebookAppId;
		}

		/*! @brief Based on the current environment it will provide the Facebook AppId to be run on a FB.Game client.
         * @return The appId for the current Facebook environment configuration.
         */
		public static string GetFacebookRuntimeAppId()
		{
			// Same mapping as GetFacebookAppId but with its own cache, so the two can diverge only
			// if one cache is reset or set independently.
			if (!string.IsNullOrEmpty(cachedFacebookRuntimeAppId))
			{
				return cachedFacebookRuntimeAppId;
			}
			var settings = GetInstance();
			if (settings != null)
			{
				var env = GetEnvironment();
				switch (env)
				{
					case GameController.EnvironmentType.Demo:
						cachedFacebookRuntimeAppId = settings.FacebookSettings.DemoAppId;
						break;
					case GameController.EnvironmentType.Dev:
						cachedFacebookRuntimeAppId = settings.FacebookSettings.DevAppId;
						break;
					default:
						cachedFacebookRuntimeAppId = settings.FacebookSettings.ProdAppId;
						break;
				}
			}
			return cachedFacebookRuntimeAppId;
		}

		/**
		 * Obtains the Facebook Graph API version.
		 */
		public static string GetFacebookGraphAPIVersion()
		{
			if (!string.IsNullOrEmpty(cachedFacebookAPIVersion))
			{
				return cachedFacebookAPIVersion;
			}
			var settings = GetInstance();
			if (settings != null)
			{
				// The assignment both caches and returns the version. An empty configured version
				// is read again on every call.
				return (cachedFacebookAPIVersion = settings.FacebookSettings.GraphAPIVersion);
			}
			return cachedFacebookAPIVersion;
		}

		/*! @brief Based on the current environment it will provide the Game Host.
         * @return The Game host for the current Facebook environment configuration.
         */
		public static string GetGameHost()
		{
			if (!string.IsNullOrEmpty(cachedHameHost))
			{
				return cachedHameHost;
			}
			var settings = GetInstance();
			if (settings != null)
			{
				var env = GetEnvironment();
				switch (env)
				{
					case GameController.EnvironmentType.Demo:
						cachedHameHost = settings.GameSettings.DemoGameHost;
						break;
					case GameController.EnvironmentType.Dev:
						cachedHameHost = settings.GameSettings.DevGameHost;
						break;
					default:
						cachedHameHost = settings.GameSettings.ProdGameHost;
						break;
				}
			}
			return cachedHameHost;
		}

		/*! @brief Gets the specific Game Host baqsed on the given environment.
         * @return The Game host based on the given evirnment.
         */
		public static string GetGameHost(GameController.EnvironmentType env)
		{
			var settings = GetInstance();
			if (settings != null)
			{
				switch (env)
				{
					case GameController.EnvironmentType.Demo:
						return settings.GameSettings.DemoGameHost;
					case GameController.EnvironmentType.Dev:
						return settings.GameSettings.DevGameHost;
					default:
						return settings.GameSettings.ProdGameHost;
				}
			}
			return null;
		}

		/*! @brief Obtains the game version for the current platform instance.
         * @return the game version. 
         */
		public static int GetGameVersion()
		{
			if (cachedGameVersion != -1)
			{
				return cachedGameVersion;
			}
			var platformSettings = GetPlatformSettings();
			// An Unsupported entry is not cached. The result stays -1 and the lookup is repeated
			// on the next call.
			if (platformSettings.Platform != SupportedPlatforms.Unsupported)
			{
				cachedGameVersion = platformSettings.GameVersion;
			}
			return cachedGameVersion;
		}

		/*! @brief Obtains the game version label.
         * @return the game version label.
         */
		public static string GetGameVersionLabel()
		{
			if (!string.IsNullOrEmpty(cachedGameVersionLabel))
			{
				return cachedGameVersionLabel;
			}
			var instance = GetInstance();
			var versionCode = GetGameVersion();
			// Worked example of the label: a version code of 102003 gives 102003 / 100000 = 1,
			// (102003 % 100000) / 1000 = 2 and 102003 % 1000 = 3, so the label starts "v1.2.3".
			// The bundle code, build number, BuildID (or "ps" when BuildID is empty) and the
			// environment label follow it.
			cachedGameVersionLabel = string.Format("v{0}.{1}.{2}.{3}-{4}.{5}.{6}",
													versionCode / 100000,
													(versionCode % 100000) / 1000,
													versionCode % 1000,
													GetBundleVersionCode(),
													instance.GameSettings.BuildNumber,
													!string.IsNullOrEmpty(instance.GameSettings.BuildID)? instance.GameSettings.BuildID:"ps",
													GetEnvironmentLabel());
			return cachedGameVersionLabel;
		}

		/*! @brief Obtains the bundle version code for the current platform instance.
         * @return the bundle version code. 
         */
		public static int GetBundleVersionCode()
		{
			var platformSettings = GetPlatformSettings();
			if (platformSettings != null)
			{
				// UWP and Unsupported fall through and return 0. An AndroidPlatformSettingsEntry
				// starts with a code of -1 until it is set.
				switch (platformSettings.Platform)
				{
					case SupportedPlatforms.Android:
						return platformSettings.AndroidBundleVersionCode;
					case SupportedPlatforms.Ios:
						return platformSettings.IosBundleVersionCode;
				}
			}
			return 0;
		}

		/*! @brief Obtains the property file version code for the current platform instance.
         * @return the property file version code.
         */
		public static int GetPropertiesVersion()
		{
			var instance = GetInstance();
			if (instance != null)
			{
				return instance.GameSettings.PropertiesVersionCode;
			}
			return 0;
		}

		/*! @brief Gets the Properties version as string padded in the correct way as per specification.
         * @return The string padded value of the properties version.
         */
		public static string GetPropertiesVersionString()
		{
			// Zero-pads to at least four digits: 7 becomes "0007" and 12345 stays "12345". Without
			// an instance the result is "0000".
			return GetPropertiesVersion().ToString("D4");
		}

		/*! @brief Obtains the game name for the current platform instance.
         * @return the game name. 
         */
		public static string GetGameName()
		{
			if (!string.IsNullOrEmpty(cachedGameName))
			{
				return cachedGameName;
			}
			var instance = GetInstance();
			if (instance != null)
			{
				cachedGameName = instance.GameSettings.GameName;
			}
			return cachedGameName;
		}

		public static string GetParentName()
		{
			if (!string.IsNullOrEmpty(cachedParentName))
			{
				return cachedParentName;
			}
			var instance = GetInstance();
			if (instance != null)
			{
				cachedParentName = instance.GameSettings.ParentName;
			}
			return cachedParentName;
		}

		public static string GetResourcesName()
		{
			if (!string.IsNullOrEmpty(cachedResourcesName))
			{
				return cachedResourcesName;
			}
			var instance = GetInstance();
			if (instance != null)
			{
				cachedResourcesName = instance.GameSettings.ResourcesName;
			}
			return cachedResourcesName;
		}

	    public static string GetConfigName()
        {
            if (!string.IsNullOrEmpty(cachedConfigName))
            {
                return cachedConfigName;
            }
            var instance = GetInstance();
            if (instance != null)
            {
                cachedConfigName = instance.ConfigName;
            }
            return cachedConfigName;
        }

		public static string GetResourceFolder(bool common)
		{
			if (common && !string.IsNullOrEmpty(cachedResourceFolderCommon))
			{
				return cachedResourceFolderCommon;
			}

			if (!common && !string.IsNullOrEmpty(cachedResourceFolderGame))
			{
				return cachedResourceFolderGame;
			}

			var instance = GetInstance();
			var resourceFolder = string.Empty;
			if (instance != null)
			{
				// The common folder is the literal "common" and does not come from settings. Each
				// flag has its own cache. Without an instance an empty string is returned and
				// nothing is cached.
				resourceFolder = !common? instance.GameSettings.ResourcesName: "common";
				if (common)
				{
					cachedResourceFolderCommon = resourceFolder;
				}
				else
				{
					cachedResourceFolderGame = resourceFolder;
				}
			}
			return resourceFolder;
		}

		public static int GetGameId()
		{
			if (cachedGameId != -1)
			{
				return cachedGameId;
			}
			var instance = GetInstance();
			if (instance != null)
			{
				cachedGameId = instance.GameSettings.Id;
			}
			return cachedGameId;
		}

		public static string GetUPID()
		{
			if (!string.IsNullOrEmpty(cachedUPID))
			{
				return cachedUPID;
			}
			var instance = GetInstance();
			if (instance != null)
			{
				cachedUPID = instance.GameSettings.UnityProjectID;
			}
			return cachedUPID;
		}

		/*! @brief Obtains the Spinner Prefab
         * @return the Spinner prefab for the type given.
         */
		public static GameObject GetSpinner(SpinnerType type)
		{
			var ps = GetInstance();
			if (ps != null)
			{
				// SpinnerType.None and any unlisted value return null, as does a missing instance.
				switch (type)
				{
					case SpinnerType.Random:
						return ps.GameStyleSettings.RandomSpinnerPrefab;
					case SpinnerType.Game:
						return ps.GameStyleSettings.GameSpinnerPrefab;
					case SpinnerType.Default:
						return ps.GameStyleSettings.DefaultSpinnerPrefab;
				}
			}
			return null;
		}

		public static SceneItemSettingsEntry GetSceneSettings(string sceneName)
		{
			var pss = GetInstance();
			if (pss != null)
			{
				for (var i = 0 ; i < pss.SceneSettings.Scenes.Count ; i++)
				{
					var scene = pss.SceneSettings.Scenes[i];
					// Disabled entries are skipped, so a disabled scene yields null even when a
					// later entry has the same name. Among enabled entries the first match wins.
					if (scene.Enable && scene.Name.EqualsIgnoreCase(sceneName))
					{
						return scene;
					}
				}
			}
			return null;
		}

		public static CloneSettingsEntry GetCloneSettings()
		{
			var pss = GetInstance();
			if (pss != null)
			{
				return pss.GameSettings.CloneSettings;
			}
			return null;
		}

		/*! @brief Checks if the app is running with the given clone type.
         * @return true if the clone settings match the type, false if not.
         */
		public static bool CheckCloneType(CloneType type)
		{
			// Without an instance every clone check is false, so IsOriginal, IsClone and
			// IsAffiliate can all be false together.
			var cs = GetCloneSettings();
			return cs != null && cs.Type == type;
		}

		#endregion

		#region PLATFORM SETTINGS ENTRIES

		/*! @brief Platform Representation. Defines Bundle Versions, identifiers, script defines that 
         * are the same for the same type of apps but across different environments.
         */
		[System.Serializable]
		public class PlatformSettingsEntry : ICopyable<PlatformSettingsEntry>
		{
			public SupportedPlatforms Platform;
			public string BundleIdentifier;
			public string BundleVersion;
			public string ScriptDefines;
			public string GooglePlayPublicKey;

			//Version code generated on the fly based on the MAJOR.MINOR.RELEASE values + the PlatformCode on the 6 less significant digits
			[HideInInspector]
			public int GameVersion;

			//Version code for android OS and its needed to show in the details about the app. Managed via AE
			public int AndroidBundleVersionCode;

			//Version code for ios and its needed to show in the details about the app. Managed via AE
			public int IosBundleVersionCode;

			/*! @brief Generates a copy of this class. Useful to move data from classes that holds diferent versions of the same thing witout using */
			public PlatformSettingsEntry GenerateCopy()
			{
				var entry = new PlatformSettingsEntry();
				entry.Platform = Platform;
				entry.BundleIdentifier = BundleIdentifier.Copy();
				entry.BundleVersion = BundleVersion.Copy();
				entry.ScriptDefines = ScriptDefines.Copy();
				entry.GooglePlayPublicKey = GooglePlayPublicKey.Copy();
				entry.GameVersion = GameVersion;
				entry.AndroidBundleVersionCode = AndroidBundleVersionCode;
				entry.IosBundleVersionCode = IosBundleVersionCode;
				return entry;
			}
		}

		/*! @brief Unknow Platform Representation.
		 */
		[System.Serializable]
		public class UnknownPlatformSettingsEntry : PlatformSettingsEntry
		{
			/// <summary>
			/// Marks a lookup miss. Callers test for SupportedPlatforms.Unsupported rather than
			/// null.
			/// </summary>
			public UnknownPlatformSettingsEntry()
			{
				Platform = SupportedPlatforms.Unsupported;
			}
		}

		/*! @brief Android Platform Representation.
		 */
		[System.Serializable]
		public class AndroidPlatformSettingsEntry : PlatformSettingsEntry
		{
			public AndroidPlatformSettingsEntry()
			{
				Platform = SupportedPlatforms.Android;
				AndroidBundleVersionCode = -1;
			}
		}

		/*! @brief IOS Platform Representation.
		 */
		[System.Serializable]
		public class IosPlatformSettingsEntry : PlatformSettingsEntry
		{
			public IosPlatformSettingsEntry()
			{
				Platform = SupportedPlatforms.Ios;
			}
		}

		/*! @brief UWP Platform Representation.
		 */
		[System.Serializable]
		public class UWPPlatformSettingsEntry : PlatformSettingsEntry
		{
			public UWPPlatformSettingsEntry()
			{
				Platform = SupportedPlatforms.UWP;
			}
		}

		#endregion

		#region GAME SETTINGS ENTRIES

		/*! @brief Push Notification settings */
		[System.Serializable]
		public class PushNotificationSettingsEntry : ICopyable<PushNotificationSettingsEntry>
		{
			public string GoogleConsoleProjectId = string.Empty;
			public bool EnableInAppNotifications = false;

			public PushNotificationSettingsEntry GenerateCopy()
			{
				var entry = new PushNotificationSettingsEntry();
				entry.GoogleConsoleProjectId = GoogleConsoleProjectId.Copy();
				entry.EnableInAppNotifications = EnableInAppNotifications;
				return entry;
			}
		}

		/*! @brief Clone settings entry */
		[System.Serializable]
		public class CloneSettingsEntry : ICopyable<CloneSettingsEntry>
		{
			public CloneType Type;
			public string AffiliateId;

			public CloneSettingsEntry GenerateCopy()
			{
				var entry = new CloneSettingsEntry();
				entry.Type = Type;
				entry.AffiliateId = AffiliateId.Copy();
				return entry;
			}
        }

		/*! @brief Analytics settings entry */
		[System.Serializable]
		public class AnalyticsSettingsEntry : ICopyable<AnalyticsSettingsEntry>
		{
			public bool EnableAnalytics = true;
			public bool EnableCrashReporting = true;

			public AnalyticsSettingsEntry GenerateCopy()
			{
				var entry = new AnalyticsSettingsEntry();
				entry.EnableAnalytics = EnableAnalytics;
				entry.EnableCrashReporting = EnableCrashReporting;
				return entry;
			}
		}

		[System.Serializable]
		public class LocaleFileSettingsEntry : ICopyable<LocaleFileSettingsEntry>
		{
			[Header("Locale File")]
			public string LocaleFile;
			public string BasePath;

			[Header("Remote File")]
			public string Category;
			public string SubCaterogy;

			[System.NonSerialized]
			[HideInInspector]
			public int LocaleIndex;

            [Header("Common Configuration")]
            public List<SupportedPlatforms> SuportedPlatforms = new List<SupportedPlatforms>();

            /// <summary>
            /// The cache key is the local path itself, so changing BasePath or LocaleFile changes
            /// the key and orphans any entry stored under the old one.
            /// </summary>
            public string GetCachePrefKey()
            {
                return GetLocalFilePath();
            }

            public string GetLocalFilePath()
            {
                return Utils.CombinePaths(BasePath, LocaleFile);
            }

            public string GetRemoteFilePath(string localeCultureCode = null)
            {
                // Always uses ProdGameHost, whatever the current environment. Example: Category
                // "game", SubCaterogy "texts" and culture "es_ES" end in
                // api/translations/game/texts_es_ES.properties. A null or empty code falls back to
                // the current Locales culture.
                return Utils.CombineURL(ProjectSettings.GetInstance().GameSettings.ProdGameHost, 
						"api",
						"translations",
						Category,
						string.Format("{0}_{1}.properties", SubCaterogy,
							!string.IsNullOrEmpty(localeCultureCode) ? localeCultureCode : Locales.Instance.LocaleCultureCode));
            }

            public string GetRemoteFileUpdatePath(string localeCultureCode = null)
            {
                // Same segments as GetRemoteFilePath, except the last one is
                // "{SubCaterogy}_{culture}/lastUpdate" instead of the .properties file.
                return Utils.CombineURL(ProjectSettings.GetInstance().GameSettings.ProdGameHost,
                        "api",
                        "translations",
                        Category,
                        string.Format("{0}_{1}/lastUpdate", SubCaterogy,
                            !string.IsNullOrEmpty(localeCultureCode) ? localeCultureCode : Locales.Instance.LocaleCultureCode));
            }

			public LocaleFileSettingsEntry GenerateCopy()
			{
				var entry = new LocaleFileSettingsEntry();
				entry.LocaleFile = LocaleFile.Copy();
				entry.BasePath = BasePath.Copy();
				entry.Category = Category.Copy();
				entry.SubCaterogy = SubCaterogy.Copy();
				entry.SuportedPlatforms = new List<SupportedPlatforms>(SuportedPlatforms);
				return entry;
			}
		}

		[System.Serializable]
		public class LocalizationSettingsEntry : ICopyable<LocalizationSettingsEntry>
		{
			[Header("Locale Settings")]
			[Tooltip("Specify the local cultures (en_US for example) that are allowed, if not we will fallback to the default locale culture. If empty all cultures are allowed.")]
			public List<string> AllowedCultures = new List<string>();

			[System.NonSerialized]
			List<string> allowedCulturesCache;

			[Header("Locale Fallback Settings")]
			public string FallbackLocaleCode = "en";
			public string FallbackLangCultureName = "en_GB";

			[Header("Locale Files")]
			public List<LocaleFileSettingsEntry> LocaleFileSettings = new List<LocaleFileSettingsEntry>();

			void CacheLocaleCodes()
			{
				// Built once, on first use. Later edits to AllowedCultures are not seen by this
				// instance. Copies start without a cache and build their own.
				if (allowedCulturesCache == null)
				{
					allowedCulturesCache = new List<string>();
					foreach (var item in AllowedCultures)
					{
						// Cultures not found in LocaleCodes.LocaleCultures are dropped. If every
						// entry is dropped the cache is empty and every culture is then accepted.
						if (System.Array.IndexOf(LocaleCodes.LocaleCultures, item) > -1)
						{
							allowedCulturesCache.Add(item);
						}
					}
				}
			}

			public string ValidateCulture(string culture)
			{
				CacheLocaleCodes();
				// An empty filtered list means no restriction, so the culture is returned
				// unchanged.
				if (allowedCulturesCache.Count > 0 && !allowedCulturesCache.Contains(culture))
				{
					return FallbackLangCultureName;
				}
				return culture;
			}

			public string ValidateLocaleCode(string localeCode)
			{
				CacheLocaleCodes();
				// Prefix match against the allowed cultures: "en" passes if "en_US" is allowed.
				// With a non-empty list, a null localeCode makes StartsWith throw.
				if (allowedCulturesCache.Count > 0 && allowedCulturesCache.FindAll(c => c.StartsWith(localeCode)).Count <= 0)
				{
					return FallbackLocaleCode;
				}
				return localeCode;
			}

			public LocalizationSettingsEntry GenerateCopy()
			{
				var entry = new LocalizationSettingsEntry();
				entry.FallbackLocaleCode = FallbackLocaleCode.Copy();
				entry.FallbackLangCultureName = FallbackLangCultureName.Copy();
				entry.AllowedCultures = new List<string>(AllowedCultures);
				// Locale file entries are copied one by one through their own GenerateCopy.
				entry.LocaleFileSettings = LocaleFileSettings.GenerateListCopy();
				return entry;
			}
		}

		[System.Serializable]
		public class ResourceRedirectorEntry : ICopyable<ResourceRedirectorEntry>
		{
			[Header("Redirection")]
			public string Original;
			public string Redirector;

			public ResourceRedirectorEntry GenerateCopy()
			{
				var entry = new ResourceRedirectorEntry();
				entry.Original = Original.Copy();
				entry.Redirector = Redirector.Copy();
				return entry;
			}
		}

		[System.Serializable]
		public class ResourceFolderRedirectorEntry : ICopyable<ResourceFolderRedirectorEntry>
		{
			[Header("Folder Redirection")]
			public string Original;
			public string Redirector;

			public ResourceFolderRedirectorEntry GenerateCopy()
			{
				var entry = new ResourceFolderRedirectorEntry();
				entry.Original = Original.Copy();
				entry.Redirector = Redirector.Copy();
				return entry;
			}
		}

        [System.Serializable]
        public class SceneRedirectorEntry : ICopyable<SceneRedirectorEntry>
        {
            [Header("Scene Redirection")]
            public string Original;
            public string Redirector;

            public SceneRedirectorEntry GenerateCopy()
            {
                var entry = new SceneRedirectorEntry();
                entry.Original = Original.Copy();
                entry.Redirector = Redirector.Copy();
                return entry;
            }
        }

		[System.Serializable]
		public class ResourceSettingsEntry : ICopyable<ResourceSettingsEntry>
		{
			public List<ResourceRedirectorEntry> ResourceRedirectors = new List<ResourceRedirectorEntry>();
			public List<ResourceFolderRedirectorEntry> ResourceFolderRedirectors = new List<ResourceFolderRedirectorEntry>();

            public List<SceneRedirectorEntry> SceneRedirectors = new List<SceneRedirectorEntry>();

			[HideInInspector]
			public List<string> AvailableResources = new List<string>();

			public ResourceSettingsEntry GenerateCopy()
			{
				var entry = new ResourceSettingsEntry();
                entry.ResourceRedirectors = ResourceRedirectors.GenerateListCopy();
                entry.ResourceFolderRedirectors = ResourceFolderRedirectors.GenerateListCopy();
                entry.SceneRedirectors = SceneRedirectors.GenerateListCopy();
				return entry;
			}
		}

		[System.Serializable]
		public class LogSettingsEntry : ICopyable<LogSettingsEntry>
		{
			public List<LogCatItem> LogCategories = new List<LogCatItem>();

			public LogSettingsEntry GenerateCopy()
			{
				var entry = new LogSettingsEntry();
				entry.LogCategories = LogCategories.GenerateListCopy();
				return entry;
			}
		}

		[System.Serializable]
		public class AdminMenuSettingsEntry : ICopyable<AdminMenuSettingsEntry>
		{
			public bool OpenOnStartup = false;

			public List<AdminMenu.Category> Categories;

			public AdminMenuSettingsEntry GenerateCopy()
			{
				var entry = new AdminMenuSettingsEntry();
				entry.OpenOnStartup = OpenOnStartup;
				entry.Categories = Categories.GenerateListCopy();
				return entry;
			}
		}

        [System.Serializable]
        public class GameSettingsEntry : ICopyable<GameSettingsEntry>
        {
            #region GAME CONFIG

            public string ParentName;
            public string GameName;
            public string ResourcesName;
            public int Id;

			public string UnityProjectID;
			public string UnityProjectName;
			public string UnityProjectOrganization;			

			public string BuildID;
			public int BuildNumber;
			public int PropertiesVersionCode;

            public string CompanyName = "Talsavik S.L.";
			public int MaxRounds = 0;
			public int MaxPointsRounds = 0;
			public int MinCoinsGame = 5000;
			public bool HasLobbyChat = true;

			public string ProdGameHost;
			public string DemoGameHost;
			public string DevGameHost;

			public bool IsHorizontal = true;

			public int MaxActiveDownloads = 5;
			public int PurgeRate = 5;
			public int MemCacheSize = 50;
			public bool ShowPubli = true;

			public PushNotificationSettingsEntry PushNotifications = new PushNotificationSettingsEntry();
			public CloneSettingsEntry CloneSettings = new CloneSettingsEntry();
			public AnalyticsSettingsEntry AnalyticsSettings = new AnalyticsSettingsEntry();
			public LocalizationSettingsEntry LocalizationSettings = new LocalizationSettingsEntry();
			public ResourceSettingsEntry ResourceSettings = new ResourceSettingsEntry();
			public LogSettingsEntry LogSettings = new LogSettingsEntry();
			public AdminMenuSettingsEntry AdminMenuSettings = new AdminMenuSettingsEntry();
			public List<GameModeEntry> GameModes = new List<GameModeEntry>();

			#endregion

			public GameSettingsEntry GenerateCopy()
			{
				var entry = new GameSettingsEntry();

				entry.ParentName = ParentName.Copy();
				entry.GameName = GameName.Copy();
				entry.ResourcesName = ResourcesName.Copy();
				entry.Id = Id;

				entry.UnityProjectID = UnityProjectID.Copy();
				entry.UnityProjectName = UnityProjectName.Copy();
				entry.UnityProjectOrganization = UnityProjectOrganization.Copy();

				entry.BuildID = BuildID.Copy();
				entry.BuildNumber = BuildNumber;
				entry.PropertiesVersionCode = PropertiesVersionCode;

				entry.CompanyName = CompanyName.Copy();
				entry.MaxRounds = MaxRounds;
				entry.MaxPointsRounds = MaxPointsRounds;
				entry.MinCoinsGame = MinCoinsGame;
				entry.HasLobbyChat = HasLobbyChat;

				entry.ProdGameHost = ProdGameHost.Copy();
				entry.DemoGameHost = DemoGameHost.Copy();
				entry.DevGameHost = DevGameHost.Copy();

				entry.IsHorizontal = IsHorizontal;

				entry.MaxActiveDownloads = MaxActiveDownloads;
				entry.PurgeRate = PurgeRate;
				entry.MemCacheSize = MemCacheSize;
				entry.ShowPubli = ShowPubli;

				entry.PushNotifications = PushNotifications.GenerateCopy();
				entry.CloneSettings = CloneSettings.GenerateCopy();
				entry.AnalyticsSettings = AnalyticsSettings.GenerateCopy();
				entry.LocalizationSettings = LocalizationSettings.GenerateCopy();	
				entry.ResourceSettings = ResourceSettings.GenerateCopy();
				entry.LogSettings = LogSettings.GenerateCopy();
				entry.AdminMenuSettings = AdminMenuSettings.GenerateCopy();
				entry.GameModes = GameModes.GenerateListCopy();
				return entry;
			}
		}

		// A mode a game can be created in: its name for the player, its key for the server, and whether it is played in pairs
		[System.Serializable]
		public class GameModeEntry : ICopyable<GameModeEntry>
		{
			public string Name;
			public string ServerKey;
			public bool ForcePairs;

			public GameModeEntry GenerateCopy()
			{
				return new GameModeEntry { Name = Name.Copy(), ServerKey = ServerKey.Copy(), ForcePairs = ForcePairs };
			}
		}

		[System.Serializable]
		public class GameStyleSettingsEntry : ICopyable<GameStyleSettingsEntry>
		{
			public GameObject DefaultSpinnerPrefab;
			public GameObject RandomSpinnerPrefab;
			public GameObject GameSpinnerPrefab;

            public float AutoMoveDuration = 1.0f;
			public Tweener.EasingFunction AutoMoveFunction = Tweener.EasingFunction.Circ;

			public GameStyleSettingsEntry GenerateCopy()
			{
				var entry = new GameStyleSettingsEntry();
				// Prefabs are Unity object references, so the copy points at the same assets
				// rather than duplicating them.
				entry.DefaultSpinnerPrefab = DefaultSpinnerPrefab;
				entry.RandomSpinnerPrefab = RandomSpinnerPrefab;
				entry.GameSpinnerPrefab = GameSpinnerPrefab;
				entry.AutoMoveDuration = AutoMoveDuration;
				entry.AutoMoveFunction = AutoMoveFunction;
				return entry;
			}
		}

		[System.Serializable]
		public class DebugSettingsEntry : ICopyable<DebugSettingsEntry>
		{
			#region DEBUG

			public string editorQuickLoginUser;
			public string editorQuickLoginId;
			public string editorQuickLoginPSUser;
			public string editorQuickLoginPSpass;

			public string ProdSFSPasd;
			public string DemoSFSPasd;
			public string DevSFSPasd;

			#endregion

			public DebugSettingsEntry GenerateCopy()
			{
				var entry = new DebugSettingsEntry();
				entry.editorQuickLoginUser = editorQuickLoginUser.Copy();
				entry.editorQuickLoginId = editorQuickLoginId.Copy();
				entry.editorQuickLoginPSUser = editorQuickLoginPSUser.Copy();
				entry.editorQuickLoginPSpass = editorQuickLoginPSpass.Copy();
				entry.ProdSFSPasd = ProdSFSPasd.Copy();
				entry.DemoSFSPasd = DemoSFSPasd.Copy();
				entry.DevSFSPasd = DevSFSPasd.Copy();
				return entry;
			}
		}

		#endregion

		#region SCENE AND MUSIC SETTINGS ENTRIES

		[System.Serializable]
		public class SceneItemSettingsEntry : ICopyable<SceneItemSettingsEntry>
		{
			public string Name;
			public bool Enable;
			public string BackgroundMusic = string.Empty;
			public float DefaultBackgroundVolume = 0.3f;
			public List<SupportedPlatforms> Platforms = new List<SupportedPlatforms>();

			/// <summary>
			/// A scene created by name starts enabled, so GetSceneSettings can find it straight
			/// away.
			/// </summary>
			public SceneItemSettingsEntry(string name)
			{
				Name = name;
				Enable = true;
			}

			/// <summary>
			/// Copies the platform list element by element, so the copy does not share the list
			/// with the source.
			/// </summary>
			public SceneItemSettingsEntry(SceneItemSettingsEntry other)
			{
				Name = other.Name.Copy();
				Enable = other.Enable;
				BackgroundMusic = other.BackgroundMusic.Copy();
				DefaultBackgroundVolume = other.DefaultBackgroundVolume;
				Platforms.AddRange(other.Platforms);
			}

            public bool IsLobbyScene
			{
				// These checks compare Name with case-sensitive Equals, whereas GetSceneSettings
				// matches case-insensitively. With the default names, a scene called "GameScene"
				// is game, tablet and 4x3 scene at once.
				get { return GetInstance().SceneSettings.LobbySceneName.Equals(Name); }
			}

            public bool IsTabletGameScene
			{
				get { return GetInstance().SceneSettings.TabletGameSceneName.Equals(Name); }
			}

			public bool IsGameScene
			{
				get { return GetInstance().SceneSettings.GameSceneName.Equals(Name); }
			}

			public bool IsSquareScreen
			{
				get { return GetInstance().SceneSettings.AspectRatio4x3GameSceneName.Equals(Name); }
			}

			public SceneItemSettingsEntry GenerateCopy()
			{
				return new SceneItemSettingsEntry(this);
			}
		}

		[System.Serializable]
		public class SceneSettingsEntry : ICopyable<SceneSettingsEntry>
		{
			public string LoginSceneName = "LoginScene";
			public string LobbySceneName = "LobbyScene";
			public string SpecialSceneName = "SpecialScene";
			public string GameSceneName = "GameScene";
			/// <summary>
			/// Tablet and 4x3 default to the same scene as GameSceneName. Set them only when those
			/// layouts have their own scenes.
			/// </summary>
			public string TabletGameSceneName = "GameScene";
			public string AspectRatio4x3GameSceneName = "GameScene";
			public List<SceneItemSettingsEntry> Scenes = new List<SceneItemSettingsEntry>();

			public SceneSettingsEntry GenerateCopy()
			{
				var entry = new SceneSettingsEntry();
				entry.LoginSceneName = LoginSceneName.Copy();
				entry.LobbySceneName = LobbySceneName.Copy();
				entry.SpecialSceneName = SpecialSceneName.Copy();
				entry.GameSceneName = GameSceneName.Copy();
				entry.TabletGameSceneName = TabletGameSceneName.Copy();
				entry.AspectRatio4x3GameSceneName = AspectRatio4x3GameSceneName.Copy();
				entry.Scenes = Scenes.GenerateListCopy();
				return entry;
			}
		}

		[System.Serializable]
		public class MusciSettingsEntry : ICopyable<MusciSettingsEntry>
		{
			public string BackgroundMusicPath = "Common/Audio/background";
			public string GameBackgroundMusicPath = "Common/Audio/background";
			public float DefaultBackgroundVolume = 0.3f;
			public float DefaultSFXVolume = 0.5f;

			public MusciSettingsEntry GenerateCopy()
			{
				var entry = new MusciSettingsEntry();
				entry.BackgroundMusicPath = BackgroundMusicPath.Copy();
				entry.GameBackgroundMusicPath = GameBackgroundMusicPath.Copy();
				entry.DefaultBackgroundVolume = DefaultBackgroundVolume;
				entry.DefaultSFXVolume = DefaultSFXVolume;
				return entry;
			}
		}

		#endregion

		#region INTEGRATION SETTINGS ENTRIES

		[System.Serializable]
		public class IntegrationItemSettingsEntry : ICopyable<IntegrationItemSettingsEntry>
		{
			public string Name;
			public List<SupportedPlatforms> Platforms = new List<SupportedPlatforms>();

			public IntegrationItemSettingsEntry GenerateCopy()
			{
				var entry = new IntegrationItemSettingsEntry();
				entry.Name = Name.Copy();
				entry.Platforms = Platforms;
				return entry;
			}
		}

		[System.Serializable]
		public class IntegrationSettingsEntry : ICopyable<IntegrationSettingsEntry>
		{
			public List<IntegrationItemSettingsEntry> Integrations = new List<IntegrationItemSettingsEntry>();

			public IntegrationSettingsEntry GenerateCopy()
			{
				var entry = new IntegrationSettingsEntry();
				entry.Integrations = Integrations.GenerateListCopy();
				return entry;
			}
		}

		[System.Serializable]
		public class FacebookSettingsEntry : ICopyable<FacebookSettingsEntry>
		{
			public string ProdAppId;
			public string ProdClientToken;
			public string DemoAppId;
			public string DemoClientToken;
			public string DevAppId;
			public string DevClientToken;

			public string LoginPermissions = "email,user_birthday,user_friends";

			public string GraphAPIVersion = "v2.6";

			public FacebookSettingsEntry GenerateCopy()
			{
				var entry = new FacebookSettingsEntry();
				entry.ProdAppId = ProdAppId.Copy();
				entry.ProdClientToken = ProdClientToken.Copy();
				entry.DemoAppId = DemoAppId.Copy();
				entry.DemoClientToken = DemoClientToken.Copy();
				entry.DevAppId = DevAppId.Copy();
				entry.DevClientToken = DevClientToken.Copy();
				entry.LoginPermissions = LoginPermissions.Copy();
				entry.GraphAPIVersion = GraphAPIVersion.Copy();
				return entry;
			}
		}

		[System.Serializable]
		public class GooglePlusSettingsEntry : ICopyable<GooglePlusSettingsEntry>
		{
			[Tooltip("Use 'Web application' credentials")]
			public string ServerOAuthClientId;

			public GooglePlusSettingsEntry GenerateCopy()
			{
				var entry = new GooglePlusSettingsEntry();
				entry.ServerOAuthClientId = ServerOAuthClientId.Copy();
				return entry;
			}
		}

		#endregion

		#region RUNTIME SETTINGS ENETRIES

		/*! @brief Runtime Settings entry */
		[System.Serializable]
		public class RuntimeSettingsEntry : ICopyable<RuntimeSettingsEntry>
		{
			//Default environment. Switch to Demo or Prod when apps are ready to launch
			public GameController.EnvironmentType Environment;
			//Default environment for the editor. Might need to test on the DEMO enviroment now configured
			public GameController.EnvironmentType EditorEnvironment;

			public RuntimeSettingsEntry GenerateCopy()
			{
				var entry = new RuntimeSettingsEntry();
				entry.Environment = Environment;
				entry.EditorEnvironment = EditorEnvironment;
				return entry;
			}
		}

		#endregion
	}
}

/** @}*/
