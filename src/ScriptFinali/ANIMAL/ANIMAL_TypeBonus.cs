/// <summary>
/// Scrigno della stanza: con qualcosa dentro (kBonus = 0, contato da ANIMAL_DungeonMap.ValidateDungeon),
/// vuoto, gia' aperto e svuotato, nessuno scrigno.
/// </summary>
public enum ANIMAL_TypeBonus {
	kBonus = 0,
	kBonusNo,
	kUsed,
	kNone,
}
