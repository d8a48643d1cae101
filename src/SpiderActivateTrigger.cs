using UnityEngine;
using System;

//! SpiderActivateTrigger
// Object colliders will trigger events when Spider touches them, if the colliders are flagged as SpiderActivateTrigger
//
// notes:
// SpiderActivateTrigger is a trigger zone with the script on it. When the Spider hits the area, it will perform events.
// - it will turn on/off a list of objects. There is a bool option for whether it will activate or deactivate these objects.
// - it checks the Spider's rotation entering the trigger region.
// - it can adjust the Spider's falling velocity when entering the region
[AddComponentMenu("TaldeTec/Environment/SpiderActivateTrigger")]
public class SpiderActivateTrigger : MonoBehaviour
{
	/// <summary>
	/// set true if we don't want to trigger more than once (ie; each spawn action only once)
	/// </summary>
	public bool m_onlyTriggerOnce = true;

	// General
	// flag to "deactivate" instead of "activate"
	public bool ActuallyDeactivate = false;
	// flag to trigger only if spider is jumping when entering trigger collider
	public bool SpiderMustBeJumping = false;
	// should the trigger only fire CoJ style when the Spider has just landed in the collider?
	public bool SpiderMustHaveJustLanded = false;
	// wait delay before doing action
	public float DelayTime = 0.0f;
	// re-trigger delay (cooldown)
	public float ReactivateDelay = 0.0f;
	// flag for using angle of incoming jump/spider to decide if it should trigger
	public bool checkEntryRotation = false;
	/// <summary>
	/// Compared against an unsigned angle from Vector2.Angle (0..180), so negative bounds only
	/// allow down to zero.
	/// </summary>
	public float minEntryRotation = -15.0f; // value when checkEntryRotation is true. In degrees.
	public float maxEntryRotation = 15.0f; // value when checkEntryRotation is true. In degrees.
	public bool affectSpiderVelocityOnTrigger = false;
	// if affectSpiderVelocityOnTrigger, multiply velocity by this scale value
	public float affectVelocityScale = 0.5f;

	// list of GameObjects to enable/disable after Spider enters collider.
	public GameObject[] ToActivate;
	// list of GameObjects with UIInterpolators to enable/disable after Spider enters collider.
	public GameObject[] ToActivateUIInterpolators;


	// time of last trigger event
	float whenLastTriggered = 0.0f;
	// flag for waiting during DelayTime
	bool delayHappening = false;
	// when DelayTime started
	float delayTimeStamp = 0.0f;
	// has been triggered
	bool bTriggered = false;

	/// <summary>
	/// Fires a delayed trigger once DelayTime has passed; it passes null, so the velocity change is
	/// skipped for delayed triggers.
	/// </summary>
	void Update ()
	{
		if ( !delayHappening )
		{
			return;
		}

		if ( ( Time.time - delayTimeStamp ) > DelayTime )
		{
			delayHappening = false;
			DoActivateTrigger( null );
		}
	}

	public void Init ()
	{
		whenLastTriggered = Time.time;
	}

	/// <summary>
	/// Entry callbacks are used only when no landing is required; landing mode uses the Stay
	/// callbacks instead.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{
		if ( SpiderMustHaveJustLanded )
		{
			return;
		}

