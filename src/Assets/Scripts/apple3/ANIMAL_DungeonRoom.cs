using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stanza del dungeon in scena (prefab in ANIMAL_DungeonGameData._prefabsBackground):
/// le quattro porte, i locator dove appaiono avatar e scrigno, i punti camera agli ingressi.
/// I dati della stanza sono in ANIMAL_DungeonMapNode.
/// </summary>
public class ANIMAL_DungeonRoom : MonoBehaviour {

	[Header ("Porte")]
	public ANIMAL_DungeonDoor _doorLeft;
	public ANIMAL_DungeonDoor _doorRight;
	public ANIMAL_DungeonDoor _doorUp;
	public ANIMAL_DungeonDoor _doorDown;

	[Space(1)]
	[Header ("Locators")]
	[Tooltip ("Posizioni dove appariranno avatar e scrigno")]
	public List<GameObject> _locators;

	[Space(1)]
	[Header ("Camera")]
	[Tooltip ("Posizione della camera quando si entra dalla porta sinistra, destra, alta, bassa")]
	public GameObject _scrollLeft;
	public GameObject _scrollRight;
	public GameObject _scrollUp;
	public GameObject _scrollDown;

	private ANIMAL_DungeonMapNode _mapNode;

	public ANIMAL_DungeonMapNode MapNode {
		set {
			_mapNode = value;
		}
	}

	public ANIMAL_DungeonMapNode GetMapNode() {
		return _mapNode;
	}

	public GameObject GetLocatorByName(string name) {
		foreach (GameObject locator in _locators) {
			if (locator.name == name) {
				return locator;
			}
		}
		return null;
	}

	/**
	 * Un locator libero (senza avatar o scrigno) scelto a caso.
	 */
	public GameObject GetRandomLocator() {
		List<GameObject> free = new List<GameObject>();
		foreach (GameObject locator in _locators) {
			if (locator.transform.childCount == 0) {
				free.Add (locator);
			}
		}
		if (free.Count == 0) {
			return _locators[Random.Range (0, _locators.Count)];
		}
		return free[Random.Range (0, free.Count)];
	}

	public GameObject Left() {
		return _scrollLeft;
	}

	public GameObject Right() {
		return _scrollRight;
	}

	public GameObject Up() {
		return _scrollUp;
	}

	public GameObject Down() {
		return _scrollDown;
	}
}
