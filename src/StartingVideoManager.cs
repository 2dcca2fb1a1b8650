using UnityEngine;
using System.Collections;

/// <summary>
/// This class will check if we are running a webplayer or the editor. If we are it will download a video from the website and play it,
/// showing a random demo image until the video has loaded
/// </summary>
public class StartingVideoManager : MonoBehaviour 
{
	string videoUrl;
	public Texture[] demoImages;
	/// <summary>
	/// Static, so a video downloaded once is reused when the scene loads again.
	/// </summary>
	static private MovieTexture m_movieTexture;
	private WWW www;

	// Use this for initialization
	void Start () 
	{
		// GetInt returns 0 when the key is absent, so the cache is cleared only on the first
		// web-player run.
		if(Application.isWebPlayer && PlayerPrefs.GetInt("DataAlreadyCached") == 0)
		{
			Caching.CleanCache();
			PlayerPrefs.SetInt("DataAlreadyCached",1);
		}

		videoUrl = "http://downloads.game.example/unity3d/webvideo1.unity3d";
		
		if(Application.isWebPlayer || Application.isEditor) 
		{
			if( m_movieTexture != null)
			{
				m_movieTexture.loop = true;
				m_movieTexture.filterMode = FilterMode.Point;
				renderer.material.mainTexture = m_movieTexture;
				m_movieTexture.Play();
			}
			else
			{
				// demoImages must not be empty; a random image shows until the download finishes.
				renderer.material.mainTexture = demoImages[Random.Range(0,demoImages.Length)];
				StartCoroutine(LoadVideo(videoUrl));
			}
		}
	}
	
	IEnumerator LoadVideo(string movieURL)
	{
		
		WWW movieTextureDownload = new WWW(movieURL);
		yield return movieTextureDownload;
		
		m_movieTexture = movieTextureDownload.assetBundle.mainAsset as MovieTexture;
		
		m_movieTexture.loop = true;
		m_movieTexture.filterMode = FilterMode.Point;
		renderer.material.mainTexture = m_movieTexture;
		m_movieTexture.Play();
	}
}
