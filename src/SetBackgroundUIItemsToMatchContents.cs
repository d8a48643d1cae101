using UnityEngine;

/// <summary>
/// Stretches the background sprites over the shown UI contents and answers the contents' bounds.
/// Renderers on objects marked UIIgnoreForBoundsCalculations are left out.
/// </summary>
public class SetBackgroundUIItemsToMatchContents : MonoBehaviour
{
    public Transform contents_root;
    public tk2dSprite[] background_items;

    private void OnEnable()
    {
        Bounds bounds = GetBounds();
        foreach (tk2dSprite item in background_items)
        {
            // A sprite is sized by its scale, so the scale becomes the contents' size.
            item.scale = new Vector3(bounds.size.x, bounds.size.y, item.scale.z);
            item.transform.position = new Vector3(bounds.center.x, bounds.center.y, item.transform.position.z);
        }
    }

    public Bounds GetBounds()
    {
        Bounds bounds = new Bounds(contents_root.position, Vector3.zero);
        bool bFirst = true;
        // Only active contents count, so hidden options do not widen the background.
        foreach (Renderer r in contents_root.GetComponentsInChildren<Renderer>())
        {
            if (r.GetComponent<UIIgnoreForBoundsCalculations>())
            {
                continue;
            }
            if (bFirst)
            {
                bounds = r.bounds;
                bFirst = false;
            }
            else
            {
                bounds.Encapsulate(r.bounds);
            }
        }
        return bounds;
    }
}
