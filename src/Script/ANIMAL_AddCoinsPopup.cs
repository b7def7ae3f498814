using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// Popup "+N monete" di fine partita (_prefabsAddCoinsPopup di ANIMAL_GameArcade).
/// Accredita le monete (ANIMAL_Gui.AddCoins) e alla fine chiama _finishedEvent (ANIMAL_GameArcade.CrystalEarned).
/// </summary>
public class ANIMAL_AddCoinsPopup : MonoBehaviour
{
	[Header("Testo monete")]
	public tk2dTextMesh _text;
	[Header("Tempo di visualizzazione")]
	public float _timeToShow = 2f;
	[Header("Finito")]
	public UnityEvent _finishedEvent;

	IEnumerator __play(int coins)
	{
		if (_text != null)
			_text.text = "+" + coins.ToString();

		ANIMAL_Gui.Instance.AddCoins(coins);

		yield return new WaitForSeconds(_timeToShow);

		if (_finishedEvent != null)
			_finishedEvent.Invoke();

		Destroy(gameObject);
	}

	public void Play(int coins)
	{
		StartCoroutine(__play(coins));
	}
}
