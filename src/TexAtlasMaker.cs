/*
 * At Start, packs m_subTextures into one square atlas no larger than m_maximumAtlasSize, with
 * m_padding pixels between them, and keeps each texture's rectangle for lookup by index. It then
 * sets the atlas as the main texture on each child's MeshRenderer, so every child must have one.
 */
using UnityEngine;

public class TexAtlasMaker : MonoBehaviour 
{
	public Texture2D m_atlas;
	public Rect[] m_rects;
	public Texture2D[] m_subTextures;
	public int m_padding = 2;
	public int m_maximumAtlasSize = 2048;
	
	public Rect this[int index]
	{
		get{ return m_rects[index];}
	}
	
	// Use this for initialization
	void Start () 
	{
		m_atlas = new Texture2D(m_maximumAtlasSize,m_maximumAtlasSize);
		m_atlas.name = "atlasTex";
		m_rects = m_atlas.PackTextures(m_subTextures,m_padding,m_maximumAtlasSize,true);		
		for(int i = 0; i < gameObject.transform.GetChildCount();i++)
		{
			Transform trans = gameObject.transform.GetChild(i);
			MeshRenderer meshRenderer = trans.gameObject.GetComponent<MeshRenderer>();
			meshRenderer.material.mainTexture = m_atlas;

		}
	}
}
