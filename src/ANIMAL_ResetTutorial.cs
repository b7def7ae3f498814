/*
 * Resets tutorial and one-time message flags stored in PlayerPrefs to 0 and saves them. Start runs
 * this reset each time the component starts. When _resetFiles is set, it also removes dungeon save
 * keys and calls Util_File.RemoveAllFiles.
 */
using UnityEngine;

public class ANIMAL_ResetTutorial : MonoBehaviour {

    public bool _resetFiles = false;


    /// <summary>
    /// Static, so other code can reset the flags without an instance of this component.
    /// </summary>
    public static void Reset()
    {

        // Flags are set to 0 rather than deleted, so each key still exists after the reset.
        PlayerPrefs.SetInt("_tutorial1", (int)0);
        PlayerPrefs.SetInt("_tutorial2", (int)0);
        PlayerPrefs.SetInt("_tutorial3", (int)0);
        PlayerPrefs.SetInt("_tutorial4", (int)0);
        PlayerPrefs.SetInt("_tutorial5", (int)0);
        PlayerPrefs.SetInt("_tutorial6", (int)0);
        PlayerPrefs.SetInt("_tutorial7", (int)0);
        PlayerPrefs.SetInt("_tutorial8", (int)0);
        PlayerPrefs.SetInt("_tutorial9", (int)0);
        PlayerPrefs.SetInt("_tutorial10", (int)0);
        PlayerPrefs.SetInt("_symerex", (int)0);
        PlayerPrefs.SetInt("_matches", (int)0);
        PlayerPrefs.SetInt("_openregister", (int)0);

        PlayerPrefs.SetInt("_tutorialFavorite", (int)0);

        //-- DUNGEON
        PlayerPrefs.SetInt("_dungeonTutorial", (int)0);
        PlayerPrefs.SetInt("_dungeonNuovoAlert", (int)0);

        PlayerPrefs.SetInt("_tutorialDungeonIntro", (int)0);
        PlayerPrefs.SetInt("_tutorialfindobject1", (int)0);
        PlayerPrefs.SetInt("_tutorialfindobject2", (int)0);
        PlayerPrefs.SetInt("_tutorialkillobject", (int)0);
        PlayerPrefs.SetInt("__tutorialDungeonMissionAvailable", (int)0);
        PlayerPrefs.SetInt("__tutorialDungeonMissionAvailableCountBattle", (int)0);

        PlayerPrefs.SetInt("__dungeonMasterDefeat", (int)0);

        PlayerPrefs.SetInt("__dungeonCerberoMessage", (int)0);
        PlayerPrefs.SetInt("__dungeonCerberoDefeat", (int)0);

        PlayerPrefs.SetInt("_dungeonIntroMessage", (int)0);

        PlayerPrefs.SetInt("__tutorialTestRennaAndBlacksCard", (int)0);
        PlayerPrefs.SetInt("__tutorialGetFirstBlackCard", (int)0);


        PlayerPrefs.SetInt("__tutorialBlackCards", (int)0);
        PlayerPrefs.SetInt("_tutorial4slots", (int)0);
        PlayerPrefs.SetInt("_deckmessage", (int)0);

        PlayerPrefs.SetInt("__tutorialFeeding", (int)0);
        
        // Writes the changes to disk right away instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    void Start()
    {
        Reset();

        if (_resetFiles)
        {
            // With no game data, the id stays 0 and the deleted key becomes
            // "0_dungeonarena_mission.bin".
            int playerID = 0;

            if (ANIMAL_GameData.Instance != null)
                playerID = ANIMAL_GameData.Instance.Player.GetID();

            PlayerPrefs.DeleteKey(playerID + "_dungeonarena_mission.bin");

            PlayerPrefs.DeleteKey("dungeonmap.bin");
            // The defeat flag is reset under a player-prefixed key when game data exists, and
            // under the bare key otherwise.
            if(ANIMAL_GameData.Instance != null)
                PlayerPrefs.SetInt(playerID + "__dungeonCerberoDefeat", (int)0);
            else
                PlayerPrefs.SetInt("__dungeonCerberoDefeat", (int)0);

            Util_File.RemoveAllFiles(true);
        }
    }

	void Update () {

	}
}
