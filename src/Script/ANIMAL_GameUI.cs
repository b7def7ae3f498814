using UnityEngine;
using System.Collections;

/// <summary>
/// HUD della battaglia: punti del giocatore e dell'avversario (ANIMAL_GameData.PointsLocal/PointsRemote).
/// </summary>
public class ANIMAL_GameUI : MonoBehaviour
{
	[Header("Punti giocatore")]
	public tk2dTextMesh _pointsLocal;
	[Header("Punti avversario")]
	public tk2dTextMesh _pointsRemote;

	private static ANIMAL_GameUI _instance;

	public static ANIMAL_GameUI Instance
	{
		get { return _instance; }
	}

	// round vinto dal giocatore
	public void AddPointsLocal()
	{
		ANIMAL_GameData.Instance.PointsLocal++;
	}

	// round vinto dall'avversario
	public void AddPointsRemote()
	{
		ANIMAL_GameData.Instance.PointsRemote++;
	}

	// pareggio: un punto a testa
	public void AddDrawPoints()
	{
		ANIMAL_GameData.Instance.PointsLocal++;
		ANIMAL_GameData.Instance.PointsRemote++;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	void Update()
	{
		if (ANIMAL_GameData.Instance == null)
			return;

		if (_pointsLocal != null)
			_pointsLocal.text = ANIMAL_GameData.Instance.PointsLocal.ToString();
		if (_pointsRemote != null)
			_pointsRemote.text = ANIMAL_GameData.Instance.PointsRemote.ToString();
	}
}
