/*
 * Declares a WWW handle and package name; its three methods have empty bodies.
 */
using UnityEngine;

public class AssetInstanstiateManager : MonoBehaviour
{
	private WWW www;
	public string packagename;

	void Start()
	{
	}

	void DownloadAndCache()
	{
	}

	void Update()
	{
	}
}
