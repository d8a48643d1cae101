using UnityEngine;

/// <summary>
/// A falling drop emitted by an S2Emitter. Its trigger collider passes through level geometry for
/// ignoreLevelGeometryTime after it is emitted; it slows a falling spider it hits, and goes back
/// to the pool on hitting the spider or, after that time, the level.
/// </summary>
[RequireComponent( typeof(Rigidbody2D) )]
public class Droplet : MonoBehaviour
{
	public float ignoreLevelGeometryTime;

	private float m_EmitTime;

	void OnEnable()
	{
		m_EmitTime = Time.time;
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	void OnTriggerEnter2D( Collider2D other )
	{
		Spider spider = other.GetComponent<Spider>();
		if( spider )
		{
			spider.NotifyDropletCollision( this );
			ObjectPoolManager.Singleton.ReleasePoolInstance( gameObject );
		}
		else if( other.gameObject.layer == LayerMask.NameToLayer("LevelGeometry") && Time.time > m_EmitTime + ignoreLevelGeometryTime )
		{
			ObjectPoolManager.Singleton.ReleasePoolInstance( gameObject );
		}
	}
}
