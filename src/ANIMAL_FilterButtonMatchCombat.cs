/*
 * Shows an ongoing match's two player names and keeps its own copy of the match data. Pressing the
 * row raises a static event with that copy.
 */
using UnityEngine;

public class ANIMAL_FilterButtonMatchCombat : MonoBehaviour 
{
    public delegate void DelegatePressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data);
    public static event DelegatePressButton OnPressButton;

    private ANIMAL_ServerProtocol.FILTER_MATCH.Data _dataMatch;

    private tk2dTextMesh _user1;
    private tk2dTextMesh _user2;

    public ANIMAL_ServerProtocol.FILTER_MATCH.Data Data
    {
        set
        {
            Transform s = transform.FindChild("Skin");

            _user1 = s.FindChild("User1").GetComponent<tk2dTextMesh>();
            _user2 = s.FindChild("User2").GetComponent<tk2dTextMesh>();

            // Copies only these nine fields into a new object; any other field of the match data,
            // such as the date, stays at its default in the copy.
            _dataMatch = new ANIMAL_ServerProtocol.FILTER_MATCH.Data();
            _dataMatch._matchId = value._matchId;
            _dataMatch._user1_id = value._user1_id;
            _dataMatch._user2_id = value._user2_id;
            _dataMatch._user1_score = value._user1_score;
            _dataMatch._user2_score = value._user2_score;
            _dataMatch._user1_name = value._user1_name;
            _dataMatch._user2_name = value._user2_name;
            _dataMatch._version1 = value._version1;
            _dataMatch._version2 = value._version2;

            _user1.text = value._user1_name;
            _user2.text = value._user2_name;

        }
    }

    private void OnPressed()
    {
        // The copy is sent to subscribers, so changes they make do not reach the object passed to
        // Data.
        if (OnPressButton != null)
        {
            OnPressButton(_dataMatch);
        }
    }
}
