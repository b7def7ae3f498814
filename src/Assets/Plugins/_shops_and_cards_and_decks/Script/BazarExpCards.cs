/// <summary>
/// Carte esperienza del bazar: il nome (ToString) identifica la carta (maschio/femmina, punti esperienza).
/// </summary>
public enum BazarExpCards {
	kNone,
	kExpM_250,
	kExpM_500,
	kExpM_1000,
	kExpM_1500,
	kExpM_5000,
	kExpF_250,
	kExpF_500,
	kExpF_1000,
	kExpF_1500,
	kExpF_5000,
}
