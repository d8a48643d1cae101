/*
 * Moves a pooled effect object along a list of graph edges. Init places it at the first edge's
 * start. Each Update then advances an intended position along the current edge, eases the visible
 * transform toward it with a small wobble along the edge normal, and steps to the next edge near
 * each edge's end. After the last edge it waits for the trail to fade and clears it. A short timer
 * then spawns the optional on-destroy object and releases this object to the pool. Init must run
 * before Update, since Update indexes m_Path.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropletDrippingFX : MonoBehaviour
{

	List<TSGraphEdge> m_Path;
	int m_CurrentEdge;

	GameObject m_OnDestroy;

	bool m_DoneFlowing;
	float m_DestroyAt;

	Vector3 m_IntendedPosition;

	float m_OscillationOffset;

	float m_TrailTime;

	Transform m_destroySpawnTransform;

	float destroy_timer = -1;

	/// <summary>
	/// Saves the trail's configured time so Init can restore it after an earlier use of this pooled
	/// object set it negative.
	/// </summary>
	void Awake() {
		TrailRenderer trailRenderer = gameObject.GetComponent<TrailRenderer>();
		if (trailRenderer) {
			m_TrailTime = trailRenderer.time;
		}
	}

	public void Init(List<TSGraphEdge> path, GameObject onDestroy, Transform destroySpawnTransform)
	{
		m_Path = path;

		m_IntendedPosition = m_Path[0].GetStartNode().transform.position;
		transform.position = m_IntendedPosition;
		m_CurrentEdge = 0;

		m_destroySpawnTransform = destroySpawnTransform;

		m_OnDestroy = onDestroy;
		m_DoneFlowing = false;

		// A random phase in [0, 2π) keeps droplets spawned together from bobbing in step.
		m_OscillationOffset = Random.Range(0.0f, Mathf.PI * 2.0f);

		TrailRenderer trailRenderer = gameObject.GetComponent<TrailRenderer>();
		if (trailRenderer) {
			trailRenderer.time = m_TrailTime;
		}
		destroy_timer = -1;
	}

	void Update ()
	{
		// destroy_timer is -1 while flowing; a positive value means the trail was cleared and the
		// object waits 0.1 s before spawning its effect and returning to the pool.
		if (destroy_timer > 0) {
			destroy_timer -= Time.deltaTime;
			if (destroy_timer <= 0) {
				if (m_OnDestroy) {
					GameObject instance = ObjectPoolManager.Singleton.GetPoolInstance(m_OnDestroy);
					if (instance) {
						instance.transform.parent = this.transform.parent;
						instance.transform.position = m_destroySpawnTransform.position;

						Vector3 loc = instance.transform.position;
						loc.z = this.transform.position.z;
						instance.transform.position = loc;
					}
				}
				ObjectPoolManager.Singleton.ReleasePoolInstance(gameObject);
			}
			return;
		}

		if (GameEngine.Singleton.CurrentLevelData.IsOutsideCameraWideLODArea(transform.position.x)) {
			return;
		}

		// The clamp keeps the index valid once m_CurrentEdge reaches m_Path.Count at the end of
		// the path.
		TSGraphEdge edge = m_Path[Mathf.Min(m_Path.Count - 1, m_CurrentEdge)];


		float terrainBumpMaxDistance = 2.0f * GameEngine.Singleton.PixelsToWorldSpace;

		// Cosine at 30 rad/s plus the phase moves the target up to 2 pixels to either side along
		// the edge normal.
		float bumpAmount = Mathf.Cos((Time.time * 30.0f) + m_OscillationOffset);

		Vector3 offsetFromIdealCenter = bumpAmount * edge.Normal * terrainBumpMaxDistance;


		transform.position = Vector3.Lerp(transform.position, m_IntendedPosition + offsetFromIdealCenter, Time.deltaTime * 10.0f);
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(edge.Direction, -Camera.main.transform.forward),
			Time.deltaTime * 15.0f);

		if (m_DoneFlowing) {
			if (Time.time > m_DestroyAt) {
				TrailRenderer trailRenderer = gameObject.GetComponent<TrailRenderer>();
				if (trailRenderer) {
					// A negative trail time clears the trail.
					trailRenderer.time = -1.0f;
				}
				destroy_timer = 0.1f;
			}
			return;
		}

		
		float distanceThreshold = 3.0f * GameEngine.Singleton.PixelsToWorldSpace;

		FXPathEdge pathEdgeData = edge.GetComponent<FXPathEdge>();

		float desiredSpeed = 1.0f;
		if (pathEdgeData) {
			desiredSpeed = pathEdgeData.SpeedModifier;
		}

		float speedMultiplier = GameEngine.Singleton.PixelsToWorldSpace * 100.0f; // in pixels per second 

		m_IntendedPosition += edge.Direction * Time.deltaTime * speedMultiplier * desiredSpeed;

		Vector3 toNextPoint = m_IntendedPosition - edge.GetStartNode().transform.position;
		
		// Compares squared lengths: edge length² minus squared distance travelled from the edge
		// start, against threshold². For example, a 10-unit edge with 9 units travelled gives 100
		// − 81 = 19.
		if (edge.Magnitude * edge.Magnitude  - toNextPoint.sqrMagnitude <= distanceThreshold * distanceThreshold) {
			m_CurrentEdge++;


			if (m_CurrentEdge >= m_Path.Count) {
				m_DoneFlowing = true;

				TrailRenderer trailRenderer = GetComponent<TrailRenderer>();
				if (trailRenderer) {
					// Waiting for the trail's time lets the trail catch up before it is cleared.
					m_DestroyAt = Time.time + GetComponent<TrailRenderer>().time;
				} else {
					m_DestroyAt = Time.time;
				}

			} else {
				m_IntendedPosition = m_Path[m_CurrentEdge].GetStartNode().transform.position;
			}
		}
	}
}
