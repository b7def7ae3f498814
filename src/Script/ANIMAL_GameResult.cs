/*
 * Shows the end-of-match result. On every enable it clears IsDone, writes the score as local then
 * remote, for example "3 - 1", and turns on the win, lose or draw panel. IsDone becomes true only
 * after _timeToShow seconds. Deactivating the object stops the coroutine, so IsDone stays false.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Schermata del risultato a fine partita (_prefabsResult di ANIMAL_GameArcade):
/// punteggio finale e vittoria/sconfitta/pareggio; IsDone dopo _timeToShow secondi.
/// </summary>
public class ANIMAL_GameResult : MonoBehaviour
{
	[Header("Punteggio")]
	public tk2dTextMesh _textPoints;
	[Header("Vittoria / Sconfitta / Pareggio")]
	public GameObject _win;
	public GameObject _lose;
	public GameObject _draw;
	[Header("Tempo di visualizzazione")]
	public float _timeToShow = 3f;

	private bool _done;

	public bool IsDone
	{
		get { return _done; }
	}

	IEnumerator __show()
	{
		// The scores are read once, so later changes do not update the screen.
		int pointsLocal = ANIMAL_GameData.Instance.PointsLocal;
		int pointsRemote = ANIMAL_GameData.Instance.PointsRemote;

		if (_textPoints != null)
			_textPoints.text = pointsLocal.ToString() + " - " + pointsRemote.ToString();

		// Exactly one of the three comparisons is true, so only one panel ends up active.
		if (_win != null)
			_win.SetActive(pointsLocal > pointsRemote);
		if (_lose != null)
			_lose.SetActive(pointsLocal < pointsRemote);
		if (_draw != null)
			_draw.SetActive(pointsLocal == pointsRemote);

		yield return new WaitForSeconds(_timeToShow);

		_done = true;
	}

	void OnEnable()
	{
		_done = false;
		StartCoroutine(__show());
	}
}
