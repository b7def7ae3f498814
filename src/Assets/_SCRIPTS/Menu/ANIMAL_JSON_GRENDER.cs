/// <summary>
/// Sesso dell'avatar come lo usa il server (AVATAR._grender): 1 maschio, 2 femmina.
/// </summary>
public class ANIMAL_JSON_GRENDER
{
	public enum GRENDER
	{
		MALE = 1,
		FEMALE = 2,
	}
}
