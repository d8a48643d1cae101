// Stand-in for spine-unity's SkeletonDataAsset (outside code): the skeleton art asset, here a blank placeholder with
// a name whose SkeletonData answers every animation and bone name (see Spine.SkeletonData).
using System;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
    [NonSerialized] SkeletonData m_SkeletonData;
    [NonSerialized] AnimationStateData m_StateData;

    public SkeletonData GetSkeletonData()
    {
        if (m_SkeletonData == null)
        {
            m_SkeletonData = new SkeletonData();
        }
        return m_SkeletonData;
    }

    public AnimationStateData GetAnimationStateData()
    {
        if (m_StateData == null)
        {
            m_StateData = new AnimationStateData(GetSkeletonData());
        }
        return m_StateData;
    }
}
