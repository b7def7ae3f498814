/// <summary>
/// Premio dentro lo scrigno (parametro di ANIMAL_DungeonMain.OnSpecialCardWon),
/// nell'ordine delle frequenze di ANIMAL_DungeonGameData.GetSpecialGiftCard.
/// </summary>
public enum SpecialCardInsideTreasure {
	kSpecialCard,
	kExpM_250,
	kExpM_500,
	kExpM_1000,
	kExpF_250,
	kExpF_500,
	kExpF_1000,
	kAnimal,
}
