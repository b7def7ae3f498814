/*
 * Shows one card built from the first usable line of a text asset, then feeds it experience in
 * random amounts at random intervals. Start fills the line list; Update spawns the card from the
 * prefab after one second and starts the experience countdown, which pauses while the card is
 * still adding experience.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ANIMAL_PlayerCards : MonoBehaviour
{
    public GameObject _prefabsCard;
    public TextAsset assets;

    private float _timer = 0f;
    private float _timerToExp = 0f;
    List<string> _cards = new List<string>();
    private GameObject _card;

    void Start()
    {
        char[] delemiters = { '\n' };
        string[] cards = this.assets.text.Split(delemiters, StringSplitOptions.RemoveEmptyEntries);
        foreach (string card in cards)
        {
            // Lines whose first character is '#' are skipped, and splitting on '\n' alone leaves
            // any '\r' at the end of a line.
            if (card[0] == '#')
                continue;
            if (card.Length == 0)
                continue;
            _cards.Add(card);
        }
    }
	// Update is called once per frame
	void Update ()
	{
        _timer += Time.deltaTime;
        if (_timer > 1f)
        {
            // A large negative value keeps the timer below one second for an impractically long
            // time, so the card is built once.
            _timer = -1e9f;

            ANIMAL_CardProperties props = new ANIMAL_CardProperties();
            string card = _cards[0];
            props.InitFromString(card);

            Destroy(_card);
            _card = (GameObject) Instantiate(_prefabsCard);
            _card.GetComponent<ANIMAL_CardWrapperEntity>().Create(props);
            
            _card.transform.position = new Vector3(0f, 0f, 0f);
            _timerToExp = 2f;

            _card.GetComponent<ANIMAL_CardEntity>().ExpShowProgressBar();
        }
        
        if (_timerToExp > 0f && !_card.GetComponent<ANIMAL_CardEntity>().IsAddExperience())
        {
            _timerToExp -= Time.deltaTime;
            if (_timerToExp < 0f)
            {
                // Unity's integer Range excludes its upper bound, so each grant is 10 to 29, and
                // the next one comes 0.5 to 1 seconds later.
                _card.GetComponent<ANIMAL_CardEntity>().AddExperience(UnityEngine.Random.Range(10, 30));
                _timerToExp = UnityEngine.Random.Range(0.5f, 1f);
            }
        }
    }

}
