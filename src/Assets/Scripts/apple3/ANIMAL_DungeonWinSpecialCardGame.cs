using UnityEngine;

/// <summary>
/// Dialogo del premio vinto nel dungeon (prefab ANIMAL_DungeonMain._prefabsWinSpecialCard).
/// </summary>
public class ANIMAL_DungeonWinSpecialCardGame : MonoBehaviour {

	[Header ("Premio dentro uno scrigno")]
	public bool _isScrigno = false;
}
