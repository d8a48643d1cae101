/*
 * Reacts to the first spider contact by enabling the spawn object, playing a hit sound and passing
 * the spider the unit vector from the nest to its collider. From then on, Update loops the shake
 * animation. Once the spawn object's InsectSpawner reports done, Update plays a fade sound a
 * single time and lowers the skeleton alpha from 1 to 0 over fade_out_time seconds.
 */
using UnityEngine;

public class HornetNest : MonoBehaviour
{
	public GameObject SpawnObject;
	protected bool bCollisionHappened = false;
	private SkeletonAnimation skeletal_animation = null;
    public AudioGroup SFX_NestHit;
    public AudioGroup SFX_NestFadeOut;

	private AudioSource m_AudioSource = null;

	public string idle_anim = "idle";
	public string shake_anim = "shake";
	public float fade_out_time = 5.0f;

	private SmoothInterpolator1D fade_interp = new SmoothInterpolator1D();
	private SmoothInterpolator1D shake_rate_interp = new SmoothInterpolator1D();

	bool bFadedOut = false;

	private InsectSpawner spawner = null;

    bool bStartedFadeOutSound = false;

	protected virtual void Start()
	{
		skeletal_animation = GetComponentInChildren<SkeletonAnimation>();
		skeletal_animation.PlayAnim(idle_anim, true);

		shake_rate_interp.Setup( 1.0f, 2.0f, 5.0f, INTERP.Linear, 0.0f );
		fade_interp.Setup( 1.0f, 0.0f, fade_out_time, INTERP.Linear, 0.0f );

        m_AudioSource = gameObject.GetComponent<AudioSource>();

		if(SpawnObject != null)
		{
			InsectSpawner spawner = SpawnObject.GetComponent<InsectSpawner>();
			if(spawner)
			{
				spawner.CountInsectsToSpawn();
			}
		}
    }

    void OnDestroy()
    {
        m_AudioSource = null;
    }

    public void ActivateNest()
    {
        // Guards against a second activation, whether it comes from OnTriggerEnter or from an
        // outside caller.
        if (bCollisionHappened) return;
		SpawnObject.SetActive(true);
        bCollisionHappened = true;
        SFX_NestHit.Play(m_AudioSource);
	}

	void OnTriggerEnter( Collider other )
	{
		if(bCollisionHappened) return;

		// Only colliders whose parent is tagged Spider count; the parent null check comes first
		// because a root collider has no parent.
		if(other.transform.parent != null && other.transform.parent.tag == "Spider")
		{
			ActivateNest();

			Vector3 spider_to_nest = other.transform.position - this.transform.position;
			spider_to_nest.Normalize();

			Spider spider = other.transform.parent.GetComponent<Spider>();
			spider.NotifyTouchedHornetsNest(spider_to_nest);
		}
	}

	protected virtual void Update()
	{
		if(bFadedOut)
		{
			return;
		}

		if(bCollisionHappened)
		{
			shake_rate_interp.Interpolate( Time.deltaTime );
			skeletal_animation.PlayAnim( shake_anim, true );

			// Fetched lazily and cached in the field.
			if(spawner == null)
			{
				spawner = SpawnObject.GetComponent<InsectSpawner>();
			}

			if(spawner != null && spawner.IsDone())
			{
				if(!bStartedFadeOutSound)
				{
					SFX_NestFadeOut.Play(m_AudioSource);
					bStartedFadeOutSound = true;
				}

				// The interpolator's return value becomes bFadedOut, which makes Update return
				// early from then on.
				bFadedOut = fade_interp.Interpolate( Time.deltaTime );
				skeletal_animation.skeleton.A = fade_interp.GetValue();
			}
		}
	}
}
