using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Oggetto della missione trovato dentro lo scrigno: lo mostra, poi lancia _finishedEvent e si distrugge.
/// </summary>
public class ANIMAL_DungeonMissionObject : MonoBehaviour {

	[Header ("Sprite dell'oggetto trovato")]
	public SpriteRenderer _sprite;

	[Header ("Tempo di visualizzazione")]
	public float _timeToShow = 3.0f;

	public UnityEvent _finishedEvent;

	/**
	 * Carica la grafica dell'oggetto: tipo (ANIMAL_DungeonMain._objectsGfx) e indice dello sprite.
	 */
	public void Load(int objectType, int index) {
		_sprite.sprite = Resources.Load<Sprite>(ANIMAL_DungeonMain.Instance._objectsGfx[objectType]._files[index]);
	}

	private IEnumerator __took() {
		yield return new WaitForSeconds (_timeToShow);

		if (_finishedEvent != null)
			_finishedEvent.Invoke();
		Destroy (gameObject);
	}

	void OnEnable() {
		StartCoroutine (__took());
	}
}
