/*
 * Fades the attached AudioSource between silence and the volume it had at Start, and glides its
 * pitch toward a target. FadeSoundIn and FadeSoundOut only set a flag, and FadeSoundIn also starts
 * playback. Update then moves volume and pitch toward their goals at m_fadeSpeed per second.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour 
{
	private float m_baseVolume;
	private bool m_soundEnabled;
	private AudioSource m_audio;
	private float m_basePitch;
	private float m_targetPitch;
	private float m_curPitch;
	public float m_fadeSpeed = 5f;
	public bool m_startEnabled = false;

	void Start () 
	{
		m_audio= audio;
		m_soundEnabled = m_startEnabled;
		if(m_audio != null)
		{
			m_baseVolume = m_audio.volume;
			m_basePitch = m_audio.pitch;
			m_targetPitch = m_basePitch;
			m_curPitch = m_basePitch;
			if(!m_soundEnabled)
			{m_audio.volume = 0f;}
			else
			{m_audio.Play();}
		}
	}

	void Update()
	{
		if(m_audio != null)
		{
			if(m_soundEnabled && audio.volume < m_baseVolume)
			{
				m_audio.volume += m_fadeSpeed*Time.deltaTime;
				m_audio.volume = Mathf.Clamp(m_audio.volume,0f,1f);
			}
			if (!m_soundEnabled && audio.volume > 0f)
			{
				m_audio.volume -= m_fadeSpeed*Time.deltaTime;
				m_audio.volume = Mathf.Clamp(m_audio.volume,0f,1f);
				// Below 0.005 the source is stopped, so a later FadeSoundIn calls Play again.
				if (m_audio.volume < 0.005f)
				{
					m_audio.Stop();
				}
			}

			if(Mathf.Abs(m_targetPitch-m_curPitch) > 0.01f)
			{
				m_curPitch = Mathf.MoveTowards(m_curPitch, m_targetPitch, m_fadeSpeed*Time.deltaTime);
				m_audio.pitch = m_curPitch;
			}
		}
	}

	public void FadeSoundIn()
	{
		m_soundEnabled = true;
		if(!m_audio.isPlaying)
		{
			m_audio.Play();
		}
	}

	public void FadeSoundOut()
	{
		m_soundEnabled = false;
	}

	public void SetModifiedPitch(float addativePitch)
	{
		// The offset is added to the pitch saved at Start, not the current pitch, so passing 0
		// restores it.
		m_targetPitch = m_basePitch + addativePitch;
	}
}
