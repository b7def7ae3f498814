/*
 * Shows a match row with the two players' names and raises one of two static events. One fires on
 * press and one fires on removal, and each carries the match data stored when Data was set.
 */
using UnityEngine;

public class ANIMAL_FilterButtonMatchAccept : MonoBehaviour 
{
    public delegate void DelegatePressButton(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data);
    public delegate void DelegatePressButtonRemoveMatch(ANIMAL_ServerProtocol.FILTER_MATCH.Data Data);
    public static event DelegatePressButton OnPressButton;
    public static event DelegatePressButton OnPressButtonRemoveMatch;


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

            // Keeps the caller's object itself, not a copy.
            _dataMatch = value;

            _user1.text = value._user1_name;
            _user2.text = value._user2_name;

        }
    }

    private void OnPressed()
    {
        if (OnPressButton != null)
        {
            OnPressButton(_dataMatch);
        }
    }

    /// <summary>
    /// Raises the removal event with the same stored match; nothing is removed here.
    /// </summary>
    private void OnRemoveMatch()
    {
        if (OnPressButtonRemoveMatch != null)
        {
            OnPressButtonRemoveMatch(_dataMatch);
        }
    }
}
