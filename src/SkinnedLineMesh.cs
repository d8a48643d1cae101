using UnityEngine;

/// <summary>
/// A LineMesh driven by bones through a SkinnedMeshRenderer.
/// </summary>
public class SkinnedLineMesh : LineMesh
{
    private SkinnedMeshRenderer skinnedRenderer;

    /// <summary>
    /// Sets up the mesh to use skinning instead of the regular renderer
    /// </summary>
    public void SetBonesAndWeightsByDistance(Transform[] bones)
    {
        // Set up bind pose matrices
        Matrix4x4[] bindPoses = new Matrix4x4[bones.Length];
        
        // Set up bone weights
        BoneWeight[] weights = new BoneWeight[mesh.vertexCount];
        
        // Assign weights by distance
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            float lowestDistance = float.PositiveInfinity;
            int lowestDistanceBone = -1;
            
            for (int j = 1; j < bones.Length; j++)
            {
                // Compares squared distances against bone local positions, so bones are assumed to
                // be children of this transform.
                float currDistance = (bones[j].localPosition - mesh.vertices[i]).sqrMagnitude;
                if (currDistance < lowestDistance)
                {
                    lowestDistance = currDistance;
                    lowestDistanceBone = j;
                }
            }
            
            // Only two bones are allowed, so just take distance from the origin (bone 0)
            float bone0Distance = (bones[0].localPosition - mesh.vertices[i]).sqrMagnitude;
            
            float totalDistance = lowestDistance+bone0Distance;
            
            // If the origin is lower then set it to bone 0
            if (bone0Distance < lowestDistance)
            {
                weights[i].boneIndex0 = 0;
                // Example: squared distances 1 and 3 (total 4) give weights 0.75 and 0.25. The two
                // weights always sum to 1, and the nearer bone gets the larger one.
                weights[i].weight0 = 1.0f - ((float)bone0Distance/(float)totalDistance);
                weights[i].boneIndex1 = lowestDistanceBone;
                weights[i].weight1 = 1.0f - ((float)lowestDistance/(float)totalDistance);
            }
            // Otherwise set the lowest distance bone to bone 0
            else
            {
                weights[i].boneIndex1 = 0;
                weights[i].weight1 = 1.0f - ((float)bone0Distance/(float)totalDistance);
                weights[i].boneIndex0 = lowestDistanceBone;
                weights[i].weight0 = 1.0f - ((float)lowestDistance/(float)totalDistance);
            }
        }
        
        mesh.boneWeights = weights;
        
        for (int i = 0; i < bones.Length; i++)
        {
            // Maps mesh space into each bone's space at its current pose.
            bindPoses[i] = bones[i].worldToLocalMatrix * transform.localToWorldMatrix;
        }

        mesh.bindposes = bindPoses;


        // The renderer swap happens only once; later calls just replace the bones.
        if (skinnedRenderer == null)
        {
            skinnedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
            skinnedRenderer.rootBone = transform;
            skinnedRenderer.sharedMesh = mesh;
            // Read before the MeshRenderer is destroyed.
            skinnedRenderer.sharedMaterial = renderer.sharedMaterial;
            Destroy(GetComponent<MeshRenderer>());
            Destroy(GetComponent<MeshFilter>());
        }
        skinnedRenderer.bones = bones;
    }
}
