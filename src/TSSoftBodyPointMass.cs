using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A soft-body thread point on its own object, at the object's position. It steps itself each
/// fixed update, pulled by the TSSoftBodyLinks on the same object.
/// </summary>
public class TSSoftBodyPointMass : MonoBehaviour, ITSSoftBodyPointMass
{
	public float GravityScalar = 1f;
	public GamePlane CurrentGamePlane;
	public bool CheckCollisions;

	[SerializeField] Vector3 m_LastPosition;
	[SerializeField] float m_Mass = 1f;
	[SerializeField] bool m_FixedPosition;
	[SerializeField] float m_Damping = 1f;
	Vector3 m_Acceleration;
	Vector3 m_SteppedPosition;
	List<ITSSoftBodyLink> m_Links = new List<ITSSoftBodyLink>();

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public Vector3 LastPosition
	{
		get { return m_LastPosition; }
		set { m_LastPosition = value; }
	}

	public float Mass
	{
		get { return m_Mass; }
		set { m_Mass = value; }
	}

	public float InvMass
	{
		get { return 1f / m_Mass; }
	}

	public Vector3 Acceleration
	{
		get { return m_Acceleration; }
		set { m_Acceleration = value; }
	}

	public bool FixedPosition
	{
		get { return m_FixedPosition; }
		set { m_FixedPosition = value; }
	}

	public float Damping
	{
		get { return m_Damping; }
		set { m_Damping = value; }
	}

	/// <summary>
	/// Puts the point at rest where it is.
	/// </summary>
	public void Reset()
	{
		m_LastPosition = Position;
		m_SteppedPosition = Position;
		m_Acceleration = Vector3.zero;
	}

	void FixedUpdate()
	{
		// Links are looked up each step, since cutting a thread destroys some of them.
		m_Links.Clear();
		m_Links.AddRange( GetComponents<TSSoftBodyLink>() );

		TSSoftBody.UpdateVerletConstraints( this, Time.deltaTime, m_Links );
		// The links may have pulled the point through a surface since its last step.
		if( CheckCollisions && CurrentGamePlane != null )
			Position = TSSoftBody.StopAtPlane( CurrentGamePlane, m_SteppedPosition, Position );
		TSSoftBody.UpdateVerletPosition( this, Time.deltaTime, GameEngine.Singleton.Gravity * GravityScalar, CurrentGamePlane, CheckCollisions );
		m_SteppedPosition = Position;
	}
}
