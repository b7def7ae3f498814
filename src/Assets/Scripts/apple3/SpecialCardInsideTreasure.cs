/// <summary>
/// Premio dentro lo scrigno (parametro di ANIMAL_DungeonMain.OnSpecialCardWon).
/// </summary>
public enum SpecialCardInsideTreasure {
	kSpecialCard,
}
