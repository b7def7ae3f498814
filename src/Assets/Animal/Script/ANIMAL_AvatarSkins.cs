using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Le grafiche dell'avatar (personaggio, totem, dungeon): Flip le specchia in orizzontale
/// (avatar a sinistra nella hall, a caso nel dungeon), il nome e il fumetto restano dritti.
/// </summary>
public class ANIMAL_AvatarSkins : MonoBehaviour {

	public List<GameObject> _skins;

	public void Flip() {
		foreach (GameObject skin in _skins) {
			skin.transform.localScale = new Vector3(-skin.transform.localScale.x, skin.transform.localScale.y, skin.transform.localScale.z);
		}
	}
}
