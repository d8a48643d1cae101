/*
 * Moves and rotates this object by fixed offsets over change_duration seconds when OnS2Message is
 * called, optionally messaging another receiver when done. Reset either snaps back to the pose
 * captured at the last trigger, or animates backward by the same offsets. The backward path then
 * snaps to that pose and notifies the optional gargoyle button and switch. Triggers are ignored
 * while a backward reset runs.
 */
using UnityEngine;

public class S2TransformOverTime : IS2MessageReceiver
{
	public Vector3 target_position_offset;
	public Vector3 target_rotation_offset;
	
	public float change_duration = 1;
	
	public bool pingpong_NOTIMPLEMENTED;

	public bool DEBUG_startonstart;
	
	public bool message_on_complete;
	public float message_delay_NOTIMPLEMENTED;
	public IS2MessageReceiver message_receiver;

    public AudioGroup SFX_TransformAudio;
    public AudioGroup SFX_ResetAudio;
    private AudioSource m_AudioSource;

    float time_elapsed;
	bool triggered;
	
	Vector3 original_position;
	Vector3 original_rotation;

	bool resetTriggered;
	Vector3 reset_start_position;
	Vector3 reset_start_rotation;

	public GargoylesToggleIconButton gargoyleIconButton;
	public GargoylesSecretSwitch gargoyleSecretSwitch;
	
	// Use this for initialization
	void Start () {
		if (message_on_complete && message_receiver == null)
			Debug.Log ("Object " + this.gameObject + " has message_on_complete set to true but no message_receiver is assigned!");
		
		if (DEBUG_startonstart)
			OnS2Message();

		original_position = gameObject.transform.position;
		original_rotation = gameObject.transform.rotation.eulerAngles;

        if (m_AudioSource == null)
            m_AudioSource = gameObject.GetComponent<AudioSource>();
    }

    void OnDestroy()
    {
        m_AudioSource = null;
    }

    public override void OnS2Message()
	{
		if( resetTriggered )
			return;
		
		// The start pose is captured at each trigger, so a second trigger moves on from wherever
		// the object is, and Reset returns to this pose.
		original_position = gameObject.transform.position;
		original_rotation = gameObject.transform.rotation.eulerAngles;
		
		time_elapsed = 0;
		triggered = true;

        SFX_TransformAudio.Play(m_AudioSource);
    }

    public void Reset(bool animateBackwards)
	{
		if( !animateBackwards )
		{
			gameObject.transform.position = original_position;
			gameObject.transform.rotation = Quaternion.Euler( original_rotation );
			triggered = false;
			resetTriggered = false;
            time_elapsed = 0;
		}
		else
		{
			resetTriggered = true;
			triggered = false;
			
			time_elapsed = 0;
			reset_start_position = gameObject.transform.position;
			reset_start_rotation = gameObject.transform.rotation.eulerAngles;
            SFX_ResetAudio.Play(m_AudioSource);
        }
	}

	void Update(){
		if( triggered ) {
			time_elapsed += Time.deltaTime;
			// With change_duration 2, one second elapsed gives lerp 0.5, so half of each offset is
			// applied.
			float lerp = time_elapsed / change_duration;

			// Only values strictly between 0 and 1 move the object, so the pose left at completion
			// is the one from the last frame before lerp reached 1.
			if (lerp > 0 && lerp < 1) {
				gameObject.transform.position = original_position + lerp*target_position_offset;
				gameObject.transform.rotation = Quaternion.Euler(original_rotation + lerp*target_rotation_offset);
			}
			
			if( lerp >= 1 )
			{
				triggered = false;
				if( message_on_complete && message_receiver != null ) {
					message_receiver.OnS2Message();
				}
			}
		} else if( resetTriggered ) {
			time_elapsed += Time.deltaTime;
			float lerp = time_elapsed / change_duration;

			if (lerp > 0 && lerp < 1) {
				// Runs the offsets in reverse from the pose the object had when Reset was called,
				// not from the end pose.
				gameObject.transform.position = reset_start_position + lerp*target_position_offset*-1.0f;
				gameObject.transform.rotation = Quaternion.Euler( reset_start_rotation + lerp*target_rotation_offset*-1.0f );
			}

			if( lerp >= 1 )
			{
				resetTriggered = false;
				// On completion the pose snaps exactly to the captured start, whatever the reverse
				// motion reached.
				gameObject.transform.position = original_position;
				gameObject.transform.rotation = Quaternion.Euler( original_rotation );
				triggered = false;
				time_elapsed = 0;

				if(gargoyleIconButton){
					gargoyleIconButton.ResetAnimComplete();
				}
				
				if(gargoyleSecretSwitch){
					gargoyleSecretSwitch.ResetAnimComplete();
				}
			}
		}
	}
}
