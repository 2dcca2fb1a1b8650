/*
 * On Awake, randomizes the attached AudioSource's volume and pitch around the set values, and for
 * a non-looping clip destroys the object after the clip's length.
 */
using UnityEngine;

public class ModAudioSource : MonoBehaviour 
{
	public float m_volume = 0;
	public float m_volumeRandom = 0;
	public float m_pitch = 0;
	public float m_pitchRandom = 0;
	public bool m_autoDestruct = true;
	
	void Awake()
	{
		AudioSource audio = GetComponent<AudioSource>();
		if(audio != null)
		{
			audio.volume = m_volume + Random.Range(-m_volumeRandom,m_volumeRandom);
			audio.pitch = m_pitch + Random.Range(-m_pitchRandom,m_pitchRandom);
			
			if(m_autoDestruct && !audio.loop)
			{Destroy(gameObject,audio.clip.length);}
		}
	}
}
