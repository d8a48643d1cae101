using UnityEngine;

/// <summary>
/// Moves the highlight to the nearest item in the left-stick direction; subclasses supply the
/// items, the current item and how selection is done.
/// </summary>
public class GamepadHighlighter : MonoBehaviour
{
	public UIItemClickSpoofer clickSpoofer;
	protected GameObject[] items;

	//find the items to loop through
	public GameObject items_root;
	
	//whether to use the active only list or to get all the children (mainly for the world map)
	public bool also_get_inactive_ui_items;

	protected float axis_pressed_thresh = 0.7f;	
	protected float time_pressed_between_spoofs = 0.1f;
	
	//determines movement type: true = using the stick angles as shown (allows for diagonal movement)
	//false = restricts movement to the vertical/horizontal cardinal directions
	public bool use_raw_stick_dir;
	public float selection_degree_threshold = 30;
	
	//items within 'selection_degree_threshold' of the direction always take priority
	//if nothing lies within it, the closest item within this wider angle is used instead
	public float selection_degree_threshold_wide = 45;
	
	public bool use_diagonal_stick_dir = true;
	
	private bool was_stick_pressed;
	private Vector2 last_stick_dir = Vector2.zero;
	private float any_pressed_timer;

	public bool IgnoreUIInputBlocked;
	
	protected virtual void UpdateClickSpooferUIItem() {}
	
	protected virtual void SelectItem(GameObject next_item) {	}
	
	protected virtual GameObject GetCurrentHighlightedItem()
	{
		return null;
	}
	
	protected virtual void OnEnable()
	{
	}
	
	protected virtual void Update()
	{
		if (!IgnoreUIInputBlocked && SpiderInputManager.Singleton.UIInputBlocked )
			return;

		Vector2 dir= SpiderInputManager.Singleton.GetActiveLeftStickDirection(false);
		
		// Squared magnitude, so 0.7 here is about 0.84 of full stick deflection.
		float stickratiodistance = Mathf.Abs(dir.x*dir.x)+Mathf.Abs(dir.y*dir.y);
		//check if the stick is currently past the pressed threshold (0.7)
		bool cur_pressed = stickratiodistance > axis_pressed_thresh;

		//if it's past the threshold now, but wasn't before, we'll want to check for a switch regardless
		//of the user's current cooldown between movements
		bool first_press = cur_pressed && !was_stick_pressed;
		was_stick_pressed = cur_pressed;
		
		any_pressed_timer -= tk2dUITime.deltaTime;
		
		// After a move, fresh presses are ignored for time_pressed_between_spoofs seconds.
		if (any_pressed_timer < 0)
		{
			if(first_press)
			{
				dir.Normalize();
				last_stick_dir=dir;
				
				//'wraps' to the nearest angle, based on the 4-way or 8-way movement angle threshold
				float unit_angle = use_diagonal_stick_dir ? 45 : 90;
				float radian_ang = unit_angle*Mathf.Deg2Rad;
				
				float curr_ang = Mathf.Atan2(dir.y, dir.x);
				Vector2 wrapped_dir;
				
				if(curr_ang%radian_ang!=0)
				{
					float wrapped_ang = (Mathf.Round(curr_ang/radian_ang))*radian_ang;
					wrapped_dir = new Vector2(Mathf.Cos(wrapped_ang), Mathf.Sin(wrapped_ang));
				}
				else
				{
					wrapped_dir = dir;
				}
				
				// The snapped direction is computed every time but used only when
				// use_raw_stick_dir is false.
				GameObject dir_item = use_raw_stick_dir ? FindItemInDirection(last_stick_dir) : FindItemInDirection(wrapped_dir); 
				
				if(dir_item)
				{
					SelectItem(dir_item);
					any_pressed_timer = time_pressed_between_spoofs;

				}
			}
		}	
	}

	/// <summary>
	/// Returns null when nothing is highlighted or no item lies within the wide angle.
	/// </summary>
	private GameObject FindItemInDirection(Vector2 direction)
	{
		GameObject cur_item = GetCurrentHighlightedItem();
		
		if(cur_item==null)
		{
			return null;
		}
		
		// Cosines, so a larger dot means a smaller angle: 30 degrees gives about 0.866, 45 about
		// 0.707.
		float ang_thresh_rad = Mathf.Cos (selection_degree_threshold*Mathf.Deg2Rad);
		float ang_thresh_wide_rad = Mathf.Cos(selection_degree_threshold_wide *Mathf.Deg2Rad);
		
		GameObject target_opt = null;
		GameObject target_opt_wide = null;
		float target_dist_tb = Mathf.Infinity;
		float target_dist_tb_wide = Mathf.Infinity;

		Vector2 cur_pos = new Vector2(cur_item.transform.position.x, cur_item.transform.position.y);
		
		direction.Normalize();

		foreach(GameObject item in items)
		{
			// Only items whose own active flag is set are considered.
			if(item==cur_item || !item.gameObject.activeSelf)
				continue;
		
			Vector2 item_pos = new Vector2(item.transform.position.x, item.transform.position.y);
			Vector2 to_item = item_pos - cur_pos;
			
			to_item.Normalize();
			float dot = Vector2.Dot(to_item, direction);
			// Squared 3D distance, enough for comparing which item is closer.
			float distance = (item.transform.position-cur_item.transform.position).sqrMagnitude;
			
			if(dot<ang_thresh_rad) 		//outside the narrower range: keep the closest one within the wider range
			{
				if(dot>=ang_thresh_wide_rad && distance < target_dist_tb_wide)
				{
					target_dist_tb_wide = distance;
					target_opt_wide = item;
				}
			}
			else if(distance < target_dist_tb) 		//within the narrower range: keep the closest one
			{
				target_dist_tb = distance;
				target_opt = item;
			}
		}
		
		// A narrow-cone item is always preferred, even when a wide-cone item is nearer.
		if(target_opt==null && target_opt_wide!=null)
		{
			return target_opt_wide;
		}
		return target_opt;
	}
}