		// The cooldown is measured from the last completed activation, not from when a delay
		// started.
		if ( other.transform.parent != null && other.transform.parent.tag == "Spider" && ( Time.time - whenLastTriggered ) > ReactivateDelay )
		{
			Spider si = ( Spider )other.transform.parent.GetComponent( "Spider" );

			if ( !SpiderMustBeJumping || si.IsInAir )
			{
				if ( ValidateEntryRotation( si ) )
				{
					TryActivatingTrigger( si );
				}
			}
		}
	}

	void OnTriggerEnter2D( Collider2D other )
	{
		if ( SpiderMustHaveJustLanded )
		{
			return;
		}

		if ( other.transform != null && other.transform.tag == "Spider" && ( Time.time - whenLastTriggered ) > ReactivateDelay )
		{
			Spider si = ( Spider )other.transform.GetComponent( "Spider" );

			if ( !SpiderMustBeJumping || si.IsInAir )
			{
				if ( ValidateEntryRotation( si ) )
				{
					TryActivatingTrigger( si );
				}
			}
		}
	}
	
	/// <summary>
	/// Stay is needed here because JustLanded may become true after the spider has already entered.
	/// </summary>
	void OnTriggerStay( Collider other )
	{
		if ( !SpiderMustHaveJustLanded )
		{
			return;
		}

		if ( other.transform.parent != null && other.transform.parent.tag == "Spider" && ( Time.time - whenLastTriggered ) > ReactivateDelay )
		{
			Spider si = ( Spider )other.transform.parent.GetComponent( "Spider" );

			if ( si.JustLanded && ValidateEntryRotation( si ) )
			{
				TryActivatingTrigger( si );
			}
		}
	}

	void OnTriggerStay2D( Collider2D other )
	{
		if ( !SpiderMustHaveJustLanded )
		{
			return;
		}

		if ( other.transform != null && other.transform.tag == "Spider" && ( Time.time - whenLastTriggered ) > ReactivateDelay )
		{
			Spider si = ( Spider )other.transform.GetComponent( "Spider" );

			if ( si.JustLanded && ValidateEntryRotation( si ) )
			{
				TryActivatingTrigger( si );
			}
		}
	}

	/// <summary>
	/// With m_onlyTriggerOnce, every call after the first does nothing, including delayed ones.
	/// </summary>
	void DoActivateTrigger( Spider spider )
	{
		if (!m_onlyTriggerOnce || (m_onlyTriggerOnce && !bTriggered))
		{
			if (spider && affectSpiderVelocityOnTrigger)
			{
				spider.FallingVelocity *= affectVelocityScale;
			}

			bTriggered = true;

			foreach ( GameObject go in ToActivate )
			{
				if ( go == null )
				{
					Debug.LogWarning( "WARNING: null object in list of objects to Activate/Deactive." );
					continue;
				}

				// The same flag controls both lists: all objects are enabled, or all disabled.
				go.SetActive( !ActuallyDeactivate );
			}

			foreach ( GameObject go in ToActivateUIInterpolators )
			{
				if ( go == null )
				{
					Debug.LogWarning( "WARNING: null object in list of objects to Activate/Deactive." );
					continue;
				}

				UIInterpolator[] list = go.GetComponents<UIInterpolator>();
				foreach(UIInterpolator itr in list)
				{
					itr.enabled = !ActuallyDeactivate;
				}
			}

			// Stamped only when the activation actually ran, so blocked calls do not restart the
			// cooldown.
			whenLastTriggered = Time.time;
		}
	}

	bool ValidateEntryRotation ( Spider spider )
	{
		bool passes = true;

		// Check the spider's rotation entering the region within the allowed min/max bounds
		if ( checkEntryRotation )
		{
			// Measures the direction of travel against +x, ignoring whether it points up or down.
			float entryAngle = Vector2.Angle( spider.ActualVelocity, Vector2.right );
			
			if ( ( entryAngle < minEntryRotation ) || ( entryAngle > maxEntryRotation ) )
			{
				passes = false;
			}
		}

		return passes;
	}

	void TryActivatingTrigger ( Spider spider )
	{
		if ( DelayTime <= 0.0f )
		{
			DoActivateTrigger( spider );
		}
		else
		{
			// A fresh entry during a pending delay restarts the wait from now.
			delayTimeStamp = Time.time;
			delayHappening = true;
		}
	}


	void OnDrawGizmos ()
	{
		// Skips drawing when the current camera does not render this object's layer.
		if ( ( Camera.current.cullingMask & ( 1 << this.gameObject.layer ) ) == 0 )
		{
			return;
		}
		
		if ( checkEntryRotation && maxEntryRotation > minEntryRotation )
		{
			// Sixteen rays across the allowed range, coloured by distance from its middle.
			for ( float f = minEntryRotation; f <= maxEntryRotation; f += ( maxEntryRotation - minEntryRotation ) / 15.0f )
			{
				float yRange = ( ( ( f - minEntryRotation ) / ( maxEntryRotation - minEntryRotation ) ) - 0.5f ) * 2.0f;
				Gizmos.color = Color.Lerp( Color.red, Color.blue, Mathf.Abs( yRange ) );
				Ray r = new Ray( transform.position, Quaternion.Euler( 0, 0, f ) * -Vector2.right );
				Gizmos.DrawRay( r.origin, r.direction * 32.0f );
			}
		}
	}
}
