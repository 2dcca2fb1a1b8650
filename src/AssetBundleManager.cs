using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads level bundles through the cache and keeps the loaded ones by URL.
/// </summary>
public static class AssetBundleManager
{
    /// <summary>
    /// The current download, for its progress.
    /// </summary>
    public static WWW www;

    private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, int> cachedVersions = new Dictionary<string, int>();

    public static bool CheckBundleCacheStatus(string url)
    {
        // A URL counts as cached only after it has been downloaded here successfully; until then
        // Unity's cache is not asked.
        return cachedVersions.ContainsKey(url) && Caching.IsVersionCached(url, cachedVersions[url]);
    }

    public static bool CheckBundleLoadStatus(string url)
    {
        return loadedBundles.ContainsKey(url);
    }

    public static void Unload(string url, int version, bool allObjects)
    {
        if (loadedBundles.ContainsKey(url))
        {
            loadedBundles[url].Unload(allObjects);
            // cachedVersions keeps the URL, so CheckBundleCacheStatus can still be true after an
            // unload.
            loadedBundles.Remove(url);
        }
    }

    public static IEnumerator downloadAssetBundle(string url, int version)
    {
        if (loadedBundles.ContainsKey(url))
        {
            yield break;
        }
        www = WWW.LoadFromCacheOrDownload(url, version);
        yield return www;
        // A failed download records nothing, so a later call for the same URL tries again.
        if (www.error != null)
        {
            Debug.LogError("Bundle " + url + " could not be downloaded: " + www.error);
            yield break;
        }
        loadedBundles[url] = www.assetBundle;
        cachedVersions[url] = version;
    }
}
