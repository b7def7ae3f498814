/*
 * Loads a newline-separated word list from a text asset into a static list, one word per frame,
 * and keeps the object across scene loads. The static Validate rejects any input that contains a
 * listed word, either as typed or after common digit and symbol substitutions are mapped back to
 * letters. Because loading is spread over frames, Validate checks only the words added so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ANIMAL_BadWords : MonoBehaviour 
{
    public  TextAsset       _badwordsText   = null;

    private static List<string> _database = new List<string>();
    private static string       regularExpMatch = string.Empty;

    // Use this for initialization
    IEnumerator Start()
    {
        DontDestroyOnLoad(this.gameObject);
        char[] splitters = {'\n'};
        string[] words = _badwordsText.text.Split(splitters, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string word in words)
        {
            yield return new WaitForEndOfFrame();
            regularExpMatch += word + "|";
            _database.Add(word);
        }
    }

    // METODI STOTICI

    /// <summary>
    /// Return true if word is approved and false if word is not approved
    /// </summary>
    /// <param name="word"></param>
    /// <returns></returns>
    public static bool Validate(string word)
    {
        // Both strings are lower-cased, so matching ignores case. For each listed word the input
        // is tested as typed, then with each single substitution (0→o, 1→i, 4→a, 3→e, +→t, 5→s),
        // then with all of them at once; the first hit returns false.
        foreach (string bword in _database)
        {
            string find = bword.ToLower();
            string source = word.ToLower();
            if (find == source)
                return false;
            if (source.Contains(find))
                return false;

            // nump to text ----
            string source2 = source.Replace('0', 'o');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;



            source2 = source.Replace('1', 'i');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
            source2 = source.Replace('4', 'a');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
            source2 = source.Replace('3', 'e');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
            source2 = source.Replace('+', 't');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
            source2 = source.Replace('5', 's');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
            // Only this combined pass catches inputs that mix substitutions, for example 'h3ll0',
            // which matches 'hello' only after both the 3 and the 0 are replaced.
            source2 = source.Replace('+', 't').Replace('3', 'e').Replace('4', 'a').Replace('1', 'i').Replace('0', 'o').Replace('5', 's');
            if (find == source2)
                return false;
            if (source2.Contains(find))
                return false;
        }
        // This is reached when no listed word matched, which includes the case where the list is
        // still empty.
        return true;
    }



    // Update is called once per frame
    void Update()
    {

    }
}
