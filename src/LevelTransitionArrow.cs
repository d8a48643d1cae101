/*
 * Eases an arrow between two rotations: toward the end rotation while any spider is in its region,
 * and back to the start rotation otherwise. The rotations come from the compass and transition
 * directions of the parent TeleportSpiderTrigger and its destination, or from an override
 * transform. Trigger components report spiders through AddSpiderInRegion and RemoveSpiderInRegion.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelTransitionArrow : MonoBehaviour
{
	/// <summary>
	/// Targets the arrow rotator eases toward: the start rotation while the region is empty, the
	/// end rotation while at least one spider is inside; UpdateRotations sets them once, from
	/// Start.
	/// </summary>
	Quaternion startRotation;
	Quaternion endRotation;

	public GameObject arrow_rotator;

	public GameObject rotationTransformOverride;
	public bool overrideDoNotTranslate;

	/// <summary>
	/// Being a set, adding a spider twice or removing one that is absent leaves the count
	/// unchanged.
	/// </summary>
	private HashSet<Spider> spidersInsideAnimationTrigger = new HashSet<Spider>();

	private TeleportSpiderTrigger teleportTrigger;
	public TeleportSpiderTrigger TeleportTrigger
	{
		get
		{
			// Looked up again on every read; with no parent, the value cached earlier is kept and
			// returned.
			if(transform.parent != null) teleportTrigger = transform.parent.GetComponent<TeleportSpiderTrigger>();
			return teleportTrigger;
		}
	}

	public void AddSpiderInRegion(Spider spider)
	{
		spidersInsideAnimationTrigger.Add(spider);
	}

	public void RemoveSpiderInRegion(Spider spider)
	{
		spidersInsideAnimationTrigger.Remove(spider);
	}

	Quaternion initialRotation;
	Quaternion targetRotation;
	Vector3 startLocalPosition;

	void Start()
	{
		UpdateRotations();
	}

	void UpdateRotations()
	{
		if(TeleportTrigger == null || teleportTrigger.m_AssociatedPlane == null)
		{
			// Without a trigger or a plane, the rotations are set only when an override exists;
			// otherwise both keep their default values.
			if(rotationTransformOverride)
			{
				startRotation = arrow_rotator.transform.localRotation;
				endRotation = rotationTransformOverride.transform.localRotation;
			}

			return;
		}

		var startDirection = teleportTrigger.m_AssociatedPlane.compass_direction;
		
		var startTransitionDirection = TransitionDirection.NONE;
		var endDirection = startDirection;
		
		if(teleportTrigger.m_DestinationTrigger != null)
		{
			startTransitionDirection = teleportTrigger.m_DestinationTrigger.m_TransitionDirection;

			if(teleportTrigger.m_DestinationTrigger.m_AssociatedPlane != null)
				endDirection = teleportTrigger.m_DestinationTrigger.m_AssociatedPlane.compass_direction;
		}
		
		// This trigger's transition direction is passed as the start transition, and the
		// destination's as the end transition.
		GetRotationsFromDirections(startDirection, endDirection, teleportTrigger.m_TransitionDirection, startTransitionDirection, out startRotation, out endRotation);

		if(rotationTransformOverride != null)
		{
			endRotation = rotationTransformOverride.transform.localRotation;
		}
	}

	void Update()
	{
		if(Application.isPlaying)
		{
			if(spidersInsideAnimationTrigger.Count>0)
				arrow_rotator.transform.localRotation = Quaternion.Lerp(arrow_rotator.transform.localRotation, endRotation, Time.deltaTime * Time.timeScale * 6);
			else
				arrow_rotator.transform.localRotation = Quaternion.Lerp(arrow_rotator.transform.localRotation, startRotation, Time.deltaTime * Time.timeScale * 6);
			
			// Sliding applies only when the start and end rotations point the same way, where
			// rotating alone would show no motion.
			if(overrideDoNotTranslate == false && Mathf.Abs(Vector3.Angle((startRotation*Vector3.right), (endRotation*Vector3.right))) < 0.0001f)
			{
				
				if(spidersInsideAnimationTrigger.Count>0)
				{
					// Eases toward 40 units along the rotator's right axis while a spider is
					// inside, and back to zero once the region empties.
					arrow_rotator.transform.localPosition = Vector3.Lerp(arrow_rotator.transform.localPosition, arrow_rotator.transform.right*40, Time.deltaTime * Time.timeScale * 6);
				}
				else
					arrow_rotator.transform.localPosition = Vector3.Lerp(arrow_rotator.transform.localPosition, Vector3.zero, Time.deltaTime * Time.timeScale * 6);
			}
		}
	}
	
	static Vector3 CompassDirectionToVector3(CompassDirection direction)
	{
		switch(direction)
		{
		case CompassDirection.NORTH:
			return Vector3.forward;
		case CompassDirection.SOUTH:
			return Vector3.back;
		case CompassDirection.EAST:
			return Vector3.right;
		case CompassDirection.WEST:
			return Vector3.left;
		case CompassDirection.CEILING:
			return Vector3.down;
		case CompassDirection.FLOOR:
			return Vector3.up;
		}
		
		Debug.LogError(direction + " not supported!");
		return Vector3.one;
	}

	static Vector2 CompassDirectionToVector2(TransitionDirection direction)
	{
		switch(direction)
		{
		case TransitionDirection.UP:
			return Vector2.up;
		case TransitionDirection.DOWN:
			return -Vector2.up;
		case TransitionDirection.LEFT:
			return -Vector2.right;
		case TransitionDirection.RIGHT:
			return Vector2.right;
		case TransitionDirection.NONE:
			return Vector2.zero;
		}
		
		Debug.LogError(direction + " not supported!");
		return Vector2.one;
	}
	
	/// <summary>
	/// Builds the start rotation as a roll about the forward axis, chosen by the start transition.
	/// The end rotation applies that roll, then turns the start plane's axis onto the end plane's
	/// axis, which may be negated. For example, EAST to EAST with RIGHT on both sides gives a dot
	/// of 1, so the target becomes left and the result is a 180 degree turn.
	/// </summary>
	public static void GetRotationsFromDirections(CompassDirection startDirection, CompassDirection endDirection, 
	                                              TransitionDirection startTransitionDirection, TransitionDirection endTransitionDirection,
	                                              out Quaternion rotationA, out Quaternion rotationB)
	{
		Vector3 a = CompassDirectionToVector3(startDirection);
		Vector3 b = CompassDirectionToVector3(endDirection);

		Vector2 c = CompassDirectionToVector2(startTransitionDirection);
		Vector2 d = CompassDirectionToVector2(endTransitionDirection);

		// from
		rotationA = Quaternion.identity;
		switch(startTransitionDirection)
		{
		case TransitionDirection.RIGHT:
			rotationA = Quaternion.AngleAxis(0,Vector3.forward );
			break;
		case TransitionDirection.LEFT:
			rotationA = Quaternion.AngleAxis(180,Vector3.forward );
			break;
		case TransitionDirection.UP:
			rotationA = Quaternion.AngleAxis(90,Vector3.forward );
			break;
		case TransitionDirection.DOWN:
			rotationA = Quaternion.AngleAxis(-90,Vector3.forward );
			break;
		}

		// "b" /////
		if(Vector2.Dot(c, d) > 0.0001f)
		{
			b *= -1;
		}
		
		// A second flip for floor cases; when both conditions apply, the two flips cancel.
		if(((endDirection == CompassDirection.FLOOR) && startTransitionDirection == TransitionDirection.NONE) 
		   || (startDirection == CompassDirection.FLOOR && endTransitionDirection == TransitionDirection.NONE)) // e.g. is going from something to the floor, or from the floor to something
		{
			b *= -1;
		}
		
		rotationB = Quaternion.FromToRotation(a, b);

		// weird flipping on floor/wall edge case //
		if(startDirection == CompassDirection.FLOOR || startDirection == CompassDirection.CEILING)
		{
			if(startTransitionDirection == TransitionDirection.LEFT || startTransitionDirection == TransitionDirection.RIGHT)
			{
				rotationB = rotationB * Quaternion.Euler(0,-90,-90);
			}
		}

		// Multiplying on the right applies the start roll first and the plane-to-plane rotation
		// after it.
		rotationB = rotationB*rotationA;
	}
	
	void OnDrawGizmos()
	{
		if(Application.isPlaying == false)
		{
			if((Camera.current.cullingMask & (1 << gameObject.layer)) == 0)
				return;

			if(arrow_rotator == null)
				return;

			Gizmos.color = Color.red;
			Gizmos.DrawSphere(arrow_rotator.transform.position, 3);
			
			// An unset rotation is the all-zero default struct, whose w is zero; if either
			// rotation has w of zero, no rays are drawn.
			if(startRotation.w != 0 && endRotation.w != 0)
			{
				// Six rays at t = 0, 0.2 … 1, each 32 units long, fade from green at the start
				// rotation to red at the end rotation.
				for(int i = 0; i <= 5; ++i)
				{
					float t = i / 5.0f;
					Gizmos.color = Color.Lerp(Color.green, Color.red, t);
					Gizmos.DrawRay(arrow_rotator.transform.position, (Quaternion.Lerp(startRotation, endRotation, t)*Vector3.right)*32);
				}
			}
		}
	}
}
