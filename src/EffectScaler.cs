/*
 * Sets the emission rate of both the star and flower particle systems to one constant value,
 * clamped to 5–100 per second; for example, 150 becomes 100.
 */
using UnityEngine;

public class EffectScaler : MonoBehaviour {

	[SerializeField]
	ParticleSystem m_Stars = null;
	[SerializeField]
	ParticleSystem m_Flowers = null;

	public void SetValue(float value)
	{
		value = Mathf.Clamp(value, 5f, 100f);

		var emission = m_Stars.emission;
		var rate = new ParticleSystem.MinMaxCurve ();
		rate.mode = ParticleSystemCurveMode.Constant;
		rate.constantMin = value;
		rate.constantMax = value;
		emission.rateOverTime = rate;

		emission = m_Flowers.emission;
		emission.rateOverTime = rate;
	}

}
