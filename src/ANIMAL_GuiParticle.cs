using System.Collections;
using UnityEngine;

/// <summary>
/// Moneta che vola dalla sua posizione fino al bersaglio (l'etichetta del saldo) e poi si distrugge.
/// </summary>
public class ANIMAL_GuiParticle : MonoBehaviour {

	public float _timeTo = 0.5f;

	public void Play( Vector3 target ){

		StartCoroutine(__fly(transform.position, target));
	}

	private IEnumerator __fly( Vector3 start, Vector3 target ){

		float counter = 0.0f;

		while( counter < _timeTo ){

			counter += Time.deltaTime;
			transform.position = Vector3.Lerp(start, target, counter / _timeTo);
			yield return null;
		}

		transform.position = target;
		Destroy(gameObject);
	}
}
