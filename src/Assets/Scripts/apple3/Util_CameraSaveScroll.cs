using UnityEngine;

/// <summary>
/// Posizione della camera di scroll del dungeon salvata in "dungeoncamera.bin" (PlayerPrefs):
/// Load() la rimette se c'e'.
/// </summary>
public class Util_CameraSaveScroll : MonoBehaviour {

	public string _file = "dungeoncamera.bin";

	public void Load() {
		Util_File handle = Util_File.OpenRead (_file, true, false);
		if (handle == null) {
			return;
		}

		Vector3 p = transform.position;
		p.x = handle.ReadSingle ();
		p.y = handle.ReadSingle ();
		transform.position = p;
		handle.Close (false, false);
	}
}
