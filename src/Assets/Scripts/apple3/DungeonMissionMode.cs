/// <summary>
/// Modalita' della missione nel dungeon: sconfiggi tutti gli avatar o trova gli oggetti negli scrigni.
/// (Stesso ordine di ANIMAL_DungeonGameData.Dungeon.MissionType)
/// </summary>
public enum DungeonMissionMode {
	kKillAvatar = 0,
	kFindObjects,
}
