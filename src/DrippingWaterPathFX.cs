using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// DrippingWaterPathFX is used to describe a water drip spawn path
/// </summary>
public class DrippingWaterPathFX : MonoBehaviour
{
	// drip effects variables
	public TSGraphNode startNode;
	public TSGraphNode endNode;
	
	public float dropRate = 1.0f;
	public GameObject drop;
	public GameObject objectOnDestroy;
	public Transform dropSpawnLocationOverride; // a default overriding drop spawn location if the end graph node is the desired spawn location
	public bool DestroyOnLowPerformanceDevices = false;

	// internal drip effect varaibles
	private List<TSGraphEdge> m_Path;
	private float m_NextDropTime;
    private GamePlane m_GamePlane;

	//----------------------------------------
	// Start
	//----------------------------------------
	void Start () {
		// Removes the whole GameObject at the end of the frame and stops Update now, before any path or pool work, so
		// no drops ever spawn.
		if(DestroyOnLowPerformanceDevices && PerformanceManager.Singleton.IsLowPerformanceDevice()) {
			Destroy(this.gameObject);
			enabled = false;
			return;
		}
		
		// create a path based on the start and end nodes
		m_Path = TSPathfinding.GetShortestPath(startNode, endNode);
		
		// randomize the next drop time
		m_NextDropTime = Time.time + UnityEngine.Random.Range(0f, 1f / dropRate);

        // Lookup our GamePlane
        LookupGamePlane();
	}

    //----------------------------------------
    // LookupGamePlane
    // Find the GamePlane this particle effect resides on
    //----------------------------------------
    private void LookupGamePlane() {
        GamePlaneManager planeManager = GameEngine.Singleton.gameObject.GetComponent<GamePlaneManager>();
        // Tries the end node, then the start node, then this transform. The first position that
        // falls on a plane wins.
        if (endNode != null)
            m_GamePlane = planeManager.GetPlaneByWorldLocation(endNode.transform.position);
        if (m_GamePlane == null && startNode != null)
            m_GamePlane = planeManager.GetPlaneByWorldLocation(startNode.transform.position);
        if (m_GamePlane == null)
            m_GamePlane = planeManager.GetPlaneByWorldLocation(transform.position);
        if (m_GamePlane == null) {
            Debug.LogWarning("DrippingWaterPathFX can't find itself a GamePlane...  is it outside the world?", gameObject);
        }
    }

	//----------------------------------------
	// Update
	//----------------------------------------
    void Update() {
        // A known plane that is inactive stops all spawning. With no plane found, dripping goes
        // on.
        if (m_GamePlane != null && !m_GamePlane.gameObject.activeSelf)
            return;
        
        // Pushing the deadline forward by the frame time freezes the countdown while off-screen,
        // so no drop spawns there.
        if (GameEngine.Singleton.CurrentLevelData.IsOutsideCameraWideLODArea(transform.position.x)) { // if the effect is outside the camera area, don't spawn or render the droplets
            m_NextDropTime += Time.deltaTime;
        }
		
		if (Time.time > m_NextDropTime) {
			// randomize the next drop time
			m_NextDropTime = Time.time + UnityEngine.Random.Range(((1f / dropRate) * 0.5f), ((1f / dropRate) * 2f));
			
			// grab a drip instance
			if (drop) {
				GameObject go = ObjectPoolManager.Singleton.GetPoolInstance(drop, -1f);
				if(go != null) {
					DropletDrippingFX dropInstance = go.GetComponent<DropletDrippingFX>();
					if (dropSpawnLocationOverride != null)  // if we have a drop spawn override, use it
						dropInstance.Init(m_Path, objectOnDestroy, dropSpawnLocationOverride);
					else dropInstance.Init(m_Path, objectOnDestroy, endNode.transform);
					
					dropInstance.transform.parent = this.transform;
					Vector3 pos = dropInstance.transform.position;
					// Keeps the droplet on this effect's depth layer whatever z the pooled
					// instance had.
					pos.z = transform.position.z;
					dropInstance.transform.position = pos;
				} else if(Application.isEditor) {
					Debug.LogWarning("Could not create instance of emission, increase pool size for prefab "+drop+" in GameEngine");
				}
			}
		}
	}
}
