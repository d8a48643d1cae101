/*
 * Stretches this object's tk2d sprite over the combined renderer bounds of the active toggle
 * buttons in a button group, then moves it to their position. OnEnable caches the sprite and calls
 * Refresh. Refresh merges each button's box, which GetTotalBounds builds in the shared totalBounds
 * field through the recursive AddChildrenToBounds.
 */
using UnityEngine;

public class AutoSizeShadow : MonoBehaviour {
	public tk2dUIToggleButtonGroup levelButtonsRoot;
	
	private tk2dSprite shadowSprite;
	
	//to use with GetTotalBounds();
	private Bounds totalBounds; 
	
	private void OnEnable()
	{
		if(shadowSprite == null)
			shadowSprite = GetComponent<tk2dSprite>();

		Refresh();
	}
	
	public void Refresh()
	{
		// Starting from the extreme float values lets the first active button set both corners,
		// and z stays 0. If no button is active, the sprite is reshaped with these extremes
		// unchanged.
		Vector3 minBounds = new Vector3(float.MaxValue, float.MaxValue, 0);
		Vector3 maxBounds = new Vector3(float.MinValue, float.MinValue, 0);
		Vector3 position = Vector3.zero;
		
		tk2dUIToggleButton[] tb = levelButtonsRoot.ToggleBtns;

		foreach (tk2dUIToggleButton button in tb)
		{
			if(button != null && button.gameObject.activeSelf)
			{
				Bounds bnd = GetTotalBounds(button.transform);
				
				if(bnd.min.x < minBounds.x)
					minBounds.x = bnd.min.x;
				if(bnd.min.y < minBounds.y)
					minBounds.y = bnd.min.y;
				
				if(bnd.max.x > maxBounds.x)
					maxBounds.x = bnd.max.x;
				if(bnd.max.y > maxBounds.y)
					maxBounds.y = bnd.max.y;
				
				// y ends as the last active button's y. x takes the first nonzero x among active
				// buttons, or 0 if there is none.
				position.y = button.transform.position.y;
				if(position.x == 0)
					position.x = button.transform.position.x;
			}
		}

		shadowSprite.ReshapeBounds(minBounds,maxBounds);

		this.transform.position = position;
	}
	
	private Bounds GetTotalBounds(Transform gameObject)
	{
		// The box starts from the root's own renderer, or else from the first renderer found below
		// it. The children's corners are then added recursively.
		totalBounds = new Bounds();
		
		if(gameObject.GetComponent<Renderer>())
			totalBounds = gameObject.GetComponent<Renderer>().bounds;
		
		else
			totalBounds = gameObject.GetComponentInChildren<Renderer>().bounds;
		
		AddChildrenToBounds(gameObject);
		
		return totalBounds;
	}
	
	private void AddChildrenToBounds(Transform child)
	{
		foreach (Transform ch in child) 
		{
			if(ch.GetComponent<Renderer>())
			{
				// Adding both corners grows the box until it contains the child's whole bounds.
				totalBounds.Encapsulate(ch.GetComponent<Renderer>().bounds.min);
				totalBounds.Encapsulate(ch.GetComponent<Renderer>().bounds.max);
			}
			AddChildrenToBounds(ch);
		}
	}
}
