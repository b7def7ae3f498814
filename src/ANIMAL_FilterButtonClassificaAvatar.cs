/*
 * Shows one player row: the avatar's name, challenge win count and a "N. " rank label, plus a
 * favourite star checked against the avatar id. Assigning Data looks up and caches the three text
 * meshes, so it must run before either SetPosition overload, which write to the cached position
 * mesh. For a non-bot avatar whose version differs from the game version, the normal button is
 * hidden and a disabled variant is shown. Pressing raises a static event carrying the row's stored
 * copy of the avatar.
 */
using UnityEngine;

public class ANIMAL_FilterButtonClassificaAvatar : MonoBehaviour 
{
    public delegate void DelegatePressButton(ANIMAL_ServerProtocol.AVATAR Data);
    /// <summary>
    /// Static, so one subscription hears presses from every row, and each press passes that row's
    /// avatar.
    /// </summary>
    public static event DelegatePressButton OnPressButton;

    private ANIMAL_ServerProtocol.AVATAR _data;

    public ANIMAL_ServerProtocol.AVATAR Data
    {
        get { return _data; }
        set 
        {
            Transform s = transform.FindChild("Skin");

            _user = s.FindChild("Name").GetComponent<tk2dTextMesh>();
            _info = s.FindChild("Info").GetComponent<tk2dTextMesh>();
            _position = s.FindChild("Position").GetComponent<tk2dTextMesh>();

            // Builds a fresh AVATAR from the listed fields, so the stored data is a separate
            // object from the caller's value; fields not listed here keep their defaults.
            _data = new ANIMAL_ServerProtocol.AVATAR();

            _data._name      = value._name;
            _data._id        = value._id;
            _data._exp       = value._exp;
            _data._grender   = value._grender;
            _data._index_head   = value._index_head;
            _data._index_body   = value._index_body;
            _data._index_legs   = value._index_legs;
            _data._index_hair   = value._index_hair;
            _data._index_gadget = value._index_gadget;
            _data._index_color  = value._index_color;
            _data._challenge_win    = value._challenge_win;
            _data._challenge_lose   = value._challenge_lose;
            _data._challenge_draw   = value._challenge_draw;
            _data._online   = value._online;
            _data._gold     = value._gold;
            _data._version  = value._version;
            _data._isBot    = value._isBot;
            
            _user.text = _data._name;
            // The info line shows only the win count; losses and draws are stored but not
            // displayed.
            _info.text = value._challenge_win.ToString();

            GameObject favouriteObj = transform.FindChild("favourite").gameObject;
            ANIMAL_FavoriteStar favouriteComp = favouriteObj.GetComponent<ANIMAL_FavoriteStar>() as ANIMAL_FavoriteStar;
            favouriteComp.Check(value._id);

            // Bots are never disabled, whatever their version; a matching version leaves the
            // buttons as they are in the scene.
            if (value._version != ANIMAL_GameVersion.Version && value._isBot == false)
            {
                s.FindChild("Button").gameObject.SetActive(false);


                // Only direct children of Skin are scanned, and the loop stops at the first one
                // named ButtonDisable.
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

    /// <summary>
    /// Leaves the row with no action at all: the normal button and the disabled variant are both
    /// hidden.
    /// </summary>
    public void RemoveButtons()
    {
        Transform s = transform.FindChild("Skin");
        s.FindChild("Button").gameObject.SetActive(false);


        for (int i = 0; i < s.childCount; i++)
        {
            GameObject g = s.GetChild(i).gameObject;

            if (g.name == "ButtonDisable")
            {
                g.SetActive(false);
                break;
            }
        }
    }

    private void OnPressed()
    {
        // With no subscribers nothing happens; before Data is set, the event receives null.
        if (OnPressButton != null)
        {
            OnPressButton(_data);
        }
    }

    /// <summary>
    /// For example, index 3 gives the label "3. ".
    /// </summary>
    public void SetPosition(int index)
    {
        string text = index.ToString();
        text += ". ";

        _position.text = text;
    }
    /// <summary>
    /// Same label as above, and the colour is applied to both the position and the name text.
    /// </summary>
    public void SetPosition(int index, Color c)
    {
        string text = index.ToString();
        text += ". ";

        _position.text = text;
        _position.color = c;
        _user.color = c;
    }

    private tk2dTextMesh _user;
    private tk2dTextMesh _info;
    private tk2dTextMesh _position;
}
