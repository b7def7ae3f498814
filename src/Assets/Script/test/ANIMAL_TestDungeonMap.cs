/*
 * Test harness for the dungeon map: it builds an ANIMAL_DungeonMap from a card text asset, logs
 * it, and shows the current room's non-totem avatars on a set of locators. Clicking a room object
 * that carries ANIMAL_DungeonMapUI makes that room current, saves the map and rebuilds the
 * avatars. Clicks do nothing until NewDungeon or CreateDungeon has set map.
 */
using UnityEngine;
using System.Collections.Generic;

public class ANIMAL_TestDungeonMap : MonoBehaviour
{
    public TextAsset _cards;
    public tk2dTextMesh _info;
    public GameObject _prefabsAvatar;
    public List<GameObject> _locatorsAvatar;
    public Camera _camera;
    public string _name;

    private ANIMAL_DungeonMap map;
    List<GameObject> _avatars = new List<GameObject>();

    void NewDungeon()
    {       
        map = new ANIMAL_DungeonMap(_name, _cards.text, 15, 10, 10, true);
        map.Update();
        Debug.Log(map.ToString());

        UpdateAvatars();
    }

    void CreateDungeon()
    {
        // Unlike NewDungeon, this passes false as the last argument and does not refresh the
        // avatars.
        map = new ANIMAL_DungeonMap(_name, _cards.text, 15, 10, 10, false);
        map.Update();
        Debug.Log(map.ToString());

    }

    void UpdateAvatars()
    {
        // Old avatar objects are destroyed before the room is read, so a null room leaves the
        // locators empty.
        foreach(var o in _avatars)
        {
            Destroy(o);
        }

        ANIMAL_DungeonMapNode room = map.GetCurrentRoom();
        if(room == null)
        {
            return;
        }

        _info.text = room.ToString();
        
        // Each non-totem avatar takes the next locator in list order, so _locatorsAvatar needs at
        // least as many entries as the room has non-totem avatars.
        int c = 0;
        foreach (var a in room._avatar)
        {
            if (!a._isTotem)
            {
                GameObject avatargo = (GameObject)Instantiate(_prefabsAvatar);
                avatargo.GetComponent<ANIMAL_AvatarCharacterSetup>().UpdateAll(
                    a._data._grender,
                    a._data._index_hair,
                    a._data._index_head,
                    a._data._index_body,
                    a._data._index_legs,
                    a._data._index_gadget,
                    a._data._index_color);
                
                avatargo.transform.parent = _locatorsAvatar[c++].transform;
                avatargo.transform.position = Vector3.zero;
                avatargo.transform.localPosition = Vector3.zero;
                avatargo.transform.localScale = Vector3.one;

                _avatars.Add(avatargo);
            }
        }
    }

    void OnEnable()
    {
        
        if (Util_File.Exists(_name, true))
        {
        }

        // Logs every name returned by Util_File.DumpFiles between two marker lines.
        List<string> s = Util_File.DumpFiles();
        Debug.Log(" ---- FILES in PlayerPrefs ---- ");
        foreach(var d in s)
        {
            Debug.Log(d);
        }
        Debug.Log(" ---- ");
    }
    
    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 mousePos2D = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            // A zero-direction 2D raycast tests only the world point under the cursor.
            RaycastHit2D hitInfo = Physics2D.Raycast(_camera.ScreenToWorldPoint(mousePos2D), Vector2.zero);
            if (hitInfo)
            {
                if (map != null)
                {
                    ANIMAL_DungeonMapUI ui = hitInfo.collider.GetComponent<ANIMAL_DungeonMapUI>();
                    if (ui != null)
                    {                        
                        int x = ui.x;
                        int y = ui.y;
                        map.SetCurrentRoom(x, y);
                        map.Save();
                        UpdateAvatars();
                    }
                }

            }
        }
    }
}
