/*
 * Fakes a blur by setting the alpha of an overlay sprite to _blur times _maxAlpha. FadeIn and
 * FadeOut stop any running fade and start a new one from the current _blur, so reversing halfway
 * continues smoothly. Progress tracks only the latest fade. The static instance is whichever
 * object ran Awake last.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Sfocatura animata della camera di gioco (dietro i dialoghi del dungeon).
/// FadeIn sfoca, FadeOut torna nitido; Progress va da 0 a 1 durante l'ultima transizione.
/// </summary>
public class Util_CameraBlur : MonoBehaviour {

	private static Util_CameraBlur _instance;

	[Header ("Velo sopra la scena")]
	public SpriteRenderer _overlay;

	[Range (0f, 1f)]
	public float _maxAlpha = 0.6f;

	private float _blur = 0.0f;
	private float _progress = 1.0f;

	public static Util_CameraBlur getInstance() {
		return _instance;
	}

	public float Progress {
		get { return _progress; }
	}

	public void FadeIn(float fadeInDuration) {
		StopAllCoroutines ();
		StartCoroutine (__fade (1.0f, fadeInDuration));
	}

	public void FadeOut(float fadeOutDuration) {
		StopAllCoroutines ();
		StartCoroutine (__fade (0.0f, fadeOutDuration));
	}

	private IEnumerator __fade(float to, float duration) {
		// Worked number: starting from 0.4 and fading in over 1 s, the blur is 0.7 at half time,
		// which gives alpha 0.42 with _maxAlpha 0.6.
		float from = _blur;
		float counter = 0.0f;
		_progress = 0.0f;

		// A duration of zero or less skips the loop and jumps straight to the target.
		while (counter < duration) {
			counter += Time.deltaTime;
			_progress = Mathf.Clamp01 (counter / duration);
			Apply (Mathf.Lerp (from, to, _progress));
			yield return null;
		}

		_progress = 1.0f;
		Apply (to);
	}

	private void Apply(float blur) {
		_blur = blur;
		Color c = _overlay.color;
		c.a = _blur * _maxAlpha;
		_overlay.color = c;
	}

	void Awake() {
		_instance = this;
	}
}
