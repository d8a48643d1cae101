/*
 * In play mode only, puts actualMesh on the mesh filter, applies colors as its vertex colors when
 * their count matches the vertex count, and then removes this component.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[ExecuteInEditMode]
public class SetMeshVertexTintColor : MonoBehaviour 
{
    public Color[] colors;
    
    private Mesh mesh;
    
    public Mesh actualMesh;
    
    void Awake()
    {
        if(Application.isPlaying)
        {
            GetComponent<MeshFilter>().sharedMesh = actualMesh;
            
            mesh = GetComponent<MeshFilter>().mesh;
            
            if(colors.Length != mesh.vertices.Length)
            {
                Debug.LogWarning("SetMeshVertexTintColor -- colors not set up correctly!");
            }
            else
            {
                mesh.colors = colors;
            }
            
            // Removed after the one-time setup; in edit mode the component stays and does nothing.
            Destroy(this);
        }
    }
}
