using UnityEngine;

/// <summary>
/// Catalogo degli oggetti da trovare nelle missioni: tipo (codice testo Util_Texts, stesso indice di
/// ANIMAL_DungeonMain._objectsGfx) e nome, scelti a caso per la missione.
/// </summary>
public static class ANIMAL_DungeonMissionObjects {

	public static int[] Type = { 20045, 20046, 20047, 20048, 20049 };

	public static string[] Name = { "Antico", "Perduto", "Sacro", "Magico", "d'Oro" };

	public static int GetObjectName() {
		return Random.Range (0, Name.Length);
	}

	public static int GetObjectType() {
		return Random.Range (0, Type.Length);
	}
}
