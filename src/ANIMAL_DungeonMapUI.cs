/*
 * Colours one minimap cell for grid position x, y by polling ANIMAL_DungeonMap every 0.05 seconds
 * from a coroutine started in OnEnable. Empty cells are hidden along with their four door
 * children. Unvisited rooms are drawn faint, or grey if a door leads to a visited room. Visited
 * rooms are drawn gold with their existing doors shown, and the current room pulses between light
 * grey and white.
 */
using System.Collections;
using UnityEngine;

public class ANIMAL_DungeonMapUI : MonoBehaviour 
{
    public int x;
    public int y;

    void OnEnable()
    {
        StartCoroutine(__update());
    }

	System.Collections.IEnumerator __update()
	{
        Color _color1 = new Color(0.7f, 0.7f, 0.7f);
        Color _color2 = Color.white;
        float _maxAnimationTime = 1.0f;

        float _timer = 0;
        bool direction = false;

        // The loop never exits on its own. Unity stops it when the GameObject is deactivated or
        // destroyed, and OnEnable starts a new one.
        while (true)
        {
            yield return new WaitForSeconds(0.05f);

            // Se non esiste il manager esco
            if (ANIMAL_DungeonMap.GetInstance() == null)
            {
                continue;
            }

            // Recupero la stanza attuale 
            ANIMAL_DungeonMapNode _room = ANIMAL_DungeonMap.GetInstance()._data._rooms[x, y];
            ANIMAL_DungeonMapNode _current = ANIMAL_DungeonMap.GetInstance().GetCurrentRoom();

            // Se non è una stanza la rendo invisibile
            if (_room == null)
            {
                this.GetComponent<Renderer>().enabled = false;

                // The first four children are treated as the door markers.
                for (int i = 0; i < 4; i++)
                {
                    this.transform.GetChild(i).gameObject.SetActive(false);
                }

                continue;
            }

            // Se è una stanza visitata la coloro di giallo
            if (_room.Visited)
            {
                this.GetComponent<Renderer>().enabled = true;
                this.GetComponent<tk2dSprite>().color = new Color(194f/255.0f, 134f/255.0f, 30f/255.0f);

                // e se  è la stanza attuale la coloro sotto al giallo anche con il lampeggio
                if (_current == _room)
                {
                    // Each 0.05 s tick adds the last frame's Time.deltaTime. When _timer passes 1
                    // it resets and direction flips, so the colour fades one way and then back.
                    // For example, at _timer 0.5 the channels are halfway, at 0.85.
                    _timer += Time.deltaTime;
                    if (_timer > 1)
                    {
                        _timer = 0;
                        direction = !direction;
                    }
                    Color _color = Color.white;
                    if (direction == false)
                    {
                        _color = Color.Lerp(_color1, _color2, (_timer / _maxAnimationTime));
                    }
                    else
                    {
                        _color = Color.Lerp(_color2, _color1, (_timer / _maxAnimationTime));
                    }

                    this.GetComponent<tk2dSprite>().color = _color;
                }
            }
            // Se non è stata visitata la coloro di grigio
            else
            {
                this.GetComponent<Renderer>().enabled = true;
                // This translucent dull red stays unless the door loop below finds a visited
                // neighbour and switches it to opaque grey.
                this.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.3f, 0.3f, 0.5f);

                foreach (ANIMAL_DungeonMapNode.DOOR _door in _room._doors)
                {
                    if (_door != null)
                    {
						// Doors with negative coordinates are skipped before GetRoom is called.
						if (_door._x < 0 || _door._y < 0)
							continue;
						
                        ANIMAL_DungeonMapNode _doorNode = ANIMAL_DungeonMap.GetInstance().GetRoom(
                            _door._x,
                            _door._y
                            );
                        if (_doorNode != null)
                        {
                            if (_doorNode.Visited)
                            {
                                this.GetComponent<Renderer>().enabled = true;
                                this.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f);
                            }
                        }
                    }
                }

                // Unvisited rooms stop here, so the door children keep whatever active state they
                // already had.
                continue;
            }

            // Hide all doors
            int[] index = new int[4];
            // Maps a position in _doors to a child index. Entry 0 (s) shows child 1, entry 1 (n)
            // shows child 0, entry 2 (w) shows child 2 and entry 3 (e) shows child 3.
            index[0] = 1;	// s
            index[1] = 0;	// n
            index[2] = 2;	// w
            index[3] = 3;	// e
            // Hiding every marker first means a door that has disappeared since the last tick does
            // not stay visible.
            for(int i = 0; i < 4; i++)
            {
                 this.transform.GetChild(i).gameObject.SetActive(false);
            }

            // Visualizzo le porte della stanza
            for (int i = 0; i < _room._doors.Count; i++)
            {
                ANIMAL_DungeonMapNode.DOOR _o = _room._doors[i];
                if (_o != null)
                {
                    ANIMAL_DungeonMapNode _oNode = ANIMAL_DungeonMap.GetInstance().GetRoom(
                        _o._x,
                        _o._y
                        );
                    // A marker turns on only when the door's target room exists in the map; a
                    // missing target is only logged.
                    if (_oNode != null)
                    {
                        this.transform.GetChild(index[i]).gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.Log("non ho trovato la stanza dentro la mappa [" + _o._x + "," + _o._y + "]");
                    }
                }
            }   
        }
    }

    // Update is called once per frame
    void Update () 
	{
	    
	}
}
