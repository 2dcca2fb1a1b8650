/*
 * Holds per-object sprite data set in the inspector: a Sprite reference, a texture index, a size,
 * an angle and a static flag. Start caches the transform that the position property reads and
 * writes, so position can be used only after Start. When m_randomAngle is set, Start replaces the
 * angle with a random value from 0 to 360 degrees.
 */
using UnityEngine;

public class SpriteOwner : MonoBehaviour 
{
	[SerializeField]
	private bool m_randomAngle = true;
	[SerializeField]
	private bool m_static;
	[SerializeField]
	private float m_angle;
	[SerializeField]
	private Vector2 m_size = new Vector2(10f,10f);
	[SerializeField]
	private int m_textureIndex;

	public Sprite m_sprite;



	public bool isStatic
	{
		get{ return m_static;}
	}
	
	public Sprite sprite
	{
		get{ return m_sprite;}
		set{ m_sprite = value;}
	}

	public Vector3 position
	{
		get{ return m_transform.position;}
		set{ m_transform.position = value;}
	}

	
	public float rotation
	{
		get{ return m_angle;}
		set{  m_angle = value;}
	}

	public Vector2 size
	{
		get{ return m_size;}
		set{ m_size = value;}
	}

	public int textureIndex
	{
		get{ return m_textureIndex;}
		set{ m_textureIndex = value;}
	}

	private Transform m_transform;
	/// <summary>
	/// Copy of the static flag taken in Start, tested by MakeDynamic and MakeStatic.
	/// </summary>
	private bool m_internalStatic = false;
	
	// Use this for initialization
	void Start () {
		m_internalStatic = m_static;
		m_transform = transform;
		if(m_randomAngle)
		{
			m_angle = Random.value*360f;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void MakeDynamic()
	{
		if (m_internalStatic) 
		{
		}
	}

	public void MakeStatic()
	{
		if(!m_internalStatic)
		{
		}
	}
}
