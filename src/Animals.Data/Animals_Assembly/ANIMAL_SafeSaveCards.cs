/*
 * Keeps a PlayerPrefs queue of card saves: Save appends "playerID;args" under an indexed key and
 * bumps a stored count, and Restore drains every entry and replays each to the server control.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_SafeSaveCards
{
    public static void Restore()
    {
        List<string[]> cards = new List<string[]>();
        int count = PlayerPrefs.GetInt("ANIMAL_future_save_count");
        if (count > 0)
        {
            for (int i = 0; i < count; ++i)
            {
                string key = "ANIMAL_future_save_count_key" + i;
                string cardArgs = PlayerPrefs.GetString(key);

                char[] splitterServerArgs = { ';' };
                string[] args = cardArgs.Split(splitterServerArgs, System.StringSplitOptions.RemoveEmptyEntries);
                cards.Add(args);

                PlayerPrefs.DeleteKey(key);
            }
        }
        // The count is cleared and flushed before the replay below, so the stored entries are gone
        // whether or not each send succeeds.
        PlayerPrefs.SetInt("ANIMAL_future_save_count", 0);
        PlayerPrefs.Save();

        foreach (string[] c in cards)
        {
            // Entries are split on ';', so only the part of args before its first ';' reaches the
            // call.
            ANIMAL_ServerControl.Instance.Deck_SaveCard(int.Parse(c[0]), c[1]);
        }
    }

    public static void Save(string playerID, string args)
    {
        int count = PlayerPrefs.GetInt("ANIMAL_future_save_count");
        string key = "ANIMAL_future_save_count_key" + count;
        
        PlayerPrefs.SetString(key, playerID + ";" + args);
        PlayerPrefs.SetInt("ANIMAL_future_save_count", count + 1);
        PlayerPrefs.Save();

        DebugConsole.LogWarning("SAFE Save card: " + args);
    }
}
