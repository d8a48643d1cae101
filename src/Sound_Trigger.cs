/*
 * Plays audio groups from the required AudioSource when a collider whose parent is tagged Spider
 * enters, stays in, or leaves this trigger. Start must init all three groups before any event can
 * play them. Each event has its own one-shot option, and a matching private latch stops repeat
 * plays after the first.
 */
using UnityEngine;

[RequireComponent( typeof(Random_Volume_Pitch) )]
[RequireComponent( typeof(AudioSource) )]

public class Sound_Trigger : MonoBehaviour
{
	public AudioGroup m_On_Enter;
	public bool Is_One_Shot_On_Enter;
	
	public AudioGroup m_On_Exit;
	public bool Is_One_Shot_On_Exit;

	public AudioGroup m_On_Stay;
	public bool Is_One_Shot_On_Stay;

	/// <summary>
	/// These latches are set only in the one-shot branches and never cleared, so a one-shot group
	/// plays once for the component's lifetime.
	/// </summary>
	bool On_Enter_One_Shot = false;
	bool On_Exit_One_Shot = false;
	bool On_Stay_One_Shot = false;
	
	private AudioSource m_audioSource;
	
	void Start()
	{
		m_audioSource = GetComponent<AudioSource>();
        m_On_Enter.Init();
        m_On_Exit.Init();
        m_On_Stay.Init();
	}
	
	void On_Enter_Is_One_Shot()
	{
		if( On_Enter_One_Shot == false )
		{
			m_On_Enter.Play(m_audioSource);
		}
	}
	
	void On_Exit_Is_One_Shot()
	{
		if( On_Exit_One_Shot == false )
		{
			m_On_Exit.Play(m_audioSource);
		}
	}
	
	void On_Stay_Is_One_Shot()
	{
		if( On_Stay_One_Shot == false)
		{
			m_On_Stay.Play(m_audioSource);
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		// The spider is matched through the collider's parent, so a collider with no parent is
		// ignored.
		if( other.transform.parent != null && other.transform.parent.tag == "Spider" && m_On_Enter != null )
		{
			if(Is_One_Shot_On_Enter == false)
			{
				On_Enter_Is_One_Shot();
			}
			
			
			if(Is_One_Shot_On_Enter == true)
			{
				On_Enter_Is_One_Shot();
				On_Enter_One_Shot = true;
			}
		}
	}
	
	void OnTriggerExit( Collider other )
	{
		if( other.transform.parent != null && other.transform.parent.tag == "Spider" && m_On_Exit != null )
		{
			if(Is_One_Shot_On_Exit == false)
			{
				On_Exit_Is_One_Shot();
			}
			
			if(Is_One_Shot_On_Exit == true)
			{
				On_Exit_Is_One_Shot();
				On_Exit_One_Shot = true;
			}
		}
	}
	
	void OnTriggerStay( Collider other )
	{
		if( other.transform.parent != null && other.transform.parent.tag == "Spider" && m_On_Stay != null )
		{
			// OnTriggerStay runs on every physics step while the spider is inside, so without
			// one-shot, Play is called each step.
			if(Is_One_Shot_On_Stay == false)
			{
				On_Stay_Is_One_Shot();
			}
			
			if(Is_One_Shot_On_Stay == true)
			{
				On_Stay_Is_One_Shot();
				On_Stay_One_Shot = true;
			}
		}
	}
}
