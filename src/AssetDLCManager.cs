/*
 * Manages downloadable content packs, each described by a BundleDLC with its file name, CRCs, size
 * in megabytes and load state. Start sets the DLC folder and its file URL and adds the Android
 * subfolder to the remote URL. loadAll tries each pack that GameContent reports: it first reads
 * the local file, then downloads the pack if reading failed and the pack is bought. A download
 * only writes the file, so another loadBundle call is needed to read it. Packs that load are added
 * to bundles, which getAsset and isAssetExist search, and deleteLocalAssetBundle removes them
 * again.
 */
using UnityEngine;
using Call911.General;
using Call911.Managers;
using System.Collections;
using System.IO;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Networking;

public class AssetDLCManager : MonoBehaviour
{
    /// <summary>
    /// These two are compared by reference in internetConnectionErrorCoroutine to choose which pack
    /// the Cancel button disables.
    /// </summary>
    public BundleDLC everyLifeMattersDLC;
    public BundleDLC searchAndRescueDLC;
    /// <summary>
    /// Holds only packs that loadBundle read successfully, in load order, which is also the search
    /// order for assets. The pack's isLoaded flag stops it being added twice.
    /// </summary>
    public List<BundleDLC> bundles = new List<BundleDLC>();
    
    internal string assetBundleDir;

    private string localBundlesURL;
    private string serviceBundlesURL = "https://cdn.game-content.example/911mobile/dlc/";

    private const int REQUIRED_BUNDLE_VERSION = 1;
    private const float DOWNLOADING_TIMEOUT = 30;

    public static AssetDLCManager instance;

