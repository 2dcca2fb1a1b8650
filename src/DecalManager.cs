/*
 * Keeps one scene-wide instance that listens for the paint ball creation message. For each
 * reported hit point it emits one particle there with a random whole-degree rotation and records
 * it in m_splats. A later copy destroys its own GameObject in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalManager : MonoBehaviour 
{
	public static DecalManager Instance
	{
		get { return m_instance; }
	}
	
	private ParticleEmitter m_particleEmitter;
	private List<Particle> m_splats = new List<Particle>();
	private static DecalManager m_instance;

	public void Awake(){
		if(m_instance != null){
			Destroy(gameObject);
			return;
		}
		
		m_instance = this;
		m_particleEmitter = particleEmitter;

		Messenger.AddListener<Vector3,Vector3>("PaintBallManager:CreatePaintBall", CreateSplat);

	}

	public void OnApplicationQuit(){
		// Clearing the static here lets a later Awake register a new instance.
		m_instance = null;
	}

	public void CreateSplat(Vector3 position, Vector3 normal){
		Particle splat;
		splat = new Particle();
		splat.position = position;
		splat.rotation = Random.Range(0,360);
		m_splats.Add(splat);
		m_particleEmitter.Emit(splat.position, Vector3.zero, m_particleEmitter.minSize, m_particleEmitter.maxEnergy, Color.white, splat.rotation, 0f);
	}

	public void Initialize(){

	}
}
