/// <summary>
/// Difficolta' della missione nel dungeon (il nome viene confrontato come stringa, il valore e' la variabile $difficulty).
/// </summary>
public enum DungeonMissionType {
	kEasy,
	kNormal,
	kHard,
	kEasyFilterCard,
	kNormalFilterCard,
	kHardFilterCard,
	kMaster,
	kCerbero,
}