    /// <summary>
    /// Manager-wide flags: isOnLoad is true while any pack is loading, and isLoaded turns true when
    /// loadAll ends, whether or not any pack was loaded.
    /// </summary>
    public bool isOnLoad;
    public bool isLoaded;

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
        // Ends in a slash because paths and URLs are built as folder plus pack name with no
        // separator.
        assetBundleDir = Application.persistentDataPath + "/Bundles/DLC/";
        Directory.CreateDirectory(assetBundleDir);
        localBundlesURL = "file:///" + assetBundleDir;
        serviceBundlesURL += "android/";
    }

    /// <summary>
    /// Packs are handled one after another. A pack that GameContent does not report is skipped
    /// without any message.
    /// </summary>
    public IEnumerator loadAll()
    {
        if (GameContent.instance.hasDLCELM())
        {
            yield return loadBundle(everyLifeMattersDLC);
            // The bool test on the purchase component is false when it is missing or destroyed,
            // which skips the download.
            if (!everyLifeMattersDLC.isLoaded && InAppPurchaseComponent.instance && InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.everyLifeMattersDLC.id))
                yield return downloadBundle(everyLifeMattersDLC);
        }

        if (GameContent.instance.hasDLCSaR())
        {
            yield return loadBundle(searchAndRescueDLC);
            if (!searchAndRescueDLC.isLoaded && InAppPurchaseComponent.instance && InAppPurchaseComponent.instance.IsPurchased(InAppPurchaseComponent.instance.searchAndRescueDLC.id))
                yield return downloadBundle(searchAndRescueDLC);
        }

        isLoaded = true;
    }

    /// <summary>
    /// Works like the main bundle load, but keeps its state on the pack as well as on the manager
    /// and always uses the pack's Android CRC. A missing file, or a pack already loaded or loading,
    /// only logs "not found".
    /// </summary>
    public IEnumerator loadBundle(BundleDLC dlc, bool isCrcCheckNeed = true)
    {
        var bundlePath = assetBundleDir + dlc.name;
        var www = default(WWW);

        if (File.Exists(bundlePath) && !dlc.isLoaded && !dlc.isOnLoad)
        {
            dlc.isOnLoad = true;
            isOnLoad = true;
            NotificationHelper.displayLoader("(DLC) " + LocalizationEditor.LEManager.Get("popup.loader.loading_content"));
            TipManager.instance.abortButton.gameObject.SetActive(false);
            TipManager.instance.abortButtonMobile.gameObject.SetActive(false);
            TipManager.instance.closeTipButton.gameObject.SetActive(false);
            TipManager.instance.closeTipButtonMobile.gameObject.SetActive(false);

            var crc = dlc.crcAndroid;

            if (isCrcCheckNeed)
                www = WWW.LoadFromCacheOrDownload(localBundlesURL + dlc.name, REQUIRED_BUNDLE_VERSION, crc);
            else
            {
                // Turns off cache compression for every later cache write, not only this pack.
                Caching.compressionEnabled = false;
                www = WWW.LoadFromCacheOrDownload(localBundlesURL + dlc.name, REQUIRED_BUNDLE_VERSION);
            }

            // A flagged sign-in error also ends the wait, and the load then counts as failed.
            while (!www.isDone && !AchievementManager.instance.isAuthenticationError) { yield return null; }

            if (string.IsNullOrEmpty(www.error) && www.assetBundle != null && !AchievementManager.instance.isAuthenticationError)
            {
                dlc.assetBundle = www.assetBundle;
                dlc.isLoaded = true;
                bundles.Add(dlc);
                Debug.Log("[DLC Asset Bundle] on read: " + dlc.assetBundle.name);
            }
            else
            {
                // Unlike the main bundle, a file that fails to load is kept on disk.
                dlc.isLoaded = false;
                Debug.Log("[DLC Asset Bundle] error: " + www.error);
            }
            www.Dispose();
            dlc.isOnLoad = false;
            this.isOnLoad = false;
        }
        else
            Debug.Log("[DLC Asset Bundle] not found");

    }

    /// <summary>
    /// Downloads the pack's file into the DLC folder. Until downloadProgress reaches progressPart
    /// percent, nothing is shown. After that, each update shows the percent and a counter that
    /// rises by one per update, with a short pause after each.
    /// </summary>
    public IEnumerator downloadBundle(BundleDLC dlc)
    {
        var www = UnityWebRequest.Get(serviceBundlesURL + dlc.name);
        www.SendWebRequest();

        // A percent: for example, mbSize 250 gives 250 / 100 = 2.5, then 100 / 2.5 = 40.
        var progressPart = (int)(100 / (dlc.mbSize / 100f));
        var progress = 0;


        while (!www.isDone)
        {
            if (www.downloadProgress * 100 >= progressPart)
            {
                NotificationHelper.displayLoader("(DLC) " + LocalizationEditor.LEManager.Get("popup.loader.update_content") + "\n" + (int)(www.downloadProgress * 100) + " / 100 %" + "\n" + progress);
                yield return new WaitForSeconds(0.0125f);
                progress++;
            }
            yield return null;
        }

        // A failed download leaves any existing file as it was; otherwise that file is removed
        // before the new bytes are written.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[DLC Asset Bundle] error: " + www.error);
            www.Dispose();
            yield return internetConnectionErrorCoroutine(dlc);
            yield break;
        }

        if (System.IO.File.Exists(assetBundleDir + dlc.name))
            System.IO.File.Delete(assetBundleDir + dlc.name);

        yield return new WaitForSeconds(0.1f);

        // The bytes are copied out before Dispose releases the download handler.
        byte[] results = www.downloadHandler.data;
        www.Dispose();
        System.IO.File.WriteAllBytes(assetBundleDir + dlc.name, results);

        yield return new WaitForSeconds(0.1f);

        NotificationHelper.displayLoader("(DLC) " + LocalizationEditor.LEManager.Get("popup.loader.loading_content"));

        yield return new WaitForSeconds(0.1f);

    }

    /// <summary>
    /// Removes the file, then takes every listed pack with that name out of the list.
    /// </summary>
    public void deleteLocalAssetBundle(string bundleName)
    {
        if (File.Exists(assetBundleDir + bundleName))
            File.Delete(assetBundleDir + bundleName);

        for (var i = 0; i < bundles.Count; i++)
        {
            if (bundles[i].name == bundleName)
            {
                // Unloaded and no longer flagged loaded, so the pack can be loaded again.
                bundles[i].isLoaded = false;
                // With false, the bundle's data is released, but assets already loaded from it
                // stay in memory.
                bundles[i].assetBundle.Unload(false);
                bundles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Shows the DLC connection-error loader and waits, frame by frame, until the network is
    /// reachable. After 30 seconds without a connection, it shows a popup whose Try Again button
    /// calls ExternalAssetsManager.tryLoadAgain and whose Cancel button disables the matching pack
    /// in the extensions window. Any pack other than everyLifeMattersDLC gets the search-and-rescue
    /// cancel action.
    /// </summary>
    IEnumerator internetConnectionErrorCoroutine(BundleDLC dlc)
    {
        NotificationHelper.displayLoader("(DLC) " + LocalizationEditor.LEManager.Get("popup.loader.internet_error"));

        var time = 0f;

        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (time >= DOWNLOADING_TIMEOUT)
            {
                if (dlc == everyLifeMattersDLC)
                    NotificationHelper.displayPopup(LocalizationEditor.LEManager.Get("popup.message.no_connection") + "\n\n" + LocalizationEditor.LEManager.Get("popup.message.dlc_error_notice"), LocalizationEditor.LEManager.Get("popup.button.TryAgain").ToUpper(), ExternalAssetsManager.instance.tryLoadAgain, LocalizationEditor.LEManager.Get("popUp.button.Cancel"), GUIMenuManager.instance.extensionsWindow.GetComponent<ExtensionsWindow>().setInactiveELMDLC, "", null);
                else
                    NotificationHelper.displayPopup(LocalizationEditor.LEManager.Get("popup.message.no_connection") + "\n\n" + LocalizationEditor.LEManager.Get("popup.message.dlc_error_notice"), LocalizationEditor.LEManager.Get("popup.button.TryAgain").ToUpper(), ExternalAssetsManager.instance.tryLoadAgain, LocalizationEditor.LEManager.Get("popUp.button.Cancel"), GUIMenuManager.instance.extensionsWindow.GetComponent<ExtensionsWindow>().setInactiveSARDLC, "", null);
             
                yield break;
            }
            time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Returns the asset from the first loaded pack that contains the name, or null when no pack
    /// has it.
    /// </summary>
    public T getAsset<T>(string name) where T : Object
    {
        foreach (var dlc in bundles)
        {
            if (dlc.assetBundle.Contains(name))
                return dlc.assetBundle.LoadAsset<T>(name);
        }
        return null;
    }

    /// <summary>
    /// Searches the same list as getAsset, so a true result means getAsset will find a pack that
    /// contains the name.
    /// </summary>
    public bool isAssetExist(string name)
    {
        foreach (var dlc in bundles)
        {
            if (dlc.assetBundle.Contains(name))
                return true;
        }
        return false;
    }
}

/// <summary>
/// Filled in from the inspector through its public fields; assetBundle is internal, so Unity does
/// not save it and it is set only at run time.
/// </summary>
[System.Serializable]
public class BundleDLC
{
    public string name;
    public uint crcAndroid;
    public uint crcIos;
    /// <summary>
    /// Used only to set the percentage at which download progress starts to be shown.
    /// </summary>
    public int mbSize;

    internal AssetBundle assetBundle;
    public bool isLoaded;
    public bool isOnLoad;
}
