/*
 * Runs a lightning cycle once per frame. Clear schedules the next strike, Waiting starts it when
 * that time arrives, and Striking drives the ambient light and sprite tints along a sine wave
 * before restoring them. Each strike plays thunder and lasts a random number of sine periods,
 * called clumps. One sprite from randoSprites flashes along with all of sprites, and a new one is
 * picked between flashes.
 */
using UnityEngine;

public class LightningEffect : MonoBehaviour {
	private enum LightningState {
		Clear,
		Waiting,
		Striking
	};

	[System.Serializable]
	public class LightningEffectTk2DSprite {
		public tk2dBaseSprite sprite;
		public Color noLightningTint;
		public Color fullLightningTint;
	}
	
	public SetAmbientLightScript m_AmbientLightScript;
	public Vector2 m_LightningOccurenceRange = new Vector2(1f, 10f);
	public Vector2 m_LightningEffectTimeRange = new Vector2(0.1f, 0.2f);
	public int m_ClumpsPerStrikeRangeMin = 1;
	public int m_ClumpsPerStrikeRangeMax = 3;
    public LightningEffectTk2DSprite[] sprites;
	public Color lightningColor = Color.white;

	private Color m_AmbientLightInitial;
	private float m_NextLightningStrike;
	private float m_LightningTime;
	private float m_LightningTotalTime;
	private int m_LightningClumps;
	private LightningState m_CurrentState;
	public LightningEffectTk2DSprite[] randoSprites;
	private int randoSpriteIndex;
	private float lastStrength;
	private bool randoSpritesExists;
	
	public AudioGroup SFX_Thunder;
	public AudioGroup SFX_ThunderIntense;
    private AudioSource m_AudioSource;
	
	void Start() {
		randoSpritesExists = randoSprites.Length > 0;
		if(m_AmbientLightScript == null) {
			m_AmbientLightScript = GetComponent<SetAmbientLightScript>();
		}
		// The base ambient color is read once here and written back to RenderSettings at the end
		// of every strike.
		m_AmbientLightInitial = m_AmbientLightScript.ambientLight;
		m_CurrentState = LightningState.Clear;
		UpdateState();
	}

	//----------------------------------------
	// GetAudioSource
	//----------------------------------------
	protected AudioSource GetAudioSource() {
		// A pooled source from a child AudioSourcePool is used when there is one, otherwise this
		// object's own AudioSource.
		AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
		if(pool != null) {
			return pool.GetAudioSource();
		} else {
			return gameObject.GetComponent<AudioSource>();
		}
	}
	
	// generates random value between the range min, max
	private float RandomInRange(Vector2 range) {
		return Random.Range(range.x, range.y);
	}
	
	private void UpdateState() {
		// init variables
		if (m_CurrentState == LightningState.Clear) { 
			// With the default range the next strike comes 1 to 10 seconds after the state becomes
			// Clear.
			m_NextLightningStrike = Time.time + RandomInRange(m_LightningOccurenceRange);
			m_CurrentState = LightningState.Waiting;
		}
			
		// initiate a strike at a certain time
		if ((m_CurrentState == LightningState.Waiting) && (Time.time >= m_NextLightningStrike)) {
			m_LightningTime = 0.0f;
			m_LightningTotalTime = RandomInRange(m_LightningEffectTimeRange);
			// The integer Range excludes its max, hence the +1: min 1 and max 3 give 1, 2 or 3
			// clumps.
			m_LightningClumps = UnityEngine.Random.Range(m_ClumpsPerStrikeRangeMin, m_ClumpsPerStrikeRangeMax + 1);
			randoSpriteIndex = UnityEngine.Random.Range(0, randoSprites.Length);
			m_CurrentState = LightningState.Striking;
			SFX_Thunder.Play(GetAudioSource());
		}
		
		// run through a strike
		if (m_CurrentState == LightningState.Striking) {
			m_LightningTime += Time.deltaTime;
			// Each whole unit of percentDone is one sine period of m_LightningTotalTime seconds;
			// for example, 0.15 s with 2 clumps ends the strike after 0.3 s.
			float percentDone = m_LightningTime / m_LightningTotalTime;
			
			if (percentDone >= m_LightningClumps) { // end if the sin go over the amount of lightning clumps
				RenderSettings.ambientLight = m_AmbientLightInitial;
				m_CurrentState = LightningState.Clear;
				foreach(LightningEffectTk2DSprite lightSprite in sprites){
					lightSprite.sprite.color = lightSprite.noLightningTint;
				}
				foreach(LightningEffectTk2DSprite lightSprite in randoSprites){
					lightSprite.sprite.color = lightSprite.noLightningTint;
				}
			} else {
				// Color.Lerp clamps its factor to 0..1, so the negative half of each period holds
				// tints and ambient at their base values, leaving a dark gap between flashes.
				float lightningStrength = Mathf.Sin(percentDone * Mathf.PI * 2);
				if (randoSpritesExists) {
					// When the wave crosses from positive to negative, the sprite that just
					// flashed is reset and another is picked for the next flash.
					if(Mathf.Sign(lastStrength) == 1 && Mathf.Sign(lightningStrength) == -1){
						LightningEffectTk2DSprite lastSprite = randoSprites[randoSpriteIndex];
						lastSprite.sprite.color = lastSprite.noLightningTint;
						randoSpriteIndex = UnityEngine.Random.Range(0, randoSprites.Length);
					}
				}
				lastStrength = lightningStrength;
					
				foreach(LightningEffectTk2DSprite lightSprite in sprites){
					lightSprite.sprite.color = Color.Lerp(lightSprite.noLightningTint, lightSprite.fullLightningTint, lightningStrength);
				}
				if (randoSpritesExists) {
					LightningEffectTk2DSprite randSprite = randoSprites[randoSpriteIndex];
					randSprite.sprite.color = Color.Lerp(randSprite.noLightningTint, randSprite.fullLightningTint, lightningStrength);
				}
				RenderSettings.ambientLight = Color.Lerp(m_AmbientLightInitial, lightningColor, lightningStrength);
			}
		}
	}
	
	void Update() {
		UpdateState();			
	}
}
