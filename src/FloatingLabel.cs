/*
 * Animated label showing a number. Init moves it from a start point to a noisy offset, hides it at
 * the given depth and starts every tweener after a delay.
 */
using UnityEngine;

public class FloatingLabel : MonoBehaviour {

	public Vector3 MovementMagnitude = new Vector3 (25, 40, 0);
	public Vector3 NoiseFactor = new Vector3 (0.3f, 0.1f, 0);

	public void Init (Vector3 startPos, int layerDepth, float delay = 0) {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.depth = layerDepth;
			widget.alpha = 0;
		}

		TweenPosition tween = gameObject.GetComponent<TweenPosition>();
		if (tween) {
			tween.from = startPos;
			tween.to = startPos + MovementMagnitude + GetRandomNoise ();
		}
		UITweener[] tweens = GetComponents<UITweener>();
		foreach( UITweener tw in tweens ) {
			// The delay is added to the tweener's own delay rather than replacing it.
			tw.delay += delay;
			tw.enabled = true;
		}
	}

	protected Vector3 GetRandomNoise ()
	{
		// The integer Range excludes 2, giving -1, 0 or 1; with the defaults, x moves by -7.5, 0
		// or +7.5.
		return new Vector3 (Random.Range (-1, 2) * MovementMagnitude.x * NoiseFactor.x, Random.Range (-1, 2) * MovementMagnitude.y * NoiseFactor.y, 0);
	}


	public void Die () {
		Destroy (gameObject);
	}

	public void SetValue (int value) {
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;

		// Produces "+5" for 5, "-3" for -3 and "0" for 0.
		label.text = value.ToString("+#;-#;0");
	}
}
