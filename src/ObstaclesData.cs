/*
 * Pools obstacle prefabs by type. Initialise creates a fixed count of each type from Resources
 * under one parent and lists them all as free. It gives every obstacle the shared material plus a
 * copy with reduced glow for transitions. AquireObstacle takes the first free obstacle of a type,
 * and ReleaseObstacle hides one and returns it to the free list. Each frame both materials are
 * tinted with the obstacle colour, so Initialise must run before the first Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstaclesData : MonoBehaviour
{
	public const int NUM_OBSTACLE_INSTANCES = 110;
	public const float DEFAULT_GLOW_AMOUNT = 0.8f;

	/// <summary>
	/// Pool sizes per prefab name; each key must name a prefab under Resources/Obstacles.
	/// </summary>
	Dictionary<string, int> m_obstacleTypeInitialisers = new Dictionary<string, int>{ {"BaseObstacle", NUM_OBSTACLE_INSTANCES}, {"TallObstacle", 2}, {"BridgeLeftObstacle", 2}, {"BridgeRightObstacle", 2} };
	Dictionary<string, List<Obstacle>> m_obstacles;
	Dictionary<string, List<Obstacle>> m_aquired = new Dictionary<string, List<Obstacle>>();
	Dictionary<string, List<Obstacle>> m_free = new Dictionary<string, List<Obstacle>>();

	ColourController m_colourController;
	Material m_obstacleMaterial;
	Material m_obstacleTransitionMaterial;
	float m_glowAmount = DEFAULT_GLOW_AMOUNT;

	public Material ObstacleMaterial
	{
		get { return m_obstacleMaterial; }
	}

	public float GlowAmount
	{
		get { return m_glowAmount; }
		// Only the shared material changes; the transition copy keeps its own glow of 0.2.
		set { m_glowAmount = value; m_obstacleMaterial.SetFloat("_Glow",m_glowAmount); }
	}

	public List<Obstacle> AquiredObstacles
	{
		// Builds a fresh list on every read, so changing it does not touch the pool.
		get { List<Obstacle> obstacles = new List<Obstacle>(); foreach(string key in m_aquired.Keys) { obstacles.AddRange(m_aquired[key]); } return obstacles; }
	}

	public void Initialise(TileController tileController, ColourController colourController)
	{
		m_obstacles = Load(new GameObject("Obstacles"), m_obstacleTypeInitialisers);

		foreach(string key in m_obstacles.Keys)
		{
			m_aquired.Add(key, new List<Obstacle>());
			m_free.Add(key, new List<Obstacle>());
			m_free[key].AddRange(m_obstacles[key]);
		}

		// The shared material comes from the Merged child of the first BaseObstacle instance, so
		// that type must load at least one instance.
		m_obstacleMaterial = m_obstacles["BaseObstacle"][0].gameObject.FindChild("Merged", false).GetComponent<Renderer>().sharedMaterial;
		m_obstacleTransitionMaterial = new Material(m_obstacleMaterial);
		m_obstacleTransitionMaterial.SetFloat("_Glow",0.2f);

		foreach(string key in m_obstacles.Keys)
		{
			foreach(Obstacle obstacle in m_obstacles[key])
			{
				obstacle.Initialise(tileController, m_obstacleMaterial, m_obstacleTransitionMaterial);
			}
		}

		m_colourController = colourController;
	}

	public Obstacle AquireObstacle(string obstacleName)
	{

		// An unknown name throws from the dictionary lookup; an exhausted type logs an error and
		// returns null, so callers must check.
		if (m_free[obstacleName].Count > 0)
		{
			Obstacle obstacle = m_free[obstacleName][0];
			m_aquired[obstacleName].Add(obstacle);
			m_free[obstacleName].Remove(obstacle);
			return obstacle;
		}
		else
		{
			DEBUG.ERROR("ObstaclesData::AquireObstacle:  No obstacles available");
			return null;
		}
	}

	public void ReleaseObstacle(Obstacle obstacle)
	{

		if(obstacle != null)
		{
			obstacle.Hide();
			
			// The list is picked by PreClonedName, which has to give the same key the obstacle was
			// loaded under.
			m_aquired[obstacle.gameObject.PreClonedName()].Remove(obstacle);
			m_free[obstacle.gameObject.PreClonedName()].Add(obstacle);
		}
	}

	void Update()
	{
		m_obstacleMaterial.SetColor("_Tint", m_colourController.ObstacleColour);
		m_obstacleTransitionMaterial.SetColor("_Tint", m_colourController.ObstacleColour);
	}

	Dictionary<string, List<Obstacle>> Load(GameObject parent, Dictionary<string, int> initialisers)
	{
		Dictionary<string, List<Obstacle>> obstacles = new Dictionary<string, List<Obstacle>>();

		foreach (string key in initialisers.Keys)
		{
			obstacles.Add(key, Load(key, initialisers[key], parent));
		}

		return obstacles;
	}

	List<Obstacle> Load(string obstacleName, int numInstances, GameObject parent)
	{
		UnityEngine.Object template = Resources.Load("Obstacles/" + obstacleName);

		List<Obstacle> obstacles = new List<Obstacle>();

		for (int i = 0; i < numInstances; ++i)
		{
			obstacles.Add(CreateObstacle(template, parent));
		}

		return obstacles;
	}

	Obstacle CreateObstacle(UnityEngine.Object template, GameObject parent)
	{
		GameObject instance = UnityEngine.Object.Instantiate(template) as GameObject;

		if(instance != null)
		{
			Obstacle obstacle = instance.GetComponent<Obstacle>();

			// A prefab without an Obstacle component logs an error and puts null into the pool.
			if (obstacle != null)
			{
				instance.transform.parent = parent.transform;
				return obstacle;
			}
			else
			{
				DEBUG.ERROR("no track obstacle script on prefab");
			}
		}

		return null;
	}
}
