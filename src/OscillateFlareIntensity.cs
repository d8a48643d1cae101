using UnityEngine;

public class OscillateFlareIntensity : MonoBehaviour {
	public float m_Amplitude = 0.5f;
	public float m_Frequency = 1f;
	public bool m_RandomStart = true;

	private float m_RandomOffset;
	private float m_InitialIntensity;
	private LensFlare m_Flare;

	void Start() {
		m_Flare = GetComponent<LensFlare>();
		m_InitialIntensity = m_Flare.brightness;
		if(m_RandomStart) m_RandomOffset = Random.Range(0f, 1f/m_Frequency);
		else m_RandomOffset = 0f;
	}

	void Update() {
		if(m_Frequency <= 0) return;
		// Time is divided by m_Frequency, so one cycle takes 2π times m_Frequency seconds; a value
		// of 1 gives about 6.28 s.
		float intensity = Mathf.Sin((Time.time+m_RandomOffset)/m_Frequency)*m_Amplitude;
		m_Flare.brightness = m_InitialIntensity + intensity;
	}
}
