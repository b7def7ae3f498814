using UnityEngine;

//----------------------------------------------------------------------------
// La musica di ogni scena, suonata da Util_AudioManager
public class ANIMAL_MusicManager
{
	// volumi della musica: normale, sotto il tutorial e la battaglia (voce in italiano), titoli di coda
	public const float kVolumeHall		= 1.0f;
	public const float kVolumeTutorial	= 0.2f;
	public const float kVolumeCredits	= 1.0f;
	public const float kVolumeBattle	= 0.4f;

	public static void Intro()
	{
		Util_AudioManager.PlayMusic("Music_Intro");
	}

	public static void Hall()
	{
		Util_AudioManager.PlayMusic("Music_Hall");
	}

	public static void Dungeon()
	{
		Util_AudioManager.PlayMusic("Music_Dungeon");
	}

	public static void Cards()
	{
		Util_AudioManager.PlayMusic("Music_Cards");
	}

	public static void Credits()
	{
		Util_AudioManager.PlayMusic("Music_Credits");
	}

	public static void Battle()
	{
		Util_AudioManager.PlayMusic("Music_Battle");
	}
}
