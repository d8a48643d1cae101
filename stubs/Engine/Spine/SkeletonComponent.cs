// Stand-in for spine-unity's SkeletonComponent (outside code): the MonoBehaviour that owns a Spine skeleton made from
// skeletonDataAsset (the placeholder data have no skins to put on for initialSkinName). Awake and each Update
// (re)initialize it when the asset or skin name has changed since the last Initialize, then Update calls
// UpdateSkeleton(Time.deltaTime). No mesh is built: forceUpdateNormals is only cleared once the frame's update is done.
using System;
using Spine;
using UnityEngine;

public class SkeletonComponent : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;
    public float timeScale = 1f;
    public bool forceUpdateNormals;
    [NonSerialized] public Skeleton skeleton;
    [NonSerialized] SkeletonDataAsset m_InitializedAsset;
    [NonSerialized] string m_InitializedSkinName;

    public bool Initialized
    {
        get
        {
            return skeleton != null && ReferenceEquals(m_InitializedAsset, skeletonDataAsset)
                && m_InitializedSkinName == initialSkinName;
        }
    }

    public virtual void Awake()
    {
        if (skeletonDataAsset != null)
        {
            Initialize();
        }
    }

    public virtual void Initialize()
    {
        if (Initialized)
        {
            return;
        }
        skeleton = null;
        m_InitializedAsset = skeletonDataAsset;
        m_InitializedSkinName = initialSkinName;
        if (skeletonDataAsset == null)
        {
            return;
        }
        skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData());
    }

    public virtual void UpdateSkeleton(float deltaTime)
    {
        skeleton.Update(deltaTime);
        skeleton.UpdateWorldTransform();
    }

    public virtual void Update()
    {
        if (skeletonDataAsset == null)
        {
            return;
        }
        if (!Initialized)
        {
            Initialize();
        }
        UpdateSkeleton(Time.deltaTime);
        forceUpdateNormals = false;
    }
}
