/*
 * Keeps one long-lived instance that holds the "calls" asset bundle: it downloads the bundle's
 * bytes from a remote folder into a folder under the persistent data path, then reads that file
 * back through Unity's cache into assetBundle. Start prepares the folder and file URL through
 * setBundlesDir, adds the Android subfolder to the remote URL, picks the Android CRC and only then
 * asks ExternalAssetsManager to load. downloadAssetBundle only writes the file, and
 * loadAssetBundles is what reads it. The isLoaded and isOnLoad flags make repeated or overlapping
 * loads do nothing.
 */
using UnityEngine;
using Call911.GUI;
using Call911.General;
using System.Collections;
using System.IO;
using UnityEngine.Networking;

public class AssetBundleManager : MonoBehaviour
{
    internal AssetBundle assetBundle;
    internal AssetBundleManifest manifest;

    /// <summary>
    /// isLoaded turns true only after a successful read, and isOnLoad is true only while
    /// loadAssetBundles waits; while either is set, a further load call only logs.
    /// </summary>
    internal bool isLoaded;
    internal bool isOnLoad;

    internal string assetBundleDir;

    private string localBundlesURL;
    /// <summary>
    /// Start adds the platform folder, and each request adds the bundle name.
    /// </summary>
    private string serviceBundlesURL = "https://cdn.game-content.example/911mobile/bundles/";

    public const string CALLS_BUNDLE_NAME = "calls";
    public const string CALLS_DEMO_BUNDLE_NAME = "calls_demo";

    /// <summary>
    /// Passed with the URL to LoadFromCacheOrDownload, which uses the pair to decide whether a
    /// cached copy can be reused instead of reading the file again.
    /// </summary>
    private const int REQUIRED_BUNDLE_VERSION = 1;
    /// <summary>
    /// Taken from crcAndroid in Start and checked only when a load asks for a CRC check.
    /// </summary>
    private uint crc;
    private const float DOWNLOADING_TIMEOUT = 30;
    /// <summary>
    /// Shown as the total, in megabytes, in the download progress text, and used to work out the
    /// progress threshold.
    /// </summary>
    private const int MAX_BUNDLE_SIZE = 85;

    public uint crcAndroid = 3548831128;
    public uint crcIos = 1956214817;

    public static AssetBundleManager instance;
    public string callsBundleName;

    /// <summary>
    /// The first instance survives scene changes; a later duplicate removes only this component,
    /// not its game object.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(instance);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    void Start()
    {
        setBundlesDir();

        serviceBundlesURL += "android/";
        crc = crcAndroid;

        ExternalAssetsManager.instance.load();
    }

    public IEnumerator loadAssetBundles(bool isCrcCheckNeed = true)
    {
        var bundlePath = assetBundleDir + "/" + callsBundleName;
        var www = default(WWW);

        if (File.Exists(bundlePath) && !isLoaded && !isOnLoad)
        {
            isOnLoad = true;
            NotificationHelper.displayLoader(LocalizationEditor.LEManager.Get("popup.loader.loading_content"));
            TipManager.instance.abortButton.gameObject.SetActive(false);
            TipManager.instance.abortButtonMobile.gameObject.SetActive(false);

            if (isCrcCheckNeed)
                www = WWW.LoadFromCacheOrDownload(localBundlesURL + "/" + callsBundleName, REQUIRED_BUNDLE_VERSION, crc);
            else
            {
                // With the CRC skipped, the cache's compression setting is turned off for every
                // later cache write too, not just this one.
                Caching.compressionEnabled = false;
                www = WWW.LoadFromCacheOrDownload(localBundlesURL + "/" + callsBundleName, REQUIRED_BUNDLE_VERSION);
            }
            // The wait also ends when a sign-in error is flagged; the request may then still be
            // running, and it is treated as a failure.
            while (!www.isDone && !AchievementManager.instance.isAuthenticationError) {
                yield return null;
            }

            if (string.IsNullOrEmpty(www.error) && www.assetBundle != null && !AchievementManager.instance.isAuthenticationError)
            {
                assetBundle = www.assetBundle;
                isLoaded = true;
                Debug.Log("[Asset Bundle] on read: " + assetBundle.name);
            }
            else
            {
                isLoaded = false;
                Debug.Log("[Asset Bundle] error: " + www.error);
                // A bundle that fails to load is removed, so the next try downloads it again; one
                // whose wait only ended on a sign-in failure is kept.
                if (!AchievementManager.instance.isAuthenticationError)
                    deleteLocalAssetBundle();
            }
            // The bundle taken from the request stays loaded after the request is disposed.
            www.Dispose();
            isOnLoad = false;
        }
        else
            Debug.Log("[Asset Bundle] not found");

    }

