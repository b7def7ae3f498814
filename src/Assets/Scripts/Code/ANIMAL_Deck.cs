/*
 * Keeps a deck of card property objects in one shared list and lets callers load, query, edit and
 * save it. Cards come from '@'-separated text rows, either from newline-separated text
 * (CreateDeck, which both file loaders use) or from server XML whose card attributes are joined
 * into such a row. Either way each row passes through AddCardFromString into _cards. Queries
 * search or filter that list by ID, Grender or ranges of the type enum, and ExpFromCardsPower
 * averages the highest experience values. Save writes each card's ToString text, one per line, to
 * the server control, and both removal methods call Save right after editing the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

/// <summary>
/// ANIMAL_Deck:
/// Deck Management
/// </summary>
public class ANIMAL_Deck
{
	#region SUPPORT CLASS

	/// <summary>
	/// The single backing store for the deck. Count, the indexer and Cards() expose this same list,
	/// so changes made through Cards() change the deck itself.
	/// </summary>
	protected List<ANIMAL_CardProperties> _cards 											= new List<ANIMAL_CardProperties>();
	
	#endregion
	
	/// <summary>
	/// In this class it is only written by CreateDeck, which sets it to false.
	/// </summary>
	protected bool 		_deckReady													 		= false;
	/// <summary>
	/// In this class it is only written by CreateDeck, which resets it to 0.
	/// </summary>
	protected int		_cardCreated;
	
	#region PROPERTIES

	public int Count
	{ get { return _cards.Count; } }
	
	/// <summary>
	/// Looks up by list position, not card ID. An index outside 0..Count-1 throws
	/// ArgumentOutOfRangeException from List.
	/// </summary>
	public ANIMAL_CardProperties this[int index]
	{ get { return (ANIMAL_CardProperties)_cards[index]; } }

	public ANIMAL_CardProperties Get(int index)
	{ return this[index]; }
	
	public int CardCreated
	{ get { return _cardCreated; } }
	
	public bool Ready
	{ get { return _deckReady; } }

	#endregion
	
	#region PUBLIC: MANAGEMENT

	//-----------------------------
	//SortByType
	public void SortByType()
	{

		// Orders by the numeric value of the _type enum, lowest first. List.Sort is unstable, so
		// cards of the same type may swap places.
		_cards.Sort(delegate(ANIMAL_CardProperties x, ANIMAL_CardProperties y)
	    {
			if (x._type == y._type) 
				return 0;
			
	        if (x._type > y._type) 
				return 1;
	        else 
			    return -1;
		});
	}
	
	//-----------------------------
	//Get the mean value of the best five ANIMAL CARD Exp
	public int ExpFromCardsPower()
	{
		// -1 means no result; it is returned for an empty deck and again below when only special
		// cards exist.
		if (_cards.Count == 0)
			return -1;
		
		int value						 								= 0;

		List<int> exp_list 												= new List<int>();
		foreach(ANIMAL_CardProperties card in _cards)
		{
			//Special Cards are not considered
			if (card.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial)
				continue;
			
			exp_list.Add(card.Exp);
		}
		
		// The comparer returns 1 when x is smaller, so the list is sorted largest first and the
		// top values sit at the front.
		exp_list.Sort(delegate(int x, int y)
	    {
			if (x == y) 
				return 0;
			
	        if (x < y) 
				return 1;
	        else 
			    return -1;
		});
		
		// Example: non-special exps 10, 40 and 30 sort to 40, 30, 10, so best_count is 3, the sum
		// is 80 and the result is 80 / 3 = 26, since integer division truncates.
		int best_count													= Mathf.Min(5, exp_list.Count);
		// Reached when every card is kSpecial, because those were skipped above.
		if (best_count == 0)
			return -1;
		
		for (int i = 0; i!=best_count; ++i)
			value += exp_list[i];
		
		return value / best_count;
	}
	
	//------------------------------
	//IsSpecial
	public bool		IsSpecial(int id)
	{
		foreach (ANIMAL_CardProperties p in _cards)
		{
			// True as soon as any card with this ID has Grender kSpecial or kBlack. A match on ID
			// with another Grender does not end the loop, so later cards with the same ID are
			// still checked.
			if (p.Grender == ANIMAL_CardProperties.AAcard_Grender.kSpecial && p.ID == id) 
				return true; //Special
			else
			if (p.Grender == ANIMAL_CardProperties.AAcard_Grender.kBlack && p.ID == id) 
				return true; //Black
		}
		
		return false;
	}
	
	//------------------------------
	//AddCardFromString
	public ANIMAL_CardProperties		AddCardFromString(string arg0)
	{
		//# commented card
		if (arg0[0] == '#')
			return null;
		
		// A row starting with '#' returns null before this point. An empty string would throw at
		// arg0[0], but CreateDeck drops empty lines. Field parsing is done by InitFromString.
		ANIMAL_CardProperties p											= new ANIMAL_CardProperties();
		p.InitFromString(arg0);
		
		
		// Duplicate IDs are not checked. The ID lookups below return the first match in list
		// order.
		_cards.Add(p);
		return p;
	}
	
	//------------------------------
	//Init from XML
	
	protected int			InitFromXML(string arg0)
	{
		// XDocument.Parse throws XmlException on malformed text, and that exception goes to the
		// caller.
		XDocument xdoc 													= XDocument.Parse(arg0);

		//Check for ERROR
		if (xdoc != null)
		{
			// Only the first <error> element is read. A negative id returns -1 before any card is
			// added, while zero or a positive id goes on to read cards. A missing id attribute or
			// non-numeric text throws.
			XElement err_row											= xdoc.Descendants("error").FirstOrDefault();
			if (err_row != null)    
			{
				string err_id 											= err_row.Attribute("id").Value;
				if (int.Parse(err_id) < 0)
				{
					return -1;
				}
			}
			
			IEnumerable<XElement> deck 									= xdoc.Descendants("card");
            
			if (deck != null)
			{
				foreach (XElement e in deck)    
				{
					// Every attribute read here is required. If one is missing, Attribute returns
					// null and .Value throws, which stops the loop partway with earlier cards
					// already added.
					string attr_id											= e.Attribute("id").Value;
					string attr_name										= e.Attribute("name").Value;
					string attr_type										= e.Attribute("type").Value;
					string attr_back_ground									= e.Attribute("background").Value;
					string attr_animal										= e.Attribute("animal").Value;
					string attr_attack										= e.Attribute("attack").Value;
					string attr_defense										= e.Attribute("defense").Value;
					string attr_evolution									= e.Attribute("evolution").Value;
					string attr_exp											= e.Attribute("exp").Value;
					string attr_exp_pet_mult								= e.Attribute("exppetmult").Value;
					string attr_exp_adult_mult								= e.Attribute("expadultmult").Value;
					string attr_exp_evo_mult								= e.Attribute("expevomult").Value;
					string attr_max_attack									= e.Attribute("maxattack").Value;
					string attr_max_defence									= e.Attribute("maxdefence").Value;
					string attr_exp_pet_progress							= e.Attribute("exppetprogress").Value;
					string attr_feeding_bread								= e.Attribute("feedingcountbread").Value;
					string attr_feeding_water								= e.Attribute("feedingcountwater").Value;

					// The leading "@" makes the first field empty, ahead of the id. Animal comes
					// before background here, the reverse of the read order above, so this order
					// must match what InitFromString expects.
					AddCardFromString("@" +										
					                  attr_id + "@" +
					                  attr_name + "@" +
					                  attr_type + "@" +
					                  attr_animal + "@" +
					                  attr_back_ground + "@" +
					                  attr_attack + "@" +
					                  attr_defense + "@" +
					                  attr_evolution + "@" +
					                  attr_exp + "@" +
					                  attr_exp_pet_mult + "@" +
					                  attr_exp_adult_mult + "@" +
					                  attr_exp_evo_mult + "@" +
					                  attr_max_attack + "@" +
					                  attr_max_defence + "@" +
					                  attr_exp_pet_progress + "@" +
					                  attr_feeding_bread + "@" +
									  attr_feeding_water
					                  );
					                  
					
				}
			}
		}
		
		else
		{	//Server Error
			Debug.LogWarning("Errore XML in:" + arg0);
		}
		
		// Counts every card in the list, including any that were there before this call, because
		// nothing here clears _cards.
		return _cards.Count;
	}
	
	//------------------------------
	//ToString
	public override string ToString()
	{
		// One line per card, each ending in '\n'. An empty deck gives an empty string.
		string str_buffer												= string.Empty;
		foreach (ANIMAL_CardProperties p in _cards)
		{
			str_buffer 													= str_buffer + p.ToString() + "\n";
		}
		
		return str_buffer;
	}
	
	//------------------------------
	//Save
	public void Save()
	{
		// Uses the same newline-separated layout that CreateDeck splits on. An empty deck only
		// logs a warning and sends nothing.
		string str_buffer												= string.Empty;
		foreach (ANIMAL_CardProperties p in _cards)
		{
			string p_str_args											= p.ToString();
			str_buffer 													= str_buffer + p_str_args + "\n";
		}
		
		//Save on Server if not Empty
		if (str_buffer.Length > 0)
			ANIMAL_ServerControl.Instance.Deck_Save(str_buffer);
		else
			DebugConsole.LogWarning("* ANIMAL_Deck: Si e' tentato di salvare nel server un deck vuoto");
	}

	//------------------------------
	//DecrementBlackCardByID
	public bool DecrementBlackCardByID(int id)
	{
		// Only the first card with a matching ID is considered. The result is false if no card has
		// the ID or if its bread count is already 0, so the count is never lowered below 0.
		for(int i = 0; i!= _cards.Count; ++i)
		{
			if (_cards[i].ID == id)
			{
				if (_cards[i]._feeding_count_bread > 0)
				{
					_cards[i]._feeding_count_bread -= 1;
					return true;
				}

				return false;
			}
		}

		return false;
	}

	//------------------------------
	//GetCardByID
	public ANIMAL_CardProperties	GetCardByID(int id)
	{
		// Linear search returning the first match or null. Card(int) below behaves the same way.
		foreach(ANIMAL_CardProperties p in _cards)
		{
			if (p.ID == id)
				return p;
		}

		return null;
	}

	//------------------------------
	//GetCardsByType
	//Return a list of cards that matches the type to param, if not found any elements the list will remain to zero Count;
	public List<ANIMAL_CardProperties> GetCardsByType(ANIMAL_CardProperties.AAcard_Type type)
	{
		List<ANIMAL_CardProperties> analyzed_deck = new List<ANIMAL_CardProperties>();

		foreach (ANIMAL_CardProperties p in _cards)
		{
			if (p.Type == type)
				analyzed_deck.Add(p);
		}

		return analyzed_deck;
	}

	//---------------------------
	//Dump : Used for debug purpose
	public void Dump(string title)
	{
		// Writes the title and each card ID to both the in-game DebugConsole and the Unity log.
		DebugConsole.Log (title);
		Debug.Log (title);

		foreach (ANIMAL_CardProperties p in _cards)
		{
			DebugConsole.Log (p.ID.ToString());
			Debug.Log (p.ID.ToString());
		}
	}

	//------------------------------
	//Save
	public void Save(params int[] list)
	{
		string str_buffer												= string.Empty;
		// Each value is looked up as a card ID, not a position. Unknown IDs are skipped and
		// repeated IDs are written twice, so only the listed cards reach the server.
		foreach (int index in list)
		{
			ANIMAL_CardProperties p										= GetCardByID(index);
			if (p != null)
			{
				string p_str_args											= p.ToString();
				str_buffer 													= str_buffer + p_str_args + "\n";
			}
		}
		
		//Save on Server if not Empty
		if (str_buffer.Length > 0)
			ANIMAL_ServerControl.Instance.Deck_Save(str_buffer);
		else
			DebugConsole.LogWarning("* ANIMAL_Deck: Si e' tentato di salvare nel server un deck vuoto");
	}

	//------------------------------
	//GetDeckFromFile
	public void LoadFromFile(string file)
	{
		// Reads the whole file as text with a 32 KB buffer argument. CreateDeck then replaces the
		// current deck with its contents before the file is closed.
		Util_File u													= new Util_File(file, Util_File.Type.kRead, 32 * 1024, true);
		if (u != null)
		{
			string b												= u.ReadString();
			CreateDeck (b);
			
			u.Close(toPlayerPrefs:false);
		}
	}

	//------------------------------
	//GetBlackDeckFromFile
	public void LoadBlackFromFile(string file)
	{
		Util_File u													= new Util_File(file, Util_File.Type.kRead, 32 * 1024, true);
		if (u != null)
		{
			string b												= u.ReadString();
			// Closes the file before building the deck; otherwise it matches LoadFromFile.
			u.Close(toPlayerPrefs:false);
			
			CreateDeck (b);
		}
	}

	
	//------------------------------
	//_CreateCard
	IEnumerator _CreateCard(string[] row)
	{
		// Yields until the end of the frame and does nothing else.
		yield return new WaitForEndOfFrame();
	}

	#endregion

	//-------------------------------------------------------
	//
	//-------------------------------------------------------
	
	#region DECK MANAGEMENT
	
	//-----------------------
	//CREATE DECK
	
	public void CreateDeck(string args)
	{
		// RemoveEmptyEntries drops blank lines, so AddCardFromString never receives an empty
		// string.
		string[] deck_args												= args.Split(new char[]{'\n'},
                    																			System.StringSplitOptions.RemoveEmptyEntries
			                                                         														);
		
		// The deck is replaced, not merged: old cards are cleared and both counters reset before
		// the new rows are added.
		_cards.Clear ();
		_cardCreated													= 0;
		_deckReady 														= false;
		
		foreach (string str in deck_args)
		{
			AddCardFromString(str);
		}
	}

	//------------------------------

	public void		RemoveCardFromDeck(int id)
	{
		foreach (ANIMAL_CardProperties p in _cards)
		{
			// Only types below kSpecial_Power_1_Land count as removable here. The break right
			// after Remove stops the foreach before the modified list is enumerated again. Save
			// runs even when no card matched.
			if (p.ID == id && p._type < ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land)
			{
				_cards.Remove(p);
				break;
			}
		}
		
		Save();
	}

	//-----------------------------
	public void		RemoveSpecialCardFromDeck(int index)
	{
		
		foreach (ANIMAL_CardProperties p in _cards)
		{
			// The counterpart of RemoveCardFromDeck: only types at or above kSpecial_Power_1_Land
			// are removed, then the deck is saved.
			if (p.ID == index && p._type >= ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land)
			{
				_cards.Remove(p);
				break;
			}
		}
		
		Save();
	}
	
	//------------------------
	//Return the deck array
	public List<ANIMAL_CardProperties> Cards()
	{
		// Returns the live list, not a copy.
		return _cards;
	}
	
	//------------------------

	public List<ANIMAL_CardProperties> CardsBlack()
	{
		List<ANIMAL_CardProperties> p					= new List<ANIMAL_CardProperties>();
		foreach(ANIMAL_CardProperties q in _cards)
		{
			// These three filters split cards by enum range: up to kPrehistoric is animals, from
			// kBlack_Bear up is black, and the values strictly between are specials. They rely on
			// the enum's declared order.
			if (q.Type >= ANIMAL_CardProperties.AAcard_Type.kBlack_Bear)
				p.Add(q);
		}
		
		return p;
	}

	//------------------------
	
	public List<ANIMAL_CardProperties> CardsAnimals()
	{
		List<ANIMAL_CardProperties> p					= new List<ANIMAL_CardProperties>();
		foreach(ANIMAL_CardProperties q in _cards)
		{
			if (q.Type <= ANIMAL_CardProperties.AAcard_Type.kPrehistoric)
				p.Add(q);
		}
		
		return p;
	}
	
	//------------------------
	
	public List<ANIMAL_CardProperties> CardsSpecials()
	{
		List<ANIMAL_CardProperties> p					= new List<ANIMAL_CardProperties>();
		foreach(ANIMAL_CardProperties q in _cards)
		{
			if (q.Type > ANIMAL_CardProperties.AAcard_Type.kPrehistoric && q.Type < ANIMAL_CardProperties.AAcard_Type.kBlack_Bear)
				p.Add(q);
		}
		
		return p;
	}
	
	//------------------------
	

	
	#endregion
	
	//------------------------
	//CardsSpecials
	public List<ANIMAL_CardProperties.AAcard_Type>		CardsSpecials(ANIMAL_CardProperties.AAcard_Type type)
	{

		// Example: kWater yields the five Water powers followed by the All powers. A type not
		// handled by the switch yields only the All entries.
		List<ANIMAL_CardProperties.AAcard_Type> allowed			= new List<ANIMAL_CardProperties.AAcard_Type>();
		switch(type)
		{
		case ANIMAL_CardProperties.AAcard_Type.kLand:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Land);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Land);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Land);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Land);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Land);
			break;
		case ANIMAL_CardProperties.AAcard_Type.kAmphibia:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Amphibia);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Amphibia);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Amphibia);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Amphibia);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Amphibia);
			break;
		case ANIMAL_CardProperties.AAcard_Type.kWater:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Water);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Water);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Water);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Water);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Water);
			break;
		case ANIMAL_CardProperties.AAcard_Type.kFlying:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Flying);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Flying);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Flying);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Flying);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Flying);
			break;
		case ANIMAL_CardProperties.AAcard_Type.kInsects:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Insects);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Insects);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Insects);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Insects);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Insects);
			break;
		case ANIMAL_CardProperties.AAcard_Type.kPrehistoric:
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_Prehistoric);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_Prehistoric);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_Prehistoric);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_4_Prehistoric);
			allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_Prehistoric);
			break;
		}
		
		// Appended after the switch whatever the input type is.
		allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_1_All);
		allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_2_All);
		allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_3_All);
		allowed.Add(ANIMAL_CardProperties.AAcard_Type.kSpecial_Power_5_All);		

		return allowed;
	}

	//------------------------
	//Card: Return A ANIMAL_CardProperties by ID and NULL if not exist
	public ANIMAL_CardProperties Card(int id)
	{
		foreach(ANIMAL_CardProperties p in _cards)
		{
			if (p.ID == id)
				return p;
		}
		
		return null;
	}
	
	//--------------------------
	//UpdateProperties: If the local deck contained a certain card id update its properties	
	public void UpdateProperties(ANIMAL_CardProperties p)
	{
		// Replaces the stored reference of the first card whose ID matches with p. If no card
		// matches, the deck is left unchanged and p is not added.
		for (int i = 0; i != _cards.Count; ++i)
		{
			ANIMAL_CardProperties Card												= (ANIMAL_CardProperties)_cards[i];
			if (Card.ID == p.ID)
			{
				_cards[i]														= p;
				return;
			}
		}
	}


	//-------------------------- EOF --------------------
}
