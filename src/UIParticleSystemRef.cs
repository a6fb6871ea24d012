/*
 * Plays the assigned particle system each time this component is enabled.
 */
using UnityEngine;

public class UIParticleSystemRef : MonoBehaviour {

	public ParticleSystem Emitter;

	public void OnEnable() {
		if (Emitter == null) return;
		Emitter.Play();
	}
}
