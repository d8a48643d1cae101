using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the GameEngine object and keeps a fixed number of instances of each listed prefab.
/// GetPoolInstance hands out a free one (null once all are out), ReleasePoolInstance takes it back.
/// Free instances wait inactive under this object; one destroyed with a level is made anew.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
	[System.Serializable]
	public class Pool
	{
		public GameObject prefab;
		public int size = 10;
		public float lifetime = -1f;	// for callers that give none, e.g. an effect that can't put itself back
	}

	public Pool[] m_Pools = new Pool[0];

	private static ObjectPoolManager s_pSingleton = null;
	public static ObjectPoolManager Singleton { get { return s_pSingleton; } }

	private Dictionary<GameObject, GameObject[]> m_Instances = new Dictionary<GameObject, GameObject[]>();
	private Dictionary<GameObject, float> m_ReleaseTimes = new Dictionary<GameObject, float>();

	void Awake()
	{
		s_pSingleton = this;

		foreach (Pool pool in m_Pools)
		{
			GameObject[] instances = new GameObject[pool.size];
			for (int i = 0; i < instances.Length; i++)
			{
				instances[i] = MakeInstance(pool.prefab);
			}
			m_Instances[pool.prefab] = instances;
		}
	}

	GameObject MakeInstance(GameObject prefab)
	{
		GameObject instance = (GameObject)Instantiate(prefab);
		instance.SetActive(false);
		instance.transform.parent = transform;
		return instance;
	}

	public GameObject GetPoolInstance(GameObject prefab)
	{
		Pool pool = System.Array.Find(m_Pools, p => p.prefab == prefab);
		return GetPoolInstance(prefab, pool != null ? pool.lifetime : -1f);
	}

	/// <summary>
	/// A free instance of prefab, activated. With a lifetime above 0 it comes back by itself after
	/// that many seconds. Null when the prefab has no pool or all of its instances are out.
	/// </summary>
	public GameObject GetPoolInstance(GameObject prefab, float lifetime)
	{
		GameObject[] instances;
		if (!m_Instances.TryGetValue(prefab, out instances))
		{
			return null;
		}

		for (int i = 0; i < instances.Length; i++)
		{
			if (instances[i] == null)
			{
				instances[i] = MakeInstance(prefab);
			}
			if (!instances[i].activeSelf)
			{
				instances[i].SetActive(true);
				if (lifetime > 0f)
				{
					m_ReleaseTimes[instances[i]] = Time.time + lifetime;
				}
				return instances[i];
			}
		}
		return null;
	}

	public void ReleasePoolInstance(GameObject instance)
	{
		m_ReleaseTimes.Remove(instance);
		instance.SetActive(false);
		instance.transform.parent = transform;
	}

	void Update()
	{
		List<GameObject> due = new List<GameObject>();
		foreach (KeyValuePair<GameObject, float> release in m_ReleaseTimes)
		{
			if (Time.time >= release.Value)
			{
				due.Add(release.Key);
			}
		}

		foreach (GameObject instance in due)
		{
			// An instance destroyed with its level is only forgotten; GetPoolInstance replaces it.
			if (instance)
			{
				ReleasePoolInstance(instance);
			}
			else
			{
				m_ReleaseTimes.Remove(instance);
			}
		}
	}
}
