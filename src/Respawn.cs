using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registers respawn points and players in static lists and picks a spawn for a requester from the
/// other registered players near each point. Points with no other player inside their safety radius
/// are chosen at random; otherwise scored points are ranked and the highest score wins, and
/// GetSafeRespawnPoint falls back to a fixed position when no point exists.
/// </summary>
public class Respawn : MonoBehaviour {
	public bool m_showSafetyRadius;
	public float m_safetyRadius = 40.0f;
	public int m_team;
	
	private float m_safetyScore;
	
	public float safetyScore
	{
		get { return m_safetyScore; }
		set { m_safetyScore = value; }
	}
	
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy, so only points alive in the scene are considered.
	/// </summary>
	static List<Respawn> m_respawnPoints = new List<Respawn>();
	
	private static void ClearRespawnList() {
		m_respawnPoints.Clear();
	}
	
	public static Vector3 GetSafeRespawnPoint(PlayerCategory requester) {
	
		Respawn respawn = CalculateSafeRespawn(requester);
		if(respawn != null) {
			return respawn.transform.position;
		}
		
		return new Vector3(15.0f, 15.0f, 0.0f);
	}

	void Awake() {
		m_respawnPoints.Add (this);
	}
	
	void OnDestroy() {
		if(m_respawnPoints.Contains(this)) {
			m_respawnPoints.Remove(this);
		}
	}

	public static Respawn CalculateSafeRespawn(PlayerCategory player) {
	
		float accumulator = 0.0f;
		List<Respawn> possibleRespawns = new List<Respawn>();
		List<Respawn> lowRiskRespawn = new List<Respawn>();
		for(int i=0; i < m_respawnPoints.Count; i++) {
			accumulator = 0.0f;
			float counter = 0.0f;
			if(m_players.Count > 0) {
				for(int j=0;j < m_players.Count; j++) {
					if(player == m_players[j]) {
						continue; //Skip it's self
					}

					Vector3 dir = m_players[j].transform.position - m_respawnPoints[i].transform.position;
					// Distance as a fraction of the radius: with radius 40, a player 10 units away
					// gives 0.25; players at or beyond the radius, or exactly on the point, are
					// not counted.
					float val = dir.magnitude / m_respawnPoints[i].m_safetyRadius;
					
					if((val > 0.0f) && (val < 1.0f)) {
						counter++;
						accumulator += val;
					}
				}
			}
			if(counter > 0.1f) {
				// Divides by the count squared: players at 10 and 30 units give (0.25 + 0.75) / 4
				// = 0.25.
				accumulator /= (counter * counter); //Avg
				m_respawnPoints[i].safetyScore = accumulator;
				lowRiskRespawn.Add(m_respawnPoints[i]);
			} else {
				possibleRespawns.Add(m_respawnPoints[i]);
				continue;
			}
		}
		
		//if theres a list without <any> score add randomly
		if(possibleRespawns.Count > 0) {
			// A random pick among points with no nearby players. Range with ints excludes the
			// maximum, so the index stays in range.
			return possibleRespawns[Random.Range(0, possibleRespawns.Count)];
		} 
		//Otherwise sort spawn points based on score
		else if (lowRiskRespawn.Count > 0) 
		{
				//Sort based on score
				lowRiskRespawn.Sort(delegate(Respawn r1, Respawn r2) {
					return r1.safetyScore.CompareTo(r2.safetyScore);
				});
				// The sort is ascending, so the last element holds the highest score.
				return lowRiskRespawn[lowRiskRespawn.Count - 1];
		}
		
		return null;
	}

	public static List<PlayerCategory> m_players = new List<PlayerCategory>();
	
	public static void RegisterPlayer(PlayerCategory player) {
		m_players.Add(player);	
	}

	public static void UnRegisterPlayer(PlayerCategory player) {
		if(m_players.Contains(player)) {
			m_players.Remove(player);	
		}
	}
}
