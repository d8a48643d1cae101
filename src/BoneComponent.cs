using UnityEngine;
using Spine;

/// <summary>
/// Add this component to a bone on a SkeletonComponent.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Spine/BoneComponent")]
public class BoneComponent : MonoBehaviour {
	public SkeletonComponent skeletonComponent;
	public Bone bone;
	public string boneName;

	public void LateUpdate () {
		if (skeletonComponent == null) return;

		// Find the bone.
		if (bone == null) {
			if (boneName == null) return;
			// Looked up once and cached; while the name is not found, this logs and retries every
			// frame.
			bone = skeletonComponent.skeleton.FindBone(boneName);
			if (bone == null) {
				Debug.Log("Bone not found: " + boneName, this);
				return;
			}
		}

		// Attempt to simluate a skeleton space transform for a Unity MonoBehaviour.
		if (transform.parent == skeletonComponent.transform) {
			// A direct child of the skeleton already lives in skeleton space, so bone coordinates
			// go straight into the local position and z is kept.
			transform.localPosition = new Vector3(bone.worldX, bone.worldY, transform.localPosition.z);
			Vector3 eulerAngles = transform.localRotation.eulerAngles;
			transform.localRotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, bone.worldRotation);
		} else {
			// Otherwise bone coordinates are mapped through the skeleton transform, and the
			// skeleton's z rotation is added to the bone's.
			transform.position = skeletonComponent.transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, transform.position.z));
			Vector3 eulerAngles = skeletonComponent.transform.rotation.eulerAngles;
			transform.rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, skeletonComponent.transform.rotation.eulerAngles.z + bone.worldRotation);
		}
	}
}
