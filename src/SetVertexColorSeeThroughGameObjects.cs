using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lowers vertex alpha near insects and spiders so they show through this sprite's mesh.
/// </summary>
public class SetVertexColorSeeThroughGameObjects : MonoBehaviour
{
    /// <summary>
    /// Vertices are bucketed into 32-unit grid cells keyed by [x][y].
    /// </summary>
    private const int DICING_SIZE = 32;
    private const float DICING_SIZE_INV = 1f/32f;
    public tk2dCamera uiCamera;
    public Dictionary<int, Dictionary<int, List<int>>> meshPointsToMeshIndex;
    
    private Vector2[] screenSpaceMeshPoints;
    
    private tk2dSprite sprite;
    
    private Color32[] originalMeshColors;

    /// <summary>
    /// Radius of the fade in grid cells; 3 means 96 units.
    /// </summary>
    private int distanceOutward = 3; // In dicing units

    
	// Use this for initialization
	void Start () 
    {
        sprite = GetComponent<tk2dSprite>();
        
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        
        screenSpaceMeshPoints = new Vector2[mesh.vertexCount];
        meshPointsToMeshIndex = new Dictionary<int, Dictionary<int, List<int>>>();
        
        for (int i = 0; i < mesh.vertexCount; ++i)
        {
            // Positions are captured once at Start, so moving this object afterwards makes the
            // buckets stale.
            screenSpaceMeshPoints[i] = gameObject.transform.TransformPoint(mesh.vertices[i]);
            
            Vector2 worldPos = gameObject.transform.TransformPoint(mesh.vertices[i]);
            
            // Cells are keyed with RoundToInt, matching the lookups in LateUpdate.
            int x = Mathf.RoundToInt(worldPos.x * DICING_SIZE_INV);
            int y = Mathf.RoundToInt(worldPos.y * DICING_SIZE_INV);
            
            if (!meshPointsToMeshIndex.ContainsKey(x))
                meshPointsToMeshIndex.Add(x, new Dictionary<int, List<int>>());
                
            if (!meshPointsToMeshIndex[x].ContainsKey(y))
                meshPointsToMeshIndex[x].Add(y, new List<int>());
            
            meshPointsToMeshIndex[x][y].Add(i);
        }
        
        originalMeshColors = new Color32[screenSpaceMeshPoints.Length];
        
        for(int i = 0; i < mesh.vertexCount; ++i)
        {
            // Every vertex starts from white at full alpha.
            originalMeshColors[i] = Color.white;
        }
	}
	
	// LateUpdate is used when the final positions are calculated
	void LateUpdate () 
    {
        // If we're on a low performance device, just exit (this effect requires dynamic mesh color changing)
        if (PerformanceManager.Singleton.IsLowPerformanceDevice())
        {
            return;
        }
        
        // This is a bad fix for the Texture Memory Profiler causing these colors to freeze
        if (InGameTextureMemoryProfiler.s_bActive)
        {
            return;
        }

            
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        
        // Find all nodes that should be culled
        GamePlaneManager gpm = GameEngine.Singleton.GetComponent<GamePlaneManager>();
        List<GameObject2D> gObjectList = new List<GameObject2D>();
        
        gObjectList.AddRange(gpm.CurrentGamePlane.m_Insects);
        
        for (int i = 0; i < GameEngine.Singleton.CurrentLevelData.AllSpiders.Count; ++i)
        {
           gObjectList.Add(GameEngine.Singleton.CurrentLevelData.AllSpiders[i]);
        }
        
        // Fake hacked off alpha blend
        System.Array.Copy(originalMeshColors,sprite.meshColors,originalMeshColors.Length);
        
        // A circular neighbourhood: cells whose squared offset is greater than 9 are skipped.
        int distanceOutwardSq = distanceOutward*distanceOutward;

        // A cell at the full radius of 3 cells gets alpha 255, and the object's own cell gets near
        // 0.
        float colorDistanceMult = 1f/distanceOutward;
        
        foreach (GameObject2D gObject in gObjectList)
        {
            if (gObject)
            {
                Vector2 camSpace = uiCamera.WorldToCameraSpace(gObject.transform.position);
                int x = Mathf.RoundToInt(camSpace.x * DICING_SIZE_INV);
                int y = Mathf.RoundToInt(camSpace.y * DICING_SIZE_INV);
                
                // Get all points located within the nearby points in the mesh
                
                // Loop over dicing squares
                for (int i = -distanceOutward; i <= distanceOutward; ++i)
                {
                    for (int j = -distanceOutward; j <= distanceOutward; ++j)
                    {
                        float distanceSq = i*i + j*j;
                        
                        // If the square is outside our range don't even go into it
                        if (distanceSq > distanceOutwardSq)
                        {
                            continue;
                        }
                        
                        // Calculate the corrected i,j for the dicing square
                        int realI = i + x;
                        int realJ = j + y;
                        
                        // Make sure that there are points within the square
                        if (!meshPointsToMeshIndex.ContainsKey(realI) || !meshPointsToMeshIndex[realI].ContainsKey(realJ))
                            continue;
                        
                        // Fade the alpha by the distance from the object to the dicing square
                        
                        Vector2 objectPosition = camSpace * DICING_SIZE_INV;
                        
                        float distanceToPoint = (objectPosition - new Vector2(realI, realJ)).magnitude;
                        
                        // Example: a distance of 1.5 cells gives 1.5 × (1/3) × 255, which is about
                        // 127.
                        int colorVal = (int)Mathf.Clamp(distanceToPoint*colorDistanceMult*255f, 0, 255);

                        
                        foreach (int meshIndex in meshPointsToMeshIndex[realI][realJ])
                        {
                            // Min keeps the lowest alpha when several objects overlap the same
                            // vertex.
                            sprite.meshColors[meshIndex].a = (byte)Mathf.Min(colorVal, sprite.meshColors[meshIndex].a);
                        }
                    }
                }
            }
        }
        
        // meshColors is reset from the originals each frame before fading, so alpha recovers once
        // objects move away.
        mesh.colors32 = sprite.meshColors;
	}
}
