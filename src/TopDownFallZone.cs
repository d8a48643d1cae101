using UnityEngine;

/// <summary>
/// Marks an area of a top-down GamePlane where the spider falls; listed in GamePlane.FallZones. A spider crawling
/// onto its trigger falls to its death; one jumping passes over it.
/// </summary>
public class TopDownFallZone : MonoBehaviour
{
	void OnTriggerStay2D( Collider2D other )
	{
		Spider spider = other.GetComponent<Spider>();
		if( spider != null && spider.IsTopDown() && !spider.IsTopDownJumping )
			spider.Die( Spider.DamageType.FALLING );
	}
}
