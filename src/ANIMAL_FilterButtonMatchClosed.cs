/*
 * Shows a finished match: both names, both scores, the date and a result line seen from the local
 * player's side. The result is found by comparing the local player's name, ignoring case, with
 * each side's name. It then compares the scores: a tie is a grey draw, a win is yellow, a loss is
 * red, and any other case gets a neutral text. If the two players' versions differ, the normal
 * button is swapped for its disabled variant. Pressing raises a static event with the stored
 * match.
 */
using UnityEngine;

public class ANIMAL_FilterButtonMatchClosed : MonoBehaviour 
{
    public delegate void DelegatePressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data);
    public static event DelegatePressButton OnPressButton;
    
    private ANIMAL_ServerProtocol.FILTER_MATCH.Data _dataMatch;
    private tk2dTextMesh _user1;
    private tk2dTextMesh _user2;
    private tk2dTextMesh _score1;
    private tk2dTextMesh _score2;
    private tk2dTextMesh _result;
    private tk2dTextMesh _date;

    public ANIMAL_ServerProtocol.FILTER_MATCH.Data Data
    {
        set
        {
            Transform s = transform.FindChild("Skin");

            _user1 = s.FindChild("User1").GetComponent<tk2dTextMesh>();
            _user2 = s.FindChild("User2").GetComponent<tk2dTextMesh>();
            _result = s.FindChild("Result").GetComponent<tk2dTextMesh>();
            _date = s.FindChild("Date").GetComponent<tk2dTextMesh>();

            // Each score sits in a child named TextMesh under SkinP1 or SkinP2, not directly under
            // Skin.
            GameObject parentScore1 = s.FindChild("SkinP1").gameObject;
            _score1 = parentScore1.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();

            GameObject parentScore2 = s.FindChild("SkinP2").gameObject;
            _score2 = parentScore2.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();

            _dataMatch = value;

            _user1.text = value._user1_name;
            _user2.text = value._user2_name;

            _score1.text = value._user1_score.ToString();
            _score2.text = value._user2_score.ToString();

            _date.text = value._date;

            // All three names are upper-cased, so "abc" and "ABC" count as the same player.
            string name = ANIMAL_GameData.Instance.Player.GetName();
            name = name.ToUpper();
            string n1 = value._user1_name;
            n1 = n1.ToUpper();
            string n2 = value._user2_name;
            n2 = n2.ToUpper();
            int s1 = value._user1_score;
            int s2 = value._user2_score;

            // The tie test comes first, so equal scores show a draw even when the local player is
            // in neither slot.
            if (s1 == s2)
            {
                _result.text = Util_Texts.getText(20007); //draw

                _result.color = new Color(200 / 255f, 200 / 255f, 200 / 255f);
            }

            else
            if (name == n1)
            {
                // Example: local player is user1 with scores 5 to 3, so s1 > s2 gives a yellow
                // win; with 3 to 5 it is a red loss.
                if (s1 > s2)
                {
                    _result.text = Util_Texts.getText(20008); //win
                    _result.color = new Color(1, 1, 0);
                }
                else
                {
                    _result.text = Util_Texts.getText(20009); //lose
                    _result.color = new Color(1, 0, 0);
                }
            }

            else
            if (name == n2)
            {
                // Mirror of the user1 case; since ties were handled above, reaching the else
                // branch means user2 scored more.
                if (s1 > s2)
                {
                    _result.text = Util_Texts.getText(20009); //lose
                    _result.color = new Color(1, 0, 0);
                }
                
                else
                {
                    _result.text = Util_Texts.getText(20008); //win
                    _result.color = new Color(1, 1, 0);
                }
            }

            else
                _result.text = Util_Texts.getText(20010);


            // check version
            if (value._version1 != value._version2)
            {
                s.FindChild("Button").gameObject.SetActive(false);


                for (int i = 0; i < s.childCount; i++)
                {
                    GameObject g = s.GetChild(i).gameObject;

                    if (g.name == "ButtonDisable")
                    {
                        g.SetActive(true);
                        break;
                    }
                }
            }
        }
    }

    private void OnPressed()
    {
        if (OnPressButton != null)
        {
            OnPressButton(_dataMatch);
        }
    }
}
