/*
 * Tests DownloadController's fetch path, from a server request through its memory cache to its
 * disk cache, along with avatars and toasts that load images the same way. The constructor starts
 * each test connected, and each test puts PNG headers into the server's CDN map.
 * server.CdnRequests is then counted to tell a fresh fetch from a cache hit. The Download helper
 * turns the callback into a blocking call by running frames until it answers.
 */
using System.IO;
using System.Linq;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;
using Xunit;
using CacheType = TaldaRio.DownloadController.CacheType;

// Remote images through the DownloadController and its cache, avatars, and toasts; the account "ana" is
// connected to the game server stand-in, which is also the CDN.
public class DownloadToastTests : GameHostTests
{
	public DownloadToastTests()
	{
		server.UseLobbyZone();
		SaveReturningAna();
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		Engine.Frame();
	}

	private static DownloadController Downloads { get { return GameController.Instance.DownloadController; } }

	// The head of a PNG file of the given size
	internal static byte[] Png(int width, int height)
	{
		byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 0, 0, 0, 0, 0 };
		// The (byte) cast keeps only the low eight bits of each size, which is enough for the
		// sizes of 8 or less used here.
		png[19] = (byte)width;
		png[23] = (byte)height;
		return png;
	}

	/// <summary>
	/// Runs frames until the callback fires, checks that success and a non-null texture agree, and
	/// returns the texture, which is null on failure.
	/// </summary>
	private static Texture2D Download(DownloadController downloads, string url, CacheType type, object value = null)
	{
		bool? success = null;
		Texture2D texture = null;
		downloads.DownloadImage(url, type, value, (ok, tex) => { success = ok; texture = tex; });
		Assert.True(Engine.RunUntil(() => success.HasValue));
		Assert.Equal(success.Value, texture != null);
		return texture;
	}

	/// <summary>
	/// Waits for a scene object other than the one travelled from, so a travel to the same scene
	/// name still counts as done.
	/// </summary>
	private static void TravelTo(string scene)
	{
		Scene from = GameController.GetCurrentScene();
		from.TravelToScene(scene);
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() != null && GameController.GetCurrentScene() != from));
	}

	[Fact]
	public void AnImageIsFetchedOnceThenAnsweredFromMemoryOrDiskAndAMissingOneFailsAfterTheLocalizedFallbacks()
	{
		server.CdnFiles["logos/lobby/1x/image.png"] = Png(3, 4);

		// A URL with no extension is fetched as its 1x/image.png, and this first fetch writes one
		// file into the texture disk cache.
		Texture2D first = Download(Downloads, "logos/lobby", CacheType.VersionMem);
		Assert.Equal(new[] { 3, 4 }, new[] { first.width, first.height });
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "download_cache", "texture")));

		// VersionMem answers the same Texture2D from memory. Version gives a new texture with the
		// same bytes, and the server has still seen only one request.
		Assert.Same(first, Download(Downloads, "logos/lobby", CacheType.VersionMem));
		Texture2D fromDisk = Download(Downloads, "logos/lobby", CacheType.Version);
		Assert.NotSame(first, fromDisk);
		Assert.Equal(server.CdnFiles["logos/lobby/1x/image.png"], fromDisk.bytes);
		Assert.Single(server.CdnRequests);

		// A missing image fails only after three requests, in this order: the 1x image, then two
		// En variants.
		Assert.Null(Download(Downloads, "logos/missing", CacheType.VersionMem));
		Assert.Equal(new[] { "logos/missing/1x/image.png", "logos/1x/missingEn.png", "logos/missing/1x/imageEn.png" }, server.CdnRequests.Skip(1));
	}

	[Fact]
	public void AMemoryCacheShrunkBelowItsEntriesStillAnswersFromMemory()
	{
		foreach (string name in new[] { "a", "b", "c" })
			server.CdnFiles["logos/" + name + "/1x/image.png"] = Png(2, 2);
		Download(Downloads, "logos/a", CacheType.VersionMem);
		Download(Downloads, "logos/b", CacheType.VersionMem);
		// The cache is shrunk to one while two entries are held; the next image must still be
		// answered from memory on a second call.
		Downloads.ResizeMemCache(1);
		Texture2D c = Download(Downloads, "logos/c", CacheType.VersionMem);
		Assert.Same(c, Download(Downloads, "logos/c", CacheType.VersionMem));
	}

	[Fact]
	public void ExpiredEntriesAndChangesOfTheServerOrControllerCacheVersionFetchAgain()
	{
		server.CdnFiles["logos/lobby/1x/image.png"] = Png(3, 4);
		// An expiry of 0 leaves the entry stale at once, so the call with 3600 fetches again,
		// giving two requests.
		Download(Downloads, "logos/lobby", CacheType.ExpireTimeMem, 0);
		Download(Downloads, "logos/lobby", CacheType.ExpireTimeMem, 3600);
		Assert.Equal(2, server.CdnRequests.Count);

		// A travel keeps the cache while the server's cache version stays
		TravelTo("LoginScene");
		Download(Downloads, "logos/lobby", CacheType.VersionMem);
		Assert.Equal(2, server.CdnRequests.Count);

		// After the server's cache version is raised and the global properties are fetched again,
		// the next travel drops the cached entries: a third request follows, and the controller
		// reports version 7.
		server.Data.GlobalProperties[DownloadController.SERVER_VERSION_PROP] = 7;
		bool fetched = false;
		GameController.Instance.Connection.ClearGlobalProperties();
		GameController.Instance.Connection.TryRequestGlobalProperties(() => fetched = true, null);
		Assert.True(Engine.RunUntil(() => fetched));
		TravelTo("LoginScene");
		Download(Downloads, "logos/lobby", CacheType.VersionMem);
		Assert.Equal(3, server.CdnRequests.Count);
		Assert.Equal(7, Downloads.CacheServerVersion);

		// The descriptor on disk, written by a controller of another cache version, is dropped by the next one to start
		string descriptor = Path.Combine(Application.persistentDataPath, "download_cache", "cache.json");
		// The wait lasts until the descriptor on disk records server version 7, before it is
		// edited.
		Assert.True(Engine.RunUntil(() => File.Exists(descriptor) && File.ReadAllText(descriptor).Contains("\"server_version\":7")));
		// Rewriting the controller version to 3 makes the file look as if another cache version
		// wrote it.
		File.WriteAllText(descriptor, File.ReadAllText(descriptor).Replace("\"version\":" + DownloadController.CacheVersion, "\"version\":3"));
		// A second controller, started after the edit, fetches from the server after a travel,
		// giving a fourth request.
		DownloadController next = new GameObject("NextRun").AddComponent<DownloadController>();
		TravelTo("LoginScene");
		Download(next, "logos/lobby", CacheType.VersionMem);
		Assert.Equal(4, server.CdnRequests.Count);
	}

	[Fact]
	public void AnAvatarShowsTheImageServedForItsUser()
	{
		// Avatar id 42 with the medium type is served from avatars/medium/42.
		server.CdnFiles["avatars/medium/42/1x/image.png"] = Png(8, 8);
		var avatar = new GameObject("Avatar").AddComponent<AvatarRemoteSprite>();
		bool? shown = null;
		avatar.SetAvatarSprite(42, AvatarRemoteSprite.AvatarType.MediumAvatar, ok => shown = ok);
		Assert.True(Engine.RunUntil(() => shown.HasValue));
		Assert.True(shown.Value);
		Assert.Equal(server.CdnFiles["avatars/medium/42/1x/image.png"], ((SpriteRenderer)avatar.RemoteRenderer).sprite.texture.bytes);
	}

	[Fact]
	public void ToastsOpenFilledStackAndTheLastOneGoesOnATapTheOthersAfterTheirDelay()
	{
		// The friend toast below shows the avatar of user id 5.
		server.CdnFiles["avatars/5/1x/image.png"] = Png(2, 2);
		ToastManager.FireInfoToast("Tip", "Six lets a pawn out");
		WidgetToast info = Object.FindObjectOfType<WidgetToast>();
		Assert.Equal("Tip", info.GetChildLabel("LabelTitle").text);
		Assert.Equal("Six lets a pawn out", info.GetChildLabel("LabelMessage").text);
		Assert.Equal("ico-info", info.GetChildSprite("SpriteIcon").CurrentSprite.name);
		Assert.False(info.GetChildGameObject("LayoutFriend").activeSelf);

		bool dismissed = false;
		// A duration of 3 seconds; the callback records that the toast was dismissed by the tap.
		WidgetToast friend = ToastManager.Instance.Show(new FriendToastData(5, "Luis", 3f, t => dismissed = true));
		Assert.Equal("Luis", friend.GetChildLabel("LabelFriendName").text);
		var avatar = friend.GetChildTransform("SpriteRemoteUserAvatar").GetComponent<AvatarRemoteSprite>();
		Assert.True(Engine.RunUntil(() => avatar.RemoteRenderer != null));
		Assert.True(friend.Last);
		Assert.False(info.Last);
		// The newer toast is the last one and is drawn above the earlier one.
		Assert.True(friend.GetSortingOrder() > info.GetSortingOrder());

		// A tap anywhere removes only the last toast, and the earlier one becomes last; Unity's ==
		// reports a destroyed object as null.
		Engine.Touch(Vector2.zero);
		Engine.Frame();
		Engine.Release();
		Engine.Frames(2);
		Assert.True(dismissed);
		Assert.True(friend == null);
		Assert.True(info.Last);

		// After 100 frames the info toast's own delay has passed and it is gone.
		Engine.Frames(100);
		Assert.True(info == null);
	}
}
