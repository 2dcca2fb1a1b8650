/*
 * Authorizes Unity's cache at startup, then a coroutine takes an asset bundle from the cache or
 * downloads it, logs any error, and loads the LoginMenu scene while Update shows progress.
 */
using UnityEngine;
using System.Collections;

public class AssetLoadManager : MonoBehaviour
{
	public WWW www;
	public GUIText gText;

	void Start()
	{
		Caching.Authorize("paintballgame", "http://bundles.example", int.MaxValue, 1353542400, "CACHING_SIGNATURE_PLACEHOLDER");
		StartCoroutine(DownloadAndCache());
	}

	// load the file from the cache if it exists, otherwise download it
	IEnumerator DownloadAndCache()
	{
		www = WWW.LoadFromCacheOrDownload("https://downloads.example/bundles/Streamed-Levels.unity3d", 1);
		yield return www;

		if (www.error != null)
		{
			Debug.Log("WWW download had an error:" + www.error);
		}

		// This runs whether or not the download failed.
		Application.LoadLevel("LoginMenu");
	}

	void Update()
	{
		gText.text = " " + www.progress;
	}
}
