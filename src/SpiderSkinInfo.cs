using UnityEngine;

/// <summary>
/// One spider skin: its id and unlock flags, the skin names inside its side and top skeletons,
/// and those skeleton assets, loaded from Resources when first asked for and let go by
/// ReleaseAssets.
/// </summary>
[System.Serializable]
public class SpiderSkinInfo
{
  public SpiderSkinID skin_id;
  public bool unlocked;
  public bool unlocked_by_default;
  public string side_skin_name;
  public string top_skin_name;
  public string side_skel_asset_path;
  public string top_skel_asset_path;

  private SkeletonDataAsset m_SideAsset;
  private SkeletonDataAsset m_TopAsset;

  public SkeletonDataAsset GetSkelAsset_Side()
  {
    if (m_SideAsset == null)
    {
      m_SideAsset = Resources.Load<SkeletonDataAsset>(side_skel_asset_path);
    }
    return m_SideAsset;
  }

  public SkeletonDataAsset GetSkelAsset_Top()
  {
    if (m_TopAsset == null)
    {
      m_TopAsset = Resources.Load<SkeletonDataAsset>(top_skel_asset_path);
    }
    return m_TopAsset;
  }

  public void ReleaseAssets()
  {
    m_SideAsset = null;
    m_TopAsset = null;
  }
}
