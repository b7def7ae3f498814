/// <summary>
/// Porte della stanza, nell'ordine di ANIMAL_DungeonMapNode._doors.
/// </summary>
public enum Door {
	kLeft = 0,
	kRight = 1,
	kUp = 2,
	kDown = 3,
}
