/*
 * Plays randomly chosen footstep clips at a speed-dependent rhythm for an owner object. It is not
 * a MonoBehaviour, so whoever uses it must call its Update each frame. The constructor parents one
 * AudioSource per clip under the owner, and each due step uses the first source that is not
 * playing.
 */
using UnityEngine;

public class FootStepAudio
{
	private const int MAX_AUDIO_SOURCES = 10;
	
	private GameObject m_owner;
	private AudioClip[] m_clips;
	private AudioSource[] m_sources;
	public GameObject[] johns;


	private FootStepSpeed m_currentSpeed;
	private bool m_moving;
	private float m_time;
	private float m_pitchRandom = 0.2f;
	private float[] m_stepPeriods = new float[]{0.8f,0.5f,0.3f,0.6f,0.7f};

	public GameObject Owner
	{
		get{ return m_owner;}
		set{ m_owner = value;}
	}

	public AudioClip[] Clips
	{
		get{ return m_clips;}
		set{ m_clips = value;}
	}

	public FootStepSpeed currentSpeed
	{
		get{ return m_currentSpeed;}
		set{ m_currentSpeed = value;}
	}

	public bool moving
	{
		get{ return m_moving;}
		set{ m_moving = value;}
	}

	public FootStepAudio(AudioClip[] clips, GameObject owner)
	{
		m_owner = owner;
		m_clips = clips;
		SetupAudioSources(clips.Length);
	}

	private void SetupAudioSources(int count)
	{
		m_sources = new AudioSource[count]; 
		for(int i = 0; i < count; i++)
		{
			m_sources[i] = new GameObject("FootStepSoundGO").AddComponent<AudioSource>();
			m_sources[i].transform.parent = m_owner.transform;
			m_sources[i].transform.localPosition = Vector3.zero;
		}
	}

	public void Update()
	{
		if(m_moving)
		{ m_time += Time.deltaTime;}

		// The speed value indexes m_stepPeriods, so it must map to 0 to 4. While not moving, time
		// stops growing, but a step that is already due still plays.
		if(m_time > m_stepPeriods[(int)m_currentSpeed])
		{ PlayStepSound();}
	}

	private void PlayStepSound()
	{
		AudioSource source = GetFreeAudioSource();

		if(source == null)
		{
			Debug.LogWarning("MAX_AUDIO_SOURCES is too low");
			return;
		}  
		
		m_time = 0;
		int randAudio = Random.Range(0,m_clips.Length);
		source.clip = m_clips[randAudio];
		// With m_pitchRandom at 0.2, pitch is spread evenly over 0.9 to 1.1.
		source.pitch = 1 - m_pitchRandom*0.5f + Random.value*m_pitchRandom;
		source.Play();
	}
	
	private AudioSource GetFreeAudioSource()
	{
		for(int i = 0; i < MAX_AUDIO_SOURCES && i < m_sources.Length; i++)
		{
			if(!m_sources[i].isPlaying || m_sources[i].clip == null) 
			{ return m_sources[i];}
		}
		
		return null;
	}
}
