using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steps the registered soft-body simulations at each fixed update with the game's gravity; it
/// runs them on the main thread, the only one that may touch engine objects. A simulation whose
/// owner has been destroyed is dropped.
/// </summary>
public class ThreadedVerletSolver : MonoBehaviour
{
	static ThreadedVerletSolver s_Singleton;
	public static ThreadedVerletSolver Singleton
	{
		get
		{
			// Nothing puts one in a scene, so the first caller creates it.
			if( s_Singleton == null )
				new GameObject( "ThreadedVerletSolver" ).AddComponent<ThreadedVerletSolver>();
			return s_Singleton;
		}
	}

	void Awake()
	{
		s_Singleton = this;
	}

	List<System.Action<float, Vector2>> m_Simulations = new List<System.Action<float, Vector2>>();

	public void RegisterVerletThread( System.Action<float, Vector2> simulation )
	{
		m_Simulations.Add( simulation );
	}

	void FixedUpdate()
	{
		m_Simulations.RemoveAll( simulation => (simulation.Target as Object) == null );

		Vector2 gravity = GameEngine.Singleton.Gravity;
		foreach( System.Action<float, Vector2> simulation in m_Simulations )
		{
			simulation( Time.deltaTime, gravity );
		}
	}
}
