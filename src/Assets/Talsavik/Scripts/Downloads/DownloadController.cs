/*
 * Caches remote files, currently only textures, on disk under the persistent data path and in a
 * small in-memory array, keyed by the SHA1 of the request URL. Download decides per request
 * whether to serve from memory, read the file on the job queue, or fetch it with a throttled
 * coroutine, and reports the result through an OnCompleted callback. A Hashtable descriptor, saved
 * as cache.json, records for each cached file a CacheType and a stamp (expiry time, session count,
 * scene name or game version) that CheckCache validates, and Initialize reconciles this descriptor
 * with the files on disk on every scene travel. Descriptor saves and file deletions are deferred:
 * changes call Flush, which arms a timer that HandleUpdate counts down before deleting queued
 * files and writing cache.json. Initialize must run before any download, since CheckCache and
 * UpdateCache expect the per-type descriptor section to exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;

using UnityEngine;

using TaldaRio.Jobs;
using TaldaRio.Events;
using TaldaRio.Extensions;
using TaldaRio.UI.UITypes;

namespace TaldaRio
{
    /// <summary>
    /// Registered as an update handler in Awake and kept across scene loads, so one instance and
    /// its memory cache serve every scene.
    /// </summary>
    public class DownloadController : MonoBehaviour, IUpdateHandler
    {
        /// <summary>
        /// Bit flags describing how a cached entry is validated; None is bit 1 rather than zero so
        /// HasFlags can test it, and the ...Mem combinations add InMemory to a disk rule, e.g.
        /// ExpireTimeMem is 8 | 32 = 40.
        /// </summary>
        [Flags]
        public enum CacheType
        {
            /// <summary>
            /// A request with this bit set skips both the cache lookup in Download and the disk
            /// write in DownloadFile.
            /// </summary>
            None = 1,
            ApplicationLifeTime = 1 << 1,
            SceneLifeTime       = 1 << 2,
            ExpireTime          = 1 << 3,
            Version             = 1 << 4,
            /// <summary>
            /// Only adds the memory layer: with no disk rule of its own, ValidateCache accepts the
            /// entry and CheckCache only requires the file to exist.
            /// </summary>
            InMemory            = 1 << 5,
            
            ApplicationLifeTimeMem = ApplicationLifeTime | InMemory,
            SceneLifeTimeMem    = SceneLifeTime | InMemory,
            ExpireTimeMem       = ExpireTime | InMemory,
            VersionMem          = Version | InMemory
        }

        /// <summary>
        /// Each name is also the on-disk subdirectory and, lowercased, the descriptor section;
        /// Initialize deletes any cache subdirectory whose name is not a member.
        /// </summary>
        public enum FileType
        {
            texture,
        }

        /// <summary>
        /// Where Download found the data; FromRemote stays the choice until a valid cache entry is
        /// found.
        /// </summary>
        public enum LoadType
        {
            FromMem,
            FromDisk,
            FromRemote
        }

        /// <summary>
        /// Stored in cache.json as "version"; a saved descriptor with a different value is
        /// discarded on load, and it is also sent as a query argument on built CDN URLs.
        /// </summary>
        public static readonly int CacheVersion = 4;

        /// <summary>
        /// Set by the first Initialize; later calls only compare the server version instead of
        /// reloading cache.json.
        /// </summary>
        public bool Initialized { get; private set; }
        /// <summary>
        /// Once true, downloads bypass the disk cache, flushing stops and the descriptor is not
        /// written; each Initialize clears it and tries the disk again.
        /// </summary>
        private bool HasDiskErrors;
        /// <summary>
        /// Read from the descriptor's "server_version" and compared in later Initialize calls with
        /// the global value under SERVER_VERSION_PROP; a change wipes the descriptor.
        /// </summary>
        public int CacheServerVersion;
        public const string SERVER_VERSION_PROP = "game.cache.version";

        /// <summary>
        /// Concurrency cap checked by DownloadFile before each request; zero or less removes the
        /// cap.
        /// </summary>
        public int MaxActiveDownloads = 5;
        /// <summary>
        /// FlushWorker stops once the deleted count exceeds this, so 5 allows up to 6 deletions per
        /// flush; zero or less deletes every pending file.
        /// </summary>
        public int PurgeRate = 5;
        /// <summary>
        /// Capacity of the memory cache array, applied by ResizeMemCache on every Initialize.
        /// </summary>
        public int MemCacheSize = 50;
        /// <summary>
        /// While true, queued DownloadFile coroutines wait frame by frame instead of starting
        /// requests.
        /// </summary>
        public bool PauseDownloads;

        /// <summary>
        /// Job that writes downloaded bytes to disk through jobQueue and then hands onFinished back
        /// to the main thread.
        /// </summary>
        private class AsyncWriteToDiskTask : IAsyncJob
        {
            private readonly string fileName;
            private readonly byte[] bytes;
            private readonly System.Action onFinished;

            public AsyncWriteToDiskTask(string fileName, byte[] bytes, System.Action onFinished)
            {
                this.fileName = fileName;
                this.onFinished = onFinished;
                this.bytes = bytes;
            }

            public void Run()
            {
                try
                {
                    Utils.WriteToFile(fileName, bytes);
                }
                finally
                {
                    // In finally, so the completion callback is queued whether or not the write
                    // threw, and it runs on the main thread where Unity objects and PlayerPrefs
                    // can be used.
                    TaskRunner.QueueOnMainThread(onFinished);
                }
            }
        }

        protected GameClient gameClient;
        private int activeDownloads;
        
        /// <summary>
        /// Full paths of files awaiting deletion; RemoveCache adds to it, Download and DownloadFile
        /// take a path out again when the file is reused, and FlushWorker drains it.
        /// </summary>
        private List<string> pendingToBeRemoved = new List<string>();
        /// <summary>
        /// Runs the disk reads queued by Download (LoadFile) and the writes queued by DownloadFile
        /// (AsyncWriteToDiskTask).
        /// </summary>
        private AsyncJobQueue jobQueue = new AsyncJobQueue();

        /// <summary>
        /// Root Hashtable mirrored to cache.json: metadata keys (version, server_version,
        /// game_version, touched) plus one section per FileType, each mapping a file's SHA1 name to
        /// a Hashtable with "type" and "value".
        /// </summary>
        private Hashtable cacheDescriptor;
        
        /// <summary>
        /// Memory cache slots; the first memCacheHead slots are filled and kept sorted most
        /// recently touched first, the rest are null.
        /// </summary>
        private MemCacheEntry[] memCache = new MemCacheEntry[0];
        /// <summary>
        /// Count of filled slots, which is also the next free index while the array has room.
        /// </summary>
        private int memCacheHead;
        
        /// <summary>
        /// flush marks a pending save and flushTimer counts down the seconds until HandleUpdate
        /// runs FlushWorker.
        /// </summary>
        private bool flush;
        private float flushTimer;

        /// <summary>
        /// Scene name from the last Initialize, used as the stamp for SceneLifeTime entries.
        /// </summary>
        private string sceneName;

        /// <summary>
        /// One memory cache slot; Touched is a Unix time in whole seconds, so entries touched in
        /// the same second compare as equal.
        /// </summary>
        private class MemCacheEntry
        {
            public MemCacheEntry(string name, object data)
            {
                Set(name, data);
            }

            public long Touched { get; private set; }
            public string Name { get; private set; }
            public object Data { get; private set; }

            /// <summary>
            /// Reusing a slot through Set also refreshes Touched, which moves it to the front on
            /// the next sort.
            /// </summary>
            public void Set(string name, object data)
            {
                Name = name;
                Data = data;
                Touch();
            }

            public void Touch()
            {
                Touched = Utils.GetCurrentUnixTimestampSeconds();
            }
        }

        /// <summary>
        /// Orders entries by Touched descending, newest first; the same reference compares as 0.
        /// </summary>
        private class MemCacheComparer : IComparer<MemCacheEntry>
        {
            public int Compare(MemCacheEntry x, MemCacheEntry y)
            {
                return x != y ? y.Touched.CompareTo(x.Touched) : 0;
            }
        }

        /// <summary>
        /// DontDestroyOnLoad keeps the controller across scenes, and the travel-completed listener
        /// re-runs Initialize with the new scene name after each scene change.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(this);
            GameController.RegisterUpdateCallback(this);

            GlobalEventManager.AddListener<AppLifeCycleTravelCompletedEvent>(Initialize);
        }

        private void Start()
        {
            gameClient = GameClient.Get();
        }

        /// <summary>
        /// Undoes both registrations made in Awake.
        /// </summary>
        private void OnDestroy()
        {
            GameController.UnregisterUpdateCallback(this);
            GlobalEventManager.RemoveListener<AppLifeCycleTravelCompletedEvent>(Initialize);
        }

        /// <summary>
        /// Deferred save: each Flush restarts the timer, so a burst of cache updates leads to one
        /// FlushWorker call once the timer runs out; while HasDiskErrors is set nothing is written.
        /// </summary>
        public void HandleUpdate()
        {
            if (flush && !HasDiskErrors)
            {
                flushTimer -= Time.deltaTime;

                if (flushTimer <= 0)
                {
                    // Cleared first so Flush(10) below can re-arm it when the save fails.
                    flush = false;

                    if (!FlushWorker())
                    {
                        PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to flush download cache, retrying in 10 seconds"));

                        Flush(10);
                    }
                }
            }
        }

        public void HandleLateUpdate()
        {
        }

        public virtual int GetUpdateOrder()
        {
            return 0;
        }

        /// <summary>
        /// Reports isActiveAndEnabled as this handler's update condition.
        /// </summary>
        public virtual bool CanUpdate()
        {
            return isActiveAndEnabled;
        }

        /// <summary>
        /// Descriptor section key for a type, e.g. "texture" becomes "cache_texture".
        /// </summary>
        private static string GetCacheSection(string section)
        {
            return "cache_" + section.ToLower();
        }

        private static string GetDownloadBasePath()
        {
            return Utils.CombinePaths(Application.persistentDataPath, "download_cache");
        }

        /// <summary>
        /// For FileType.texture and name "abc" gives
        /// &lt;persistentDataPath&gt;/download_cache/texture/abc, the same layout Download uses for
        /// SHA1 names.
        /// </summary>
        public static string GetDownloadPath(FileType type, string fileName)
        {
            return Utils.CombinePaths(GetDownloadBasePath(), type.ToString(), fileName);
        }

        /// <summary>
        /// True only if every bit of flags is set: HasFlags(ExpireTimeMem, ExpireTime) is 40 &amp;
        /// 8 == 8, true, while HasFlags(ExpireTime, ExpireTimeMem) is 8 &amp; 40 == 8, not 40, so
        /// false.
        /// </summary>
        public static bool HasFlags(CacheType cacheType, CacheType flags)
        {
            return (cacheType & flags) == flags;
        }

       
        /// <summary>
        /// Event entry point registered in Awake; passes on the scene that was travelled to.
        /// </summary>
        public void Initialize(AppLifeCycleTravelCompletedEvent evt)
        {
            Initialize(evt.NewScene);
        }

        /// <summary>
        /// Runs on every scene travel through the event handler; the first call also loads
        /// cache.json, and each call reconciles the descriptor with the files on disk.
        /// </summary>
        public void Initialize(string currentScene = null)
        {
            PSLog.L(CommonLogCategories.DownloadController).Invoke(
                PSLog.Format(CommonLogCategories.DownloadController, "Initialize DownloadController:\n Path: {0}\n Scene:{1}", GetDownloadBasePath(), currentScene));
            
            // Applies the current MemCacheSize; existing entries that still fit are kept.
            ResizeMemCache(MemCacheSize);
            
            sceneName = currentScene;
            // Cleared on each call, so a later Initialize retries the disk after earlier failures.
            HasDiskErrors = false;

            try
            {
                // make sure main directory is avaialble
                Directory.CreateDirectory(GetDownloadBasePath());
            }
            catch (Exception e)
            {
                PSLog.E(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Can not initialize cache, disk errors detected. Download cache will only cache in memory."));

                Debug.LogException(e);

                HasDiskErrors = true;
            }



            // First call loads cache.json; later calls keep the in-memory descriptor and only
            // compare the server cache version.
            if (!Initialized)
            {
                Initialized = true;
                LoadCacheDescriptor();
            }
            else
            {
                // The global value is read only after global services have started; otherwise the
                // stored version is kept for this pass.
                if (PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.globalSerivicesStarted)
                {
                    int currServerVersion = GameController.GetGlobalInt(SERVER_VERSION_PROP, CacheServerVersion);

                    if (currServerVersion != CacheServerVersion)
                    {
                        PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Download Cache cleared due to server version change: {0} -> {1}", CacheServerVersion, currServerVersion));

                        // Replacing the descriptor with an empty one makes every file on disk an
                        // orphan in the scan below, so all of them are queued for deletion.
                        cacheDescriptor = new Hashtable();
                        CacheServerVersion = currServerVersion;
                        Flush();
                    }
                }
            }

            // For each type: make sure the subdirectory and descriptor section exist, then
            // reconcile files and descriptor entries in both directions.
            var coreFileTypesValues = Utils.GetValues<FileType>();

            foreach (FileType fileType in coreFileTypesValues)
            {
                string srcType = fileType.ToString();

                var cacheSection = GetCacheSection(srcType);

                string subDir = Utils.CombinePaths(GetDownloadBasePath(), srcType);

                // file type sub directory
                try
                {
                    Directory.CreateDirectory(subDir);
                }
                catch (Exception e)
                {
                    PSLog.E(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Can not initialize type cache, disk errors detected. Download cache will only cache in memory."));

                    Debug.LogException(e);
                    HasDiskErrors = true;
                    // Stops scanning the remaining types; the section for this type is not added,
                    // and the invalid-subdirectory cleanup below is skipped.
                    break;
                }

                // AddKey leaves an existing section untouched, so entries loaded from cache.json
                // survive.
                AddKey(cacheSection, new Hashtable());

                List<string> files = new List<string>();

                // first scan the cache directory for orphans
                string[] cachedFiles = Directory.GetFiles(subDir);
                {
                    foreach (string cachedFile in cachedFiles)
                    {
                        // Files are named by the SHA1 of their URL, the same key used in the
                        // descriptor section.
                        var fileName = Path.GetFileName(cachedFile);

                        // A file with no entry, an expired stamp or a failed validation is queued
                        // for deletion and its entry dropped.
                        if (!CheckCache(fileName, fileType))
                        {
                            RemoveCache(fileName, fileType);
                        }

                        // Added even when removed, so the descriptor pass below does not handle it
                        // again.
                        files.Add(fileName);
                    }
                }

                // then scan the descriptor for 'empty' file links
                List<string> descEntriesToBeRemoved = new List<string>();

                {
                    var subCacheDescriptor = (Hashtable)cacheDescriptor[cacheSection];

                    {
                        foreach (DictionaryEntry entry in subCacheDescriptor)
                        {
                            // Keys are copied first because RemoveCache removes from this
                            // Hashtable, which cannot be modified while it is being enumerated.
                            descEntriesToBeRemoved.Add(entry.Key.ToString());
                        }
                    }

                    {
                        // An entry whose file was not found fails CheckCache's File.Exists test
                        // and is removed; its path is queued for deletion too, but FlushWorker
                        // skips missing files.
                        foreach (var deleteMe in descEntriesToBeRemoved)
                        {
                            // cache entries are checked properly
                            if (!files.Contains(deleteMe) && !CheckCache(deleteMe, fileType))
                            {
                                RemoveCache(deleteMe, fileType);
                            }
                        }
                    }
                }
            }

            // make sure to remove invalid cache entries (types not present anymore)
            if (!HasDiskErrors)
            {
                // Any subdirectory whose name is not a FileType member is a stale section: its
                // descriptor key is removed and the directory is deleted with its contents.
                string[] invalidSubDirs = Directory.GetDirectories(GetDownloadBasePath());

                foreach (string invalidSubDir in invalidSubDirs)
                {
                    var dirName = Path.GetFileName(invalidSubDir);

                    try
                    {
                        // any exception means the enum name can not be found, so that means we have an invalid subdir in the cache folder.

                        Utils.EnumFromString<FileType>(dirName);
                    }
                    catch (ArgumentException)
                    {
                        PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Deleting invalid cache section {0}", dirName));

                        RemoveKey(GetCacheSection(dirName));
                        Directory.Delete(invalidSubDir, true);
                    }
                }

                // Schedules saving the reconciled descriptor and purging the queued files.
                Flush();
            }
        }

        /// <summary>
        /// Adds only when the key is missing; does nothing while the descriptor is null.
        /// </summary>
        private void AddKey(string key, object value)
        {
            if (cacheDescriptor != null && !cacheDescriptor.ContainsKey(key))
            {
                cacheDescriptor.Add(key, value);
            }
        }

        /// <summary>
        /// Inserts or replaces; a null descriptor is ignored.
        /// </summary>
        private void SetKey(string key, object value)
        {
            if (cacheDescriptor != null)
            {
                if (cacheDescriptor.ContainsKey(key))
                {
                    cacheDescriptor[key] = value;
                }
                else
                {
                    cacheDescriptor.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Removes a top-level descriptor key if present.
        /// </summary>
        private void RemoveKey(string key)
        {
            if (cacheDescriptor.ContainsKey(key))
            {
                cacheDescriptor.Remove(key);
            }
        }

        /// <summary>
        /// Drops a file from the descriptor and, unless deleteOnDisk is false, queues its full path
        /// for the next FlushWorker run instead of deleting it immediately.
        /// </summary>
        private void RemoveCache(string key, FileType fileType, bool deleteOnDisk = true)
        {
            var srcType = fileType.ToString();

            if (deleteOnDisk)
            {
                var file = Utils.CombinePaths(GetDownloadBasePath(), srcType, key);

                if (!pendingToBeRemoved.Contains(file))
                {
                    pendingToBeRemoved.Add(file);
                }
            }
            
            // Flush is scheduled only when an entry was actually removed; a path queued without
            // one waits for the next flush triggered elsewhere.
            if (cacheDescriptor != null)
            {
                var cacheSection = (Hashtable)cacheDescriptor[GetCacheSection(srcType)];

                if (cacheSection.ContainsKey(key))
                {
                    cacheSection.Remove(key);

                    Flush();
                }
            }
        }

        /// <summary>
        /// Reads cache.json into cacheDescriptor, discarding it when its version differs from
        /// CacheVersion or the read fails; a fresh empty descriptor is then saved on the next
        /// flush, except under disk errors, where nothing is read or scheduled.
        /// </summary>
        private void LoadCacheDescriptor()
        {
            if (HasDiskErrors)
            {
                cacheDescriptor = new Hashtable();
                return;
            }

            try
            {
                var cacheFile = Utils.CombinePaths(GetDownloadBasePath(), "cache.json");

                cacheDescriptor = Utils.ReadHashFromFile(cacheFile);

                if (cacheDescriptor != null)
                {
                    if (!cacheDescriptor.ContainsKey("version") || Convert.ToInt32(cacheDescriptor["version"]) != CacheVersion)
                    {
                        // The -1 placeholder only gives the log message a value to print; the
                        // descriptor is discarded right after.
                        if (!cacheDescriptor.ContainsKey("version"))
                        {
                            SetKey("version", -1);
                        }
                        
                        PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Download Cache cleared due to controller version change: {0} -> {1}", cacheDescriptor["version"], CacheVersion));

                        cacheDescriptor = null;
                    }

                    // Only reached when the read returned a descriptor; a discarded one yields 0
                    // here, which a later Initialize compares with the server value.
                    CacheServerVersion = (cacheDescriptor == null || !cacheDescriptor.ContainsKey("server_version")) ? 0 : Convert.ToInt32(cacheDescriptor["server_version"]);
                }
            }
            catch (Exception e)
            {
                PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to load cache descriptor. Resetting to default.\n{0}", e.ToString()));

                cacheDescriptor = null;
            }

            if (cacheDescriptor == null)
            {
                cacheDescriptor = new Hashtable();

                Flush();
            }
        }

        /// <summary>
        /// Arms or re-arms the deferred save, never sooner than one second; calling it again
        /// restarts the countdown, e.g. Flush() then Flush(10) saves after 10 seconds.
        /// </summary>
        public void Flush(float time = 5)
        {
            flush = true;
            flushTimer = Math.Max(1, time);
        }

        /// <summary>
        /// Deletes queued files from the end of the list, then saves the descriptor and returns
        /// whether the save worked.
        /// </summary>
        private bool FlushWorker()
        {
            int purged=0;
            {
                for (int i=pendingToBeRemoved.Count()-1; i >= 0; i--)
                {
                    // Checked before each delete, so with PurgeRate 5 the sixth deletion makes
                    // purged 6 and the next candidate stops the loop; the rest stay queued for a
                    // later flush.
                    if (PurgeRate > 0 && purged > PurgeRate)
                    {
                        break;
                    }

                    try
                    {
                        // Missing files are dropped from the list without counting toward
                        // PurgeRate.
                        if (File.Exists(pendingToBeRemoved[i]))
                        {
                            File.Delete(pendingToBeRemoved[i]);

                            purged++;
                        }
                    }
                    catch (Exception e)
                    {
                        PSLog.E(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to purge directory. Possible disk error. Cache disabled!"));

                        HasDiskErrors = true;

                        // finally still removes the path before the exception leaves FlushWorker
                        // and HandleUpdate.
                        throw new Exception("Failed to purge directory. Possible disk error. Cache disabled!", e);
                    }
                    finally
                    {
                        pendingToBeRemoved.RemoveAt(i);
                    }
                }
            }

            return SaveCacheDescriptor();
        }

        /// <summary>
        /// Stamps the metadata keys and writes the whole descriptor; under disk errors it reports
        /// success without writing, so HandleUpdate does not schedule retries.
        /// </summary>
        private bool SaveCacheDescriptor()
        {
            if (HasDiskErrors)
            {
                return true;
            }

            SetKey("touched", Utils.GetCurrentUnixTimestampSeconds());
            SetKey("version", CacheVersion);
            SetKey("server_version", CacheServerVersion);
            SetKey("game_version", GameController.GetInstance().Client.GameVersion);

            try
            {
                var cacheFile = Utils.CombinePaths(GetDownloadBasePath(), "cache.json");

                return Utils.WriteToFile(cacheFile, cacheDescriptor);
            }
            catch (Exception e)
            {
                PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to save cache descriptor. Possible disk errors. Disable cache.\n{0}", e.ToString()));

                HasDiskErrors = true;

                Debug.LogException(e);

                return false;
            }
        }

        /// <summary>
        /// Checks a stored stamp against the current state; the first matching flag in the order
        /// ExpireTime, ApplicationLifeTime, SceneLifeTime, Version decides, and types with none of
        /// these pass. Conversion failures are logged and count as invalid.
        /// </summary>
        private bool ValidateCache(string fileName, string value, CacheType cacheType)
        {
            try
            {
                if (HasFlags(cacheType, CacheType.ExpireTime))
                {
                    long expireTime = Convert.ToInt64(value);

                    // E.g. stamp 1003600 stays valid until the clock reaches 1003600 seconds.
                    return expireTime > Utils.GetCurrentUnixTimestampSeconds();
                }

                if (HasFlags(cacheType, CacheType.ApplicationLifeTime))
                {
                    int numSessions = Convert.ToInt32(value);            // this might throw if file check is ran from another thread. PlayerPrefs can not be queried by none main threads.
                    
                    // Valid only within the session that stored it, while num_sessions in
                    // PlayerPrefs still matches.
                    return numSessions == PlayerPrefs.GetInt("num_sessions", 0);
                }

                if (HasFlags(cacheType, CacheType.SceneLifeTime))
                {
                    return value.Equals(sceneName);
                }

                if (HasFlags(cacheType, CacheType.Version))
                {
                    return Convert.ToInt32(value) == GameController.GetInstance().Client.GameVersion;
                }

                return true;
            }
            catch (Exception e)
            {
                PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to check cache value.\n{0}", e.ToString()));
            }

            return false;
        }

        /// <summary>
        /// Produces the stamp that UpdateCache stores, using the same flag order as ValidateCache
        /// so each entry is checked by the rule that stamped it; other types get an empty string.
        /// </summary>
        private string BuildCache(CacheType cacheType, string fileName, string cacheValue)
        {
            try
            {
                if (HasFlags(cacheType, CacheType.ExpireTime))
                {
                    // cacheValue is a lifetime in seconds: 3600 stored at time 1000000 becomes
                    // 1003600.
                    long expireTime = Convert.ToInt64(cacheValue) + Utils.GetCurrentUnixTimestampSeconds();

                    return expireTime.ToString();
                }

                if (HasFlags(cacheType, CacheType.ApplicationLifeTime))
                {
                    return PlayerPrefs.GetInt("num_sessions", 0).ToString();
                }

                if (HasFlags(cacheType, CacheType.SceneLifeTime))
                {
                    return sceneName;
                }

                if (HasFlags(cacheType, CacheType.Version))
                {
                    return GameController.GetInstance().Client.GameVersion.ToString();
                }
            }
            catch (Exception e)
            {
                PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to build new cache value.\n{0}", e.ToString()));
            }

            return string.Empty;
        }

        /// <summary>
        /// True only when the descriptor has an entry for fileName, its stamp validates and the
        /// file exists under the type's subdirectory; the type's section must already exist, which
        /// Initialize ensures.
        /// </summary>
        public bool CheckCache(string fileName, FileType fileType)
        {
            bool found = false;

            Hashtable subCacheDescriptor = (Hashtable) cacheDescriptor[GetCacheSection(fileType.ToString())];

            if(subCacheDescriptor.ContainsKey(fileName))
            {
                Hashtable fileCacheDesc = (Hashtable)subCacheDescriptor[fileName];
                
                CacheType cacheType = Utils.EnumFromString<CacheType>(fileCacheDesc["type"].ToString());
                // A missing value is validated as an empty string, which the numeric rules fail to
                // convert and report as invalid.
                string mark = (!fileCacheDesc.ContainsKey("value")) ? string.Empty : fileCacheDesc["value"].ToString();

                try
                {
                    found = ValidateCache(fileName, mark, cacheType);
                }
                catch (Exception e)
                {
                    PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Cache item invalid for {0}.\n{1}", fileName, e.ToString()));
                    found = false;
                }

                // The file must also exist, so an entry whose file is gone is not a hit.
                found &= File.Exists(Utils.CombinePaths(GetDownloadBasePath(), fileType.ToString(), fileName));
            }

            return found;
        }

        /// <summary>
        /// Replaces the file's entry with a fresh type and stamp and schedules a save; used after a
        /// disk write completes and on memory hits, where it renews the stamp, e.g. extending an
        /// expiry.
        /// </summary>
        private void UpdateCache(string fileName, FileType fileType, CacheType cacheType, string cacheValue)
        {
            Hashtable subCacheDescriptor = (Hashtable)cacheDescriptor[GetCacheSection(fileType.ToString())];

            if (subCacheDescriptor.ContainsKey(fileName))
            {
                subCacheDescriptor.Remove(fileName);
            }

            Hashtable info = new Hashtable();

            info.Add("type", cacheType.ToString());

            info.Add("value", BuildCache(cacheType, fileName, cacheValue));

            subCacheDescriptor.Add(fileName, info);

            Flush();
        }

        /// <summary>
        /// Empties every slot and resets the fill count; the array length is kept.
        /// </summary>
        private void ClearMemCache()
        {
            Array.Clear(memCache, 0, memCache.Length);
            memCacheHead = 0;
        }

        /// <summary>
        /// Negative sizes clamp to 0; Array.Resize keeps the leading slots, so shrinking drops the
        /// least recently touched entries, and memCacheHead is clamped to the new length.
        /// </summary>
        public void ResizeMemCache(int newSize)
        {
            MemCacheSize = Math.Max(0, newSize);
            memCacheHead = Math.Min(memCacheHead, MemCacheSize);

            if (memCache.Length != MemCacheSize)
            {
                Array.Resize(ref memCache, MemCacheSize);
            }
        }

        private void SortInMemCache()
        {
            // Only the filled prefix is sorted, so null slots never reach the comparer.
            Array.Sort(memCache, 0, memCacheHead, new MemCacheComparer());
        }

        private int FindMemCache(string fileName)
        {
            // Linear scan of the whole array, skipping null slots; -1 when absent.
            return Array.FindIndex(memCache, (x) => { return x != null && x.Name.Equals(fileName); });
        }
        
        /// <summary>
        /// Stores or refreshes data under fileName with least-recently-used eviction; returns false
        /// for empty names, null data or a zero-size cache.
        /// </summary>
        private bool SetInMemCache(string fileName, object data)
        {
            if (string.IsNullOrEmpty(fileName) || data == null)
            {
                return false;
            }

            int indexOf = FindMemCache(fileName);

            // create a space for it if not found
            if (indexOf == -1)
            {
                // When full, the last slot, which the sort leaves as the oldest, is overwritten.
                // E.g. size 3 holding entries touched at 100, 90 and 80: a new name replaces the
                // 80 entry, takes the current time and sorts to the front.
                indexOf = memCacheHead >= memCache.Length ? memCache.Length - 1 : memCacheHead;
            }
        
            // Reached with -1 when the array has length 0.
            if (indexOf < 0 || indexOf >= memCache.Length)
            {
                return false;
            }
            
            if (memCache[indexOf] != null)
            {
                memCache[indexOf].Set(fileName, data);
            }
            else
            {
                memCache[indexOf] = new MemCacheEntry(fileName, data);
                // Only a newly filled slot raises the count; reusing one keeps it.
                memCacheHead ++;
            }
            
            SortInMemCache();
            
            return true;
        }

        /// <summary>
        /// Resolves a URL to a cached or downloaded object and reports it through
        /// OnCompleted(success, data); for InMemory types, the callback's return value is what gets
        /// stored in the memory cache.
        /// </summary>
        public void Download(string url, FileType fileType, CacheType cacheType, object cacheValue, Func<bool, object, object> OnCompleted)
        {
            bool loaded = false;

            string cacheValueStr = (cacheValue == null) ? string.Empty : cacheValue.ToString();

            object loadedObject = null;
            string baseName = string.Empty;
            string fileName = string.Empty;
            
            var loadType = LoadType.FromRemote;

            try
            {
                // The SHA1 of the full URL, query included, is both the file name on disk and the
                // descriptor key.
                baseName = url.GenerateSHA1();

                if (!HasDiskErrors && !HasFlags(cacheType, CacheType.None) && CheckCache(baseName, fileType))
                {
                    fileName = Utils.CombinePaths(GetDownloadBasePath(), fileType.ToString(), baseName);

                    // A valid hit is taken back out of the deletion queue so a pending purge does
                    // not remove a file about to be read.
                    pendingToBeRemoved.Remove(fileName);

                    int memIndex = -1;

                    // Memory is consulted only after the disk entry validates, so an expired
                    // descriptor entry also invalidates the memory copy.
                    if (HasFlags(cacheType, CacheType.InMemory))
                    {
                        memIndex = FindMemCache(baseName);
                    }

                    if (memIndex != -1 && memCache[memIndex].Data != null)
                    {
                        loadedObject = memCache[memIndex].Data;
                        loadType = LoadType.FromMem;

                        // make sure to update the memory cache values such apptime, scene, expiration refreshments, et cetera.
                        UpdateCache(baseName, fileType, cacheType, cacheValueStr);
                    }
                    else
                    {
                        loadType = LoadType.FromDisk;
                    }
                }
                
                // Reached when no exception occurred, whichever source was chosen; a throw leads
                // to a remote download.
                loaded = true;
            }
            catch (Exception e)
            {
                PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to load file from cache.\n{0}", e.ToString()));

                loaded = false;
            }
            
            // attempts to load from disk was not successful
            if (!loaded || HasDiskErrors || loadType == LoadType.FromRemote)
            {
                // The remote path also covers disk errors found during the lookup.
                StartCoroutine(DownloadFile(url, fileType, cacheType, cacheValueStr, OnCompleted));
            }
            else if (loadType == LoadType.FromDisk)
            {
                // The disk read runs on the job queue; LoadFile hands the result back on the main
                // thread.
                jobQueue.Enqueue(() => { LoadFile(fileName, baseName, url, fileType, cacheType, cacheValueStr, OnCompleted); });
            }
            else // load from mem is quite fast and can be done right now.
            {
                // Passes the stored object straight to the callback and caches its return value
                // again, which refreshes the entry's Touched time.
                var ret = OnCompleted.SafeApply(true, loadedObject);

                if (HasFlags(cacheType, CacheType.InMemory))
                {
                    SetInMemCache(baseName, ret);
                }
            }
        }

        /// <summary>
        /// Runs as a queued job: reads the file, sets HasDiskErrors on failure, then continues on
        /// the main thread, falling back to the remote URL when nothing was read.
        /// </summary>
        private void LoadFile(string fileName, string baseName, string fallBackURL, FileType fileType, CacheType cacheType, string cacheValue, Func<bool, object, object> OnCompleted)
        {
            object data = null;

            // this is fast but is Async
            try
            {
                data = Utils.ReadFromFile(fileName);
            }
            catch (Exception e)
            {
                PSLog.E(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to read file {0}. Possible disk error. Cache disabled.", fileName));

                HasDiskErrors = true;

                Debug.LogException(e);
            }

            TaskRunner.QueueOnMainThread(() =>
            {
                if (data == null)
                {
                    StartCoroutine(DownloadFile(fallBackURL, fileType, cacheType, cacheValue, OnCompleted));
                }
                else
                {
                    var ret = OnCompleted.SafeApply(true, data);

                    if (HasFlags(cacheType, CacheType.InMemory))
                    {
                        SetInMemCache(baseName, ret);
                    }
                }
            });
        }

        /// <summary>
        /// Coroutine that waits for a download slot, issues the request, and holds the slot until
        /// the request finishes.
        /// </summary>
        private IEnumerator DownloadFile(string url, FileType fileType, CacheType cacheType, string cacheValue, Func<bool, object, object> OnCompleted)
        {
            // Reads as (activeDownloads >= MaxActiveDownloads && MaxActiveDownloads > 0) ||
            // PauseDownloads, so pausing blocks even without a cap.
            while (activeDownloads >= MaxActiveDownloads && MaxActiveDownloads > 0 || PauseDownloads)
            {
                yield return new WaitForEndOfFrame();
            }

            WWW www=null;

            www  = HTTPClient.Instance.Get(url, (response) =>
            {
                if (response.HasError)
                {
                    OnCompleted.SafeApply(false, null);
                }
                else
                {
                    switch (fileType)
                    {
                        case FileType.texture:
                            {
                                // www is captured by the lambda and is assigned by the time Get
                                // returns, before this response handler reads it.
                                Texture2D texture = www.texture;

                                // there might be an internal exception and texture would be null
                                if (texture != null)
                                {
                                    string baseName = url.GenerateSHA1();

                                    string destFileName = Utils.CombinePaths(GetDownloadBasePath(), fileType.ToString(), baseName);

                                    // Keeps a purge queued earlier for this name from deleting the
                                    // file about to be written.
                                    pendingToBeRemoved.Remove(destFileName);

                                    // When caching to disk, the caller's callback is deferred
                                    // until the write job finishes; with None or disk errors it is
                                    // called right away in the else branch.
                                    if (!HasDiskErrors && !HasFlags(cacheType, CacheType.None))
                                    {
                                        try
                                        {
                                            // write to disk
                                            jobQueue.Enqueue(new AsyncWriteToDiskTask(destFileName, www.bytes, () =>
                                            {
                                                // but make sure to update cache only after to make sure the binary data is still in memory.
                                                UpdateCache(baseName, fileType, cacheType, cacheValue);

                                                var ret = OnCompleted.SafeApply(true, texture);

                                                if (HasFlags(cacheType, CacheType.InMemory))
                                                {
                                                    SetInMemCache(baseName, ret);
                                                }
                                            }));
                                        }
                                        catch (Exception e)
                                        {
                                            PSLog.W(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to save downloaded file.\n{0}", e.ToString()));

                                            // Disables the disk cache for later requests.
                                            HasDiskErrors = true;
                                        }
                                    }
                                    else
                                    {
                                        // Uncached path: reports the texture immediately.
                                        var ret = OnCompleted.SafeApply(true, texture);

                                        if (HasFlags(cacheType, CacheType.InMemory))
                                        {
                                            SetInMemCache(baseName, ret);
                                        }
                                    }
                                }
                                else
                                {
                                    OnCompleted.SafeApply(false, null);
                                }
                            }
                            break;
                        default:
                            {
                                // Only texture is handled; any other type reports failure.
                                OnCompleted.SafeApply(false, null);
                            }
                            break;
                    }
                }
            }, 30.0f);

            // Counted after the request is issued and released once www completes, freeing the
            // slot for waiting coroutines.
            activeDownloads++;
            
            yield return www;

            activeDownloads--;
        }

        /// <summary>
        /// Use this method for downloading images upon call where we don't know if the size or token has changed.
        /// The method first tries the default image and then falls back to localized versions of it.
        /// </summary>
        /// <param name="url">The base url to the image</param>
        /// <param name="cacheType">Cache type to use</param>
        /// <param name="cacheValue">Cache value to use</param>
        /// <param name="OnCompleted">On download callback</param>
        /// <param name="tryLocalizedUrl">Should the call fall back to localized versions of the URL. Ignored for absolute urls.</param>
        public void DownloadImage(string url, DownloadController.CacheType cacheType, object cacheValue, System.Action<bool, Texture2D> OnCompleted = null, bool tryLocalizedUrl = true)
        {
            // Extension of the requested path, defaulting to .png; used only by the second
            // fallback URL.
            string img_extension = Path.GetExtension(url);
            if (string.IsNullOrEmpty(img_extension)) img_extension = ".png";

            // Build final url if we need to....
            string request_url = string.Empty;

            Dictionary<string, string> arguments = new Dictionary<string, string>();

            // Absolute URLs are requested as given, with no fallbacks.
            bool noNeedTobuildUrl = url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("www.");
            if (noNeedTobuildUrl)
                request_url = url;
            else
            {
                // E.g. "icons/star.png" becomes <CDN>/icons/star/<platform>/image.png with the
                // version arguments added by BuildURL; since the cache key hashes the whole URL, a
                // change in any version gives a new cache entry.
                request_url = ProjectSettings.GetCDNUrl() + "/" + Path.GetDirectoryName(url) + (!url.EndsWith("/") ? "/" : string.Empty) + Path.GetFileNameWithoutExtension(url) + "/" + ScreenUtils.CurrentScreenStaticResourcesPlatform() + "/image.png";

                arguments.Add("version", CacheVersion.ToString());
                arguments.Add("server_version", this.CacheServerVersion.ToString());
                arguments.Add("game_version", GameController.GetInstance().Client.GameVersion.ToString());

                request_url = request_url.BuildURL(arguments);
            }

            Download(request_url, DownloadController.FileType.texture, cacheType, cacheValue, (success, data) =>
            {
                Texture2D tex2D = null;
                if (success)
                {
                    tex2D = Utils.LoadOrCastTexture(data, request_url);

                    if (OnCompleted != null)
                        OnCompleted(tex2D != null, tex2D);
                }
                else
                {
                    // Absolute URLs, or callers that turned off localization, fail here without
                    // fallbacks.
                    if (noNeedTobuildUrl || !tryLocalizedUrl)
                    {
                        if (OnCompleted != null)
                            OnCompleted(false, null);

                        return null;
                    }

                    // Second try, a localized file beside the platform folder: "icons/star.png"
                    // gives <CDN>/icons/<platform>/star<Locale>.png, with Locale the capitalized
                    // result of ValidateLocaleImage.
                    string request_url2 = ProjectSettings.GetCDNUrl() + "/" + Path.GetDirectoryName(url) + "/" + ScreenUtils.CurrentScreenStaticResourcesPlatform() + "/" + Path.GetFileNameWithoutExtension(url) + StringUtils.Capitalize(LocaleCodes.ValidateLocaleImage(Locales.GetInstance().LocaleCode)) + img_extension;
                    request_url2 = request_url2.BuildURL(arguments);

                    Download(request_url2, DownloadController.FileType.texture, cacheType, cacheValue, (success2, data2) =>
                    {
                        Texture2D tex2D_2 = null;
                        if (success2)
                        {
                            tex2D_2 = Utils.LoadOrCastTexture(data2, request_url2);

                            if (OnCompleted != null)
                                OnCompleted(tex2D_2 != null, tex2D_2);
                        }
                        else
                        {
                            // Third try, the built layout with a localized image name:
                            // <CDN>/icons/star/<platform>/image<Locale>.png.
                            string request_url3 = ProjectSettings.GetCDNUrl() + "/" + Path.GetDirectoryName(url) + (!url.EndsWith("/") ? "/" : string.Empty) + Path.GetFileNameWithoutExtension(url) + "/" + ScreenUtils.CurrentScreenStaticResourcesPlatform() + "/image" + StringUtils.Capitalize(LocaleCodes.ValidateLocaleImage(Locales.GetInstance().LocaleCode)) + ".png";
                            request_url3 = request_url3.BuildURL(arguments);

                            Download(request_url3, DownloadController.FileType.texture, cacheType, cacheValue, (success3, data3) =>
                            {
                                Texture2D tex2D_3 = null;
                                if (success3)
                                {
                                    tex2D_3 = Utils.LoadOrCastTexture(data3, request_url3);

                                    if (OnCompleted != null)
                                        OnCompleted(tex2D_3 != null, tex2D_3);
                                }
                                else
                                {
                                    if (OnCompleted != null)
                                        OnCompleted(false, null);

                                    // Logged only after all three URLs have failed.
                                    PSLog.E(CommonLogCategories.DownloadController).Invoke(PSLog.Format(CommonLogCategories.DownloadController, "Failed to download resource from '{0}' using '{1}', '{2}' or '{3}'", url, request_url, request_url2, request_url3));
                                }

                                return tex2D_3;
                            });
                        }

                        return tex2D_2;
                    });
                }

                // The returned texture is what Download stores in the memory cache for InMemory
                // types; a null one is not stored.
                return tex2D;
            });
        }

        /// <summary>
        /// Preloads image resources - can't have duplicate entries cant have same image twice!
        /// </summary>
        public IEnumerator PreloadImages(List<string> resources, Action<int> onPreloadStarted = null, Action<bool, string, Texture2D> onPreloadFinished = null, DownloadController.CacheType cacheType = DownloadController.CacheType.ExpireTime, object cacheValue = null)
        {
            // Counts down as callbacks arrive, failures included, so the loop below ends once
            // every image has reported.
            int pendingImages = resources.Count;

            for (int i = 0; i < resources.Count; i++)
            {
                string resource = resources[i];

                // cacheValue is boxed here and turned into a string by Download before BuildCache
                // converts it to seconds.
                DownloadImage(resource, cacheType, cacheValue == null ? 3600 : cacheValue, (success, tex2D) =>   // cache for an hour by default
                {
                    pendingImages--;

                    if (onPreloadFinished != null)
                        onPreloadFinished(success, resource, tex2D);
                    
                }, true);
            }

            // Reported after every request was started; images answered synchronously from memory
            // have already decremented the count, so the value can be lower than resources.Count.
            if (onPreloadStarted != null)
                onPreloadStarted(pendingImages);

            while (pendingImages > 0) yield return null;
        }
    }
}
