using UnityEngine;

/// <summary>
/// Ties the point mass on its own object (A) to another point mass (B).
/// </summary>
public class TSSoftBodyLink : MonoBehaviour, ITSSoftBodyLink
{
	public TSSoftBodyPointMass otherPointMass;

	[SerializeField] float m_Stiffness = 1f;
	[SerializeField] float m_RestingDistance;
	[SerializeField] float m_InitialRestingDistance;

	public ITSSoftBodyPointMass PointMassA
	{
		get { return GetComponent<TSSoftBodyPointMass>(); }
	}

	public ITSSoftBodyPointMass PointMassB
	{
		get { return otherPointMass; }
	}

	public float Stiffness
	{
		get { return m_Stiffness; }
		set { m_Stiffness = value; }
	}

	public float RestingDistance
	{
		get { return m_RestingDistance; }
		set { m_RestingDistance = value; }
	}

	/// <summary>
	/// Takes the current distance between the two points as the resting distance.
	/// </summary>
	public void Reset()
	{
		m_InitialRestingDistance = (PointMassA.Position - PointMassB.Position).magnitude;
		m_RestingDistance = m_InitialRestingDistance;
	}

	public void ScaleInitialRestingDistance( float scale )
	{
		m_RestingDistance = m_InitialRestingDistance * scale;
	}
}
