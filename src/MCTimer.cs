/*
 * Two countdown timers driven by frame time. PeriodTimer fires repeatedly, refilling after each
 * expiry; MCTimer counts down once, clamps at zero and reports progress as 0 to 1 fractions,
 * optionally measured in real time.
 */
using UnityEngine;

public class PeriodTimer
{
	public float	m_time;
	public float	m_period;

	public PeriodTimer(float period)
	{
		m_time = m_period = period;
	}
	
	public bool Run()
	{	
		m_time -= Time.deltaTime;
		if (m_time <= 0.0f)
		{
			m_time = m_period;
			return true;
		} 
		return false;
	}
}

public class MCTimer
{
	public float	m_initTime;
	public float	m_time;
	float			m_timer;

	public MCTimer(float wait)
	{
		m_time = wait;
		m_timer = wait;
		m_initTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Converts the timer progress as an interval, useful for lerping functions
	/// </summary>
	public float timeAsInterval
	{
		get { return Mathf.Clamp01(1.0f - m_timer / m_time); }
	}

	public float timeAsInOutInterval
	{
		// Stays 0 for the first half of the wait, then rises to 1: with m_time 2, m_timer 1.5
		// gives 0, and m_timer 0.5 gives (0.5 - 0.25) * 2 = 0.5.
		get { return Mathf.Clamp01(0.5f - m_timer / m_time) * 2.0f; }
	}

	public float time
	{
		get { return m_timer; }
	}

	public bool isComplete
	{
		// An exact check is enough because both Run overloads clamp the countdown to 0 on expiry.
		get { return Mathf.Approximately(m_timer, 0.0f); }
	}

	public void Restart()
	{
        // Resets the real-time base and refills the game-time countdown.
        m_initTime = Time.realtimeSinceStartup;
        m_timer = m_time;
	}

	public bool Run()
	{
		m_timer -= Time.deltaTime;
		if (m_timer <= 0.0f)
		{
			m_timer = 0.0f;
			return true;
		} 
		return false;
	}

	public bool Run(bool useRealTime)
	{
		//Use real time
		if(useRealTime) {
			m_timer = m_time - (Time.realtimeSinceStartup - m_initTime);
			if (m_timer <= 0.0f)
			{
				m_timer = 0.0f;
				return true;
			} 
			return false;
		} else {
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_timer = 0.0f;
				return true;
			} 
			return false;
		}
	}
}