    /// <summary>
    /// Downloads the named file into the bundle folder, showing progress in the loader. If the
    /// stored setting says so, it first waits until no alert window is open.
    /// </summary>
    public IEnumerator downloadAssetBundle(string name)
    {
        var www = default(UnityWebRequest);

        // A missing tag counts as false, so the download starts at once.
        var isShowBundleMessage = ES2.Exists("settings.json?tag=isShowBundleMessage") && ES2.Load<bool>("settings.json?tag=isShowBundleMessage");
        if (isShowBundleMessage)
            yield return new WaitUntil(() => { return InfoNotice.instance.alertWindowCount == 0; });

        www = UnityWebRequest.Get(serviceBundlesURL + name);
        www.SendWebRequest();

        // With MAX_BUNDLE_SIZE 85 this is (int)(100 / 85) = 1, in percent.
        var progressStep = (int)(100f / MAX_BUNDLE_SIZE);
        var progress = 0;

        while (!www.isDone)
        {
            if (www.downloadProgress * 100 >= progressStep)
            {
                // Whole megabytes received so far; for example, with 3.5 MB received and 1 already
                // shown, the loop shows 2 and 3 with short pauses, so the count climbs one step at
                // a time.
                var newProgress = (int)((float)www.downloadedBytes / 1024 / 1024);
                for (var i = progress + 1; i <= newProgress; i++)
                {
                    NotificationHelper.displayLoader(LocalizationEditor.LEManager.Get("popup.loader.update_content") + "\n" + i + " / " + MAX_BUNDLE_SIZE + " " + LocalizationEditor.LEManager.Get("popup.loader.megabyte"));
                    yield return new WaitForSeconds(0.0125f);
                }
                progress = newProgress;
            }
            yield return null;
        }

        // A failed download leaves the local file as it was.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Asset Bundle] error: " + www.error);
            www.Dispose();
            yield return internetConnectionErrorCoroutine();
            yield break;
        }

        if (System.IO.File.Exists(assetBundleDir + "/" + name))
            System.IO.File.Delete(assetBundleDir + "/" + name);

        yield return new WaitForSeconds(0.1f);

        // The bytes are copied out before Dispose releases the download handler.
        byte[] results = www.downloadHandler.data;
        www.Dispose();
        System.IO.File.WriteAllBytes(assetBundleDir + "/" + name, results);

        yield return new WaitForSeconds(0.1f);

        NotificationHelper.displayLoader(LocalizationEditor.LEManager.Get("popup.loader.loading_content"));

        yield return new WaitForSeconds(0.1f);

    }

    /// <summary>
    /// Must run before loading or downloading, since both build paths from these fields.
    /// CreateDirectory does nothing when the folder already exists.
    /// </summary>
    public void setBundlesDir()
    {
        callsBundleName = CALLS_BUNDLE_NAME;
        assetBundleDir = Application.persistentDataPath + "/Bundles";
        Directory.CreateDirectory(assetBundleDir);
        localBundlesURL = "file:///" + assetBundleDir;
    }

    public void deleteLocalAssetBundle()
    {
        if (File.Exists(assetBundleDir + "/" + callsBundleName))
            File.Delete(assetBundleDir + "/" + callsBundleName);
    }

    /// <summary>
    /// Shows the connection-error loader, then checks reachability every frame. It returns as soon
    /// as the network is reachable, or right away if it already is. After 30 seconds, counted in
    /// frame time, with no connection, it shows the error popup instead.
    /// </summary>
    IEnumerator internetConnectionErrorCoroutine()
    {
        NotificationHelper.displayLoader(LocalizationEditor.LEManager.Get("popup.loader.internet_error"));

        var time = 0f;

        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (time >= DOWNLOADING_TIMEOUT)
            {
                NotificationHelper.displayErrorPopup("popup.message.no_connection");
                yield break;
            }
            time += Time.deltaTime;
            yield return null;
        }
    }
}
