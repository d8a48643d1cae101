/*
 * Sizes its own 2D trigger from the parent arrow's teleport trigger box and reports spiders
 * entering and leaving it to that arrow.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelTransitionArrowAnimationTrigger2D : MonoBehaviour
{
	public LevelTransitionArrow parent;

	public float colliderScaleX = 1.5f;
	public float colliderScaleY = 1.5f;

	void Awake()
	{
		// Because of ExecuteInEditMode, this also runs in the editor.
		UpdateCollider();
	}
		
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Spider")
		{
			parent.AddSpiderInRegion(other.GetComponent<Spider>());
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if(other.tag == "Spider")
		{
			parent.RemoveSpiderInRegion(other.GetComponent<Spider>());
		}
	}

	void UpdateCollider()
	{
		if(parent == null)
		{
			parent = transform.parent.GetComponent<LevelTransitionArrow>();
		}

		if(TSMath.IsEqual(parent.transform.localScale, Vector3.one, 0.0001f) == false)
		{
			parent.transform.localScale = Vector3.one;
		}
		
		var sptrigger = parent.TeleportTrigger;
		
		if(sptrigger != null)
		{
			float width = 0, height = 0;

			// Currently only support BoxColliders.

			var boxcollider = sptrigger.GetComponent<BoxCollider>();
			if(boxcollider)
			{
				var scale = boxcollider.transform.localScale;
				// Non-unit scale is folded into the box size, and the scale is then reset to one.
				if(scale != Vector3.one)
				{
					boxcollider.size = new Vector3(boxcollider.size.x*scale.x, boxcollider.size.y*scale.y, boxcollider.size.z*scale.z);
					boxcollider.transform.localScale = Vector3.one;
				}

				width = boxcollider.bounds.size.x;
				height = boxcollider.bounds.size.y;
			}
			else
			{
				Debug.LogWarning("Only Boxcollider supported for TeleportSpiderTrigger child LevelTransitionArrowAnimation!!!");
				return;
			}
			
			if(width != 0 && height != 0)
			{
				var collider = GetComponent<Collider2D>();
				
				if(collider is BoxCollider2D)
				{
					var bc = collider as BoxCollider2D;
					// Width and height are scaled separately, e.g. 20 by 10 with both factors at
					// 1.5 gives 30 by 15.
					var size = new Vector2(width*colliderScaleX, height*colliderScaleY);
					if(TSMath.IsEqual(bc.size, size, 0.0001f) == false) bc.size = size;
				}
				else if(collider is CircleCollider2D)
				{
					var cc = collider as CircleCollider2D;
					// The radius is half the mean of width and height, scaled by colliderScaleX
					// only, e.g. (20+10)*0.25*1.5 = 11.25.
					var radius = (width+height)*0.5f*0.5f*colliderScaleX;
					
					if(Mathf.Abs(radius-cc.radius) > 0.0001f) cc.radius = radius;
				}
			}
		}
	}
}
