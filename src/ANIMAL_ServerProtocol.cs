/*
 * Turns the game server's XML replies into RESULT objects and maps server error codes to display
 * text. Each Parse_ method parses the reply with XDocument and expects a root element named
 * result. It copies any error id from an error child, then fills only the RESULT member that
 * belongs to its command and leaves the other members null. When the result root is missing, most
 * parsers return null; the close-match parser returns an empty RESULT instead. Malformed XML, or a
 * required attribute that is absent or not numeric, surfaces as an exception from the parse calls.
 * Callers compare _error._id with ERRORTYPE and can pass it to ReturnStringError to get
 * user-facing text.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using System.Globalization;
using System;

/// <summary>
/// Holds no fields of its own. It groups the static parsers with the plain data holders they fill,
/// so every call builds fresh objects and nothing is shared between calls.
/// </summary>
public class ANIMAL_ServerProtocol
{
    [System.Serializable]
    public enum ERRORTYPE
    {
        kOK                  = 0,
        kERROR_LOGIN         = -1,
        kERROR_LOAD_DECK     = -2,
        kERROR_UPDATE_DECK   = -3,
        kERROR_REGISTER_USER = -4,
        kERROR_REGISTER_PASSWORD = -5,
        kERROR_REGISTER_PROFANITY = -6,
        kERROR_LOGIN_AVATAR_DONT_EXIST = -7,
        kERROR_MATCH_JUST_EXIST = -8,
        kERROR_CREATE_MATCH  = -9,
        kERROR_CREATE_NOT_FOUND = -10,
        kERROR_RECOVER_PASSWORD_ERROR = -12,
        kERROR_GET_AVATAR = -20,
        kERROR_UPDATE_AVATAR = -21,
        kERROR_INFO_AVATAR = -22,
        kERROR_CARD_NOT_FOUND = -23,

        kERROR_ARCADE_GET_USER = -130,
        kERROR_ARCADE_GET_MATCH = -131,

        kERROR_ARCADE_ERROR_GET_MATCH_CARDS = -100,
        kERROR_ARCADE_ERROR_LOCAL_CARD = -101,
        kERROR_ARCADE_ERROR_REMOTE_CARD = -102,
        kERROR_ARCADE_ERROR_GET_INFO_MATCH = -103,
        kERROR_ARCADE_ERROR_SAVE_RESULT = -110,
        kERROR_ARCADE_ERROR_SPECIAL_CARD = -120,
        kERROR_RANK_ERROR = -200,
    };
	 
	/// <summary>
	/// Turns a code from _error._id into localized text by looking up a fixed Util_Texts index for
	/// each known failure. The int is cast to ERRORTYPE with no range check, so any value can reach
	/// the switch.
	/// </summary>
	public static string ReturnStringError (int id)
	{
		// Casting an int to an enum always succeeds in C#. Ids with no case here, such as kOK,
		// kERROR_ARCADE_ERROR_SAVE_RESULT or an unlisted value like -11, fall through to the
		// default.
		switch (((ANIMAL_ServerProtocol.ERRORTYPE)id)) 
		{
		case ERRORTYPE.kERROR_RANK_ERROR :
			return Util_Texts.getText(30);
		case ERRORTYPE.kERROR_CARD_NOT_FOUND :
			return Util_Texts.getText(31);
		case ERRORTYPE.kERROR_RECOVER_PASSWORD_ERROR :
			return Util_Texts.getText(32);
		case ERRORTYPE.kERROR_ARCADE_GET_USER :
			return Util_Texts.getText(33);
		case ERRORTYPE.kERROR_ARCADE_GET_MATCH :
			return Util_Texts.getText(34);
		case ERRORTYPE.kERROR_INFO_AVATAR :
			return Util_Texts.getText(35);
		case ERRORTYPE.kERROR_UPDATE_AVATAR :
			return Util_Texts.getText(36);
		case ERRORTYPE.kERROR_GET_AVATAR :
			return Util_Texts.getText(37);
		case ERRORTYPE.kERROR_ARCADE_ERROR_SPECIAL_CARD :
			return Util_Texts.getText(38);
		// Local and remote card failures share one text, so the user cannot tell which side
		// failed.
		case ERRORTYPE.kERROR_ARCADE_ERROR_LOCAL_CARD :
		case ERRORTYPE.kERROR_ARCADE_ERROR_REMOTE_CARD :
			return Util_Texts.getText(39);
		case ERRORTYPE.kERROR_ARCADE_ERROR_GET_INFO_MATCH :
			return Util_Texts.getText(40);
		case ERRORTYPE.kERROR_ARCADE_ERROR_GET_MATCH_CARDS :
			return Util_Texts.getText(41);
		case ERRORTYPE.kERROR_CREATE_NOT_FOUND :
			return Util_Texts.getText(42);
		case ERRORTYPE.kERROR_CREATE_MATCH :
			return Util_Texts.getText(43);
		case ERRORTYPE.kERROR_MATCH_JUST_EXIST :
			return Util_Texts.getText(44);
		case ERRORTYPE.kERROR_LOGIN_AVATAR_DONT_EXIST :
			return Util_Texts.getText(45);
		case ERRORTYPE.kERROR_REGISTER_PROFANITY :
			return Util_Texts.getText(46);
		case ERRORTYPE.kERROR_REGISTER_PASSWORD :
			return Util_Texts.getText(47);
		case ERRORTYPE.kERROR_REGISTER_USER :
			return Util_Texts.getText(48);
		case ERRORTYPE.kERROR_UPDATE_DECK :
			return Util_Texts.getText(49);
		case ERRORTYPE.kERROR_LOAD_DECK :
			return Util_Texts.getText(50);
		case ERRORTYPE.kERROR_LOGIN :
			return Util_Texts.getText(51);
		// The empty string means no text exists for this code. Callers can test it with
		// string.IsNullOrEmpty before showing a message.
		default :
			return string.Empty;
		}
	}

    /// <summary>
    /// Reads a login reply into _login._player._avatar. The server's error id is replaced with a
    /// client code when the reply has no login or no avatar. Example: "&lt;result&gt;&lt;error
    /// id='5'/&gt;&lt;/result&gt;" returns a RESULT with _login null and _error._id -1, because the
    /// missing login overrides the server's 5.
    /// </summary>
    public static ANIMAL_ServerProtocol.RESULT Parse_CommandLogin(string args)
    {
		// XDocument.Parse throws an XmlException on malformed input, so callers must be ready for
		// that exception.
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			// When the root element is not named result, the method returns null instead of a
			// RESULT.
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					// The server's own error id is recorded first. The login and avatar checks
					// below may overwrite it.
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						// The id attribute must exist and hold an integer. Otherwise the null
						// Attribute result or int.Parse throws.
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					// Without a login element, the else branch below sets kERROR_LOGIN (-1) and
					// returns. It creates an ERROR if the server sent none.
					XElement login = root.Element("login");
					if (login != null) 
					{
						result._login = new ANIMAL_ServerProtocol.LOGIN();
						// When login exists but has no player child, neither return inside this
						// block runs, and control reaches the return null at the end of the outer
						// block.
						XElement player = login.Element("player");
						if (player != null) 
						{
							result._login._player 		        = new ANIMAL_ServerProtocol.PLAYER();
							result._login._player._avatar        = new ANIMAL_ServerProtocol.AVATAR();
							// The player element must carry both id and name. The avatar id comes
							// from the player element, not from the avatar child.
							result._login._player._avatar._id    = int.Parse(player.Attribute("id").Value);
							result._login._player._avatar._name  = player.Attribute("name").Value;
							// A player without an avatar child is reported as
							// kERROR_LOGIN_AVATAR_DONT_EXIST (-7). The partly built login is
							// discarded, so callers never see a player whose avatar has no
							// appearance data.
							XElement avatar = player.Element("avatar");
							if (avatar != null) 
							{
								// Each body part is optional. A missing part keeps the AVATAR
								// default of -1. For example, a reply with only face value 3 gives
								// head 3 and body, legs and gadget -1.
								XElement face = avatar.Element("face");
								if (face != null) 
								{
									result._login._player._avatar._index_head  = int.Parse(face.Attribute("value").Value);
								}
								XElement body = avatar.Element("body");
								if (body != null) 
								{
									result._login._player._avatar._index_body  = int.Parse(body.Attribute("value").Value);
								}
								XElement legs = avatar.Element("legs");
								if (legs != null) 
								{
									result._login._player._avatar._index_legs  = int.Parse(legs.Attribute("value").Value);
								}
								XElement gadget = avatar.Element("gadget");
								if (gadget != null) 
								{
									result._login._player._avatar._index_gadget = int.Parse(gadget.Attribute("value").Value);
								}
								return result;
							}
							else
							{
								result._login = null;
								if (result._error == null) { result._error = new ANIMAL_ServerProtocol.ERROR(); }
								result._error._id = (int)ERRORTYPE.kERROR_LOGIN_AVATAR_DONT_EXIST;  
								return result;
							}							
						}					
					}
					else 
					{
						result._login = null;
						if (result._error == null) { result._error = new ANIMAL_ServerProtocol.ERROR(); }
						result._error._id = (int)ERRORTYPE.kERROR_LOGIN;  
						return result;
					}
				}
			}
			// Reached when the root is not named result, or when a login element has no player
			// child.
			return null;
		}
		// Builds a RESULT whose only member is _xml, holding a fixed label and the raw reply for
		// diagnostics.
		DebugConsole.LogError ("Error Login");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error login";
		result._xml._file = args;
		return result;
    }

    /// <summary>
    /// Reads a deck reply into a list of '@'-joined card strings in _deck._cards, plus the
    /// incompatible-cards flag.
    /// </summary>
    public static ANIMAL_ServerProtocol.RESULT Parse_DeckCommand(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}					
				}
				
				// The deck lookup runs even when an error element was found. If deck or its cards
				// child is absent, the method falls through to return null, and any parsed error
				// id is lost with the discarded result.
				XElement deck = xroot.Element("deck");
				if (deck != null) 
				{
					XElement incompatibleCards = deck.Element("incompatible_cards");
					if (incompatibleCards != null)
					{
						// The value is lowercased before bool.Parse, so "True" and "true" both
						// give true. A value such as "1" or "" throws a FormatException.
						string str = incompatibleCards.Attribute("value").Value;
						
						bool isBool = bool.Parse(str.ToLower());
						result._thereAreIncompatibleCards = isBool;
					}
					
					XElement cards = deck.Element("cards");
					if (cards != null)
					{
						// An empty cards element still produces a DECK with an empty list.
						IEnumerable<XElement> el = cards.Elements("card");					
						
						if (el != null)
						{
							result._deck = new ANIMAL_ServerProtocol.DECK();
							result._deck._cards = new List<string>();
							
							foreach (var item in el) 
							{
		                        
								// All eighteen attributes are required on every card. A single
								// missing one throws and aborts the whole reply.
								string id     = item.Attribute("id").Value;
								string grender = item.Attribute("grender").Value;
								string id_text = item.Attribute("id_text").Value;
								string type = item.Attribute("type").Value;							
								string animal_png = item.Attribute("animal_png").Value;
								string background_png = item.Attribute("background_png").Value;
								string attack     = item.Attribute("attack").Value;
								string defense    = item.Attribute("defense").Value;
								string exp = item.Attribute("exp").Value;
								string multi_exppet = item.Attribute("multi_exppet").Value;
								string multi_expadult = item.Attribute("multi_expadult").Value;
								string multi_expevolved = item.Attribute("multi_expevolved").Value;
								
								string att_max    = item.Attribute("att_max").Value;
								string def_max    = item.Attribute("def_max").Value;

								string exp_progress = item.Attribute("exp_progress").Value;
								string feeding_count_bread = item.Attribute("feeding_count_bread").Value;
								string feeding_count_water = item.Attribute("feeding_count_water").Value;

								string digital = item.Attribute("digital").Value;
								
								// The string starts with "@" and separates the 18 fields with "@",
								// in exactly this order. For example, id 7 and grender 1 give
								// "@7@1@...". Splitting on '@' yields an empty first entry
								// followed by the fields, so a field value containing '@' would
								// shift every later position for whatever code splits it.
								string card = "@" 					          + 
											   id               + "@"         + 
											   grender         + "@"         + 
											   id_text             + "@"         + 
											   type                  + "@"         + 
											   animal_png          + "@"         + 
											   background_png           + "@"         + 
											   attack             + "@"         + 
											   defense            + "@"         + 
											   exp        + "@"         + 
											   multi_exppet   + "@"         + 
											   multi_expadult    + "@"         + 
											   multi_expevolved    + "@"         + 
											   att_max           + "@"         + 
											   def_max           + "@"         + 
											   exp_progress        + "@"         + 
											   feeding_count_bread        + "@"         + 
											   feeding_count_water        + "@"         +
											   digital;

								Debug.Log("card found: " + card);
								
								result._deck._cards.Add(card);
		                        
							}                
							// Each card is logged before it is stored. The result returns once
							// every card element has been converted.
							return result;
						}
						else
						{
							result._deck = null;
							if (result._error == null) { result._error = new ANIMAL_ServerProtocol.ERROR(); }
							result._error._id = (int)ERRORTYPE.kERROR_LOGIN; 
							return result;
						}							
					}
				}
			}
			// Reached when the root is not named result, or when deck or cards is missing.
			return null;
		}
		
		DebugConsole.LogError ("Error deck command");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error deck command";
		result._xml._file = args;
		return result;
    }

    /// <summary>
    /// Reads an update reply into _update._count. A reply without an update element is turned into
    /// a client-side kERROR_UPDATE_DECK.
    /// </summary>
    public static ANIMAL_ServerProtocol.RESULT Parse_UpdateCommand(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					// When update is present, its count attribute is required and must be an
					// integer. When update is absent, -3 replaces any server id.
					XElement update = root.Element("update");
					if (update != null) 
					{
						result._update = new ANIMAL_ServerProtocol.UPDATE();
						result._update._count    = int.Parse(update.Attribute("count").Value);
					}
					else
					{
						result._update = null;
						if (result._error == null) { result._error = new ANIMAL_ServerProtocol.ERROR(); }
						result._error._id = (int)ERRORTYPE.kERROR_UPDATE_DECK; 
						return result;
					}	 
				}
				// Reached after the update element was parsed. A missing result root returns null
				// instead.
				return result;
			}
			return null;
		}
		DebugConsole.LogError ("Error update command");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error update command";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads a registration reply. Success is judged only from the error element's id, never from a
	/// dedicated element.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandRegister(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					// _register is created as soon as the root is found. _done is true only when
					// an error element exists with id 0 or more. Example: id 0 gives true, id -5
					// gives false, and a reply with no error element also gives false.
					result._register = new ANIMAL_ServerProtocol.REGISTER();
					if (result._error != null && result._error._id >= 0) { result._register._done  = true; }
					return result;
				}
			}
			return null;
		}
		DebugConsole.LogError ("Error register command");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error register command";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Container for match-history rows filled by Parse_CommandFilterMatch. The list starts empty,
	/// so a matches element with no match children gives zero rows.
	/// </summary>
	public class FILTER_MATCH
	{
		/// <summary>
		/// One match row. The versions stay 0 when the reply omits them, and _date is empty when
		/// the date attribute is absent.
		/// </summary>
		public class Data
        {
			public int _matchId;
            public int _user1_id;
			public int _user2_id;
			public int _user1_score;
			public int _user2_score;
			public float _version1;
			public float _version2;
			public string _user1_name;
			public string _user2_name;
			public string _date;
        }
		public List<ANIMAL_ServerProtocol.FILTER_MATCH.Data> _matches = new List<ANIMAL_ServerProtocol.FILTER_MATCH.Data>();
	}	
	
	/// <summary>
	/// Reads a matches list into _filterMatch, adding one Data row per match element in document
	/// order.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandFilterMatch(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					// Without a matches element the method returns null, even if an error id was
					// parsed.
					XElement games = root.Element("matches");
					if (games != null) 
					{
						IEnumerable<XElement> el = games.Elements("match");
						if (el != null)
						{
							result._filterMatch = new ANIMAL_ServerProtocol.FILTER_MATCH();
							foreach (var item in el) 
							{
								ANIMAL_ServerProtocol.FILTER_MATCH.Data m = new ANIMAL_ServerProtocol.FILTER_MATCH.Data();
								// Required on every match: player1_id, player1_name,
								// player1_score, player2_id, player2_name, player2_score and
								// match_id. A missing one throws, and no partial list is returned.
								m._user1_id = int.Parse(item.Attribute("player1_id").Value);
								m._user1_name = item.Attribute("player1_name").Value;
								// An empty score counts as 0, so score "" gives 0 and "3" gives 3.
								// The score attribute itself must still exist.
								if (string.IsNullOrEmpty(item.Attribute("player1_score").Value))
								{
									m._user1_score = 0;
								}
								else
								{
									m._user1_score = int.Parse(item.Attribute("player1_score").Value);
								}
								// Both versions start at 0, so a missing version attribute reads
								// as 0 rather than the AVATAR-style 1.0.
								m._version1 = 0;
								m._version2 = 0;
								
								CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
								ci.NumberFormat.CurrencyDecimalSeparator = ".";
								if (item.Attribute("player1_version") != null) 
								{	
									m._version1 = Float.Parse(item.Attribute("player1_version").Value, NumberStyles.Any, null);
								}
								if (item.Attribute("player2_version") != null) 
								{	
									m._version2 = Float.Parse(item.Attribute("player2_version").Value, NumberStyles.Any, null);
								}
								
								m._user2_id = int.Parse(item.Attribute("player2_id").Value);
								m._user2_name = item.Attribute("player2_name").Value;								
								// The date is kept as the raw string. It becomes empty when the
								// attribute is absent, so callers never get a null date.
								if (item.Attribute("date") != null) 
								{						
									m._date = item.Attribute("date").Value;
								}
								else
								{
									m._date = string.Empty;
								}
								
								if (string.IsNullOrEmpty(item.Attribute("player2_score").Value))
								{
									m._user2_score = 0;
								}
								else
								{
									m._user2_score = int.Parse(item.Attribute("player2_score").Value);
								}
								
								m._matchId = int.Parse(item.Attribute("match_id").Value);
								result._filterMatch._matches.Add(m);
							}
							return result;
						}
					}
				}
			}
			return null;
		}
		
		DebugConsole.LogError ("Error match command");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error match command";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads a leaderboard into _hallAvatars. count is the number of visible rows and decides
	/// whether the local player also gets a separate entry.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandFilterClassifica(string args, int count)
    {
       	XDocument doc = XDocument.Parse(args);
        ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT(); 
		
        if (doc != null)
        {            
            XElement xroot = doc.Element("result");
            if (xroot != null)
            {                          
                XElement root = xroot;
                if (root != null) 
                {
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
                    
                    XElement error = root.Element("error");
                    if (error != null) 
                    {
						result._error = new ANIMAL_ServerProtocol.ERROR();
                        result._error._id   = int.Parse(error.Attribute("id").Value);			
                    }
                    
                    XElement players = root.Element("players");
                    if (players!= null) 
                    {
						// The defaults -1 and 0 apply when the players element lacks these
						// attributes. A rank of -1 never exceeds a non-negative count, so no user
						// entry is built.
						int playerRank = -1;
						int userWins = 0;
						
						if (players.Attribute("player_rank") != null)
						{
							playerRank = int.Parse(players.Attribute("player_rank").Value);
						}
						if (players.Attribute("player_wins") != null)
						{
							userWins = int.Parse(players.Attribute("player_wins").Value);
						}
						
						IEnumerable<XElement> el = players.Elements("player");
						if (el != null)
                    	{
							result._hallAvatars = new ANIMAL_ServerProtocol.HALL_AVATARS();
                        
							CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
	        				ci.NumberFormat.CurrencyDecimalSeparator = ".";
	
	                        foreach (var item in el) 
	                        {
	                            // player_name, player_wins, player_rank and player_user_id are
	                            // required on every player element.
	                            string playerName = item.Attribute("player_name").Value;
	                            string wins = item.Attribute("player_wins").Value;
	                            string rank = item.Attribute("player_rank").Value;
	                            string userId = item.Attribute("player_user_id").Value;					
								
								// The version defaults to 1.0. An empty value keeps 1.0, and a
								// FormatException from the parse is logged as a warning while the
								// version stays 1.0.
								float version = 1.0f;
								if (item.Attribute("player_version") != null) 
								{	
									string str = item.Attribute("player_version").Value;
									try
									{										
										if (!string.IsNullOrEmpty(str))
										{
											version = Float.Parse(str, NumberStyles.Any, null);															
										}
									}
									catch(FormatException e)
					        		{			
            							Debug.LogWarning(e.Message);			
					        		}
								}
								
								ANIMAL_ServerProtocol.AVATAR avatar = new ANIMAL_ServerProtocol.AVATAR();
								// The avatar id is the player's user id and _challenge_win is the
								// win count. Appearance indices keep their -1 defaults.
								avatar._id = int.Parse(userId);
								avatar._name = playerName;
								avatar._challenge_win = int.Parse(wins);
								avatar._version = version;
								result._hallAvatars._avatars.Add(avatar);
	                        }

							// Example with count 10: player_rank 25 adds a user entry with _id 25,
							// player_rank 7 adds none, and player_rank 10 also adds none because
							// the test is strictly greater.
							if (playerRank > count)
							{
								result._hallAvatars._userAvatar = new ANIMAL_ServerProtocol.AVATAR();
								// Here _id carries the rank, not a user id, so code reading
								// _userAvatar must treat it as a position.
								result._hallAvatars._userAvatar._id = playerRank;
								// The name comes from the local ANIMAL_GameData singleton, so
								// Instance and its Player must be set up before this parser runs.
								result._hallAvatars._userAvatar._name = ANIMAL_GameData.Instance.Player.GetName();
								result._hallAvatars._userAvatar._challenge_win = userWins;
							}
	                        return result;
						}
                    }
                }
            }
            return null;  
		} 
		DebugConsole.LogError ("Error parse command avatar");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error parse command avatar";
		result._xml._file = args;
		return result;
	}
	
	/// <summary>
	/// Reads a player search reply into _hallAvatars with full appearance, stats and status flags,
	/// skipping entries without a name or id.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandFilterAvatar(string args)
    {
       	XDocument doc = XDocument.Parse(args);
        ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT(); 
		
        if (doc != null)
        {
            XElement xroot = doc.Element("result");
            if (xroot != null)
            {                          
                XElement root = xroot;
                if (root != null) 
                {                    
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
                    
                    XElement error = root.Element("error");
                    if (error != null) 
                    {
						result._error = new ANIMAL_ServerProtocol.ERROR();
                        result._error._id   = int.Parse(error.Attribute("id").Value);			
                    }
                    
                    XElement players = root.Element("players");
                    if (players != null) 
                    {
						IEnumerable<XElement> el = players.Elements("player");
						if (el != null)
                    	{
							result._hallAvatars = new ANIMAL_ServerProtocol.HALL_AVATARS();
							foreach (var item in el) 
                        	{						
								
								// All these attributes are read before the skip checks below, so
								// they are required even on entries that end up skipped.
								string playerId = item.Attribute("player_id").Value;
	                            string playerName = item.Attribute("player_name").Value;
								string sex = item.Attribute("player_sex").Value;
                            	string experience = item.Attribute("player_exp").Value;
                            
                            	string hair = item.Attribute("player_avatar_hair").Value;
                            	string head = item.Attribute("player_avatar_face").Value;
                            	string body = item.Attribute("player_avatar_dressup").Value;
                            	string legs = item.Attribute("player_avatar_dressdown").Value;
                            	string gadget = item.Attribute("player_avatar_gadget").Value;
                            	string color = item.Attribute("player_color").Value;
								
								// Defaults used when the optional online, gold, version and bot
								// attributes are absent.
								string isOnlineString = "0";
								string gold = "0";
								float version = 0.0f;
								bool isBot = false;
								// Entries with an empty name are left out of the list entirely.
								if (string.IsNullOrEmpty(playerName))
								{
									continue;

								}
								CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
								ci.NumberFormat.CurrencyDecimalSeparator = ".";
								// An empty version value keeps 0 and is never parsed.
								if (item.Attribute("player_game_version") != null) 
								{	
									string str = item.Attribute("player_game_version").Value;
									if (!string.IsNullOrEmpty(str))
									{
										version = Float.Parse(str, NumberStyles.Any, null);
									}
								}
								// bool.Parse after lowercasing accepts only "true" or "false" in
								// any case. Any other value throws.
								if (item.Attribute("player_bot") != null) 
								{	
									isBot = bool.Parse(item.Attribute("player_bot").Value.ToLower());
								}
								if (item.Attribute("player_online") != null) 
								{	
									isOnlineString = item.Attribute("player_online").Value;
								}
								if (item.Attribute("player_gold") != null) 
								{	
									gold = item.Attribute("player_gold").Value;
								}
								// The win, draw and lose attributes are required and must be
								// integers.
								string challenges_win            = item.Attribute("player_win").Value;
                            	string challenges_draw           = item.Attribute("player_draw").Value;
                            	string challenges_lose           = item.Attribute("player_lose").Value;
								
								ANIMAL_ServerProtocol.AVATAR avatar = new ANIMAL_ServerProtocol.AVATAR();
								// Entries with an empty id are skipped only after every attribute
								// above has been read.
								if (playerId == string.Empty)
								{
									continue;
								}
								avatar._version = version;
								avatar._isBot = isBot;
								avatar._id = int.Parse(playerId);
								avatar._name = playerName;
								// Experience is parsed as a number and then cast to int, which
								// truncates toward zero: "12.9" gives 12.
								avatar._exp = (int)Float.Parse(experience, NumberStyles.Any, null);
								avatar._index_body    = int.Parse(body);
								avatar._index_legs    = int.Parse(legs);
								avatar._index_gadget = int.Parse(gadget);
								avatar._index_hair = int.Parse(hair);
								avatar._index_head   = int.Parse(head);
								avatar._index_color    = int.Parse(color);
								
								avatar._challenge_win = int.Parse(challenges_win);
			                    avatar._challenge_lose = int.Parse(challenges_lose);
			                    avatar._challenge_draw = int.Parse(challenges_draw);
								
								// Only the exact string "0" means offline. "1", "false" and even
								// "" all set _online to true.
								if (isOnlineString == "0")
								{
									avatar._online = false;
								}
								else
								{
									avatar._online = true;
								}
								
								// Gold uses the same rule: any value other than "0", including "",
								// sets _gold to true.
								if (gold == "0")
								{
									avatar._gold = false;
								}
								else
								{
									avatar._gold = true;
								}
								
								// "m" or "M" gives grender 1. Any other value, including empty,
								// gives 2.
								if (sex.ToLower() == "m")
		                        {
		                            avatar._grender = 1;
		                        }
		                        else
		                        {
		                            avatar._grender = 2;
		                        }
								
								result._hallAvatars._avatars.Add(avatar);
							}
	                        return result;
						}
                    }
                }
            }
            return null;  
		} 
		DebugConsole.LogError ("Error parse command avatar");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error parse command avatar";
		result._xml._file = args;
		return result;
	}

    /// <summary>
    /// A player's appearance, stats and status, filled by the parsers and stored with Write and
    /// Read.
    /// </summary>
    [System.Serializable]
    public class AVATAR
    {
        [SerializeField] public int _exp;
        [SerializeField] public int _challenge_win;
        [SerializeField] public int _challenge_lose;
        [SerializeField] public int _challenge_draw;
        
		[SerializeField] public bool _online;
        [SerializeField] public bool _gold;

        [SerializeField] public string _name = string.Empty;
        /// <summary>
        /// An _id of -1 and index values of -1 mark data the server did not send. The parsers leave
        /// these defaults untouched when an attribute or element is missing.
        /// </summary>
        [SerializeField] public int _id = -1;

        [SerializeField] public int _grender  = 1;
        [SerializeField] public int _index_head = -1;
        [SerializeField] public int _index_body = -1;
        [SerializeField] public int _index_legs = -1;
        [SerializeField] public int _index_hair = -1;
        [SerializeField] public int _index_gadget = -1;
        [SerializeField] public int _index_color = -1;
        
		/// <summary>
		/// _version defaults to 1.0 here, but several parsers assign 0 explicitly when no version
		/// is sent.
		/// </summary>
		[SerializeField] public float _version = 1.0f;	
		[SerializeField] public bool _isBot = false;	
		[SerializeField] public bool _dungeon = false;	

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound. Head, legs and body fall in 0–8,
        /// hair in 0–11, color in 0–1 and gadget in 0–3.
        /// </summary>
        public void SetRandom()
        {            
             _grender  = UnityEngine.Random.Range(1, 2);
             _index_head = UnityEngine.Random.Range(0, 9);
             _index_legs = UnityEngine.Random.Range(0, 9);
             _index_body = UnityEngine.Random.Range(0, 9);
             _index_hair = UnityEngine.Random.Range(0, 12);
             _index_color = UnityEngine.Random.Range(0, 2);
             _index_gadget = UnityEngine.Random.Range(0, 4);
        }
        
        public override String ToString()
        {
            return "AVATAR:\ngrender:" + _grender.ToString() + "\nhead:" + _index_head.ToString() + "\nlegs:" + _index_legs.ToString() + "\nbody:" + _index_body.ToString() + "\nhair:" + _index_hair.ToString() + "\ncolor:" + _index_color.ToString() + "\ngadget:" + _index_gadget.ToString();
        }
		
		/// <summary>
		/// Writes fields in a fixed order that Read must mirror exactly. Adding, removing or
		/// reordering a field here requires the same change in Read and makes older saved data
		/// unreadable.
		/// </summary>
		public void Write(Util_File handle)
		{
			handle.Write(_name);
			handle.Write(_id);
			handle.Write(_exp);
			handle.Write(_grender);
			handle.Write(_index_head);
			handle.Write(_index_body);
			handle.Write(_index_legs);
			handle.Write(_index_hair);
			handle.Write(_index_gadget);
			handle.Write(_index_color);			
			handle.Write(_challenge_win);
			handle.Write(_challenge_lose);
			handle.Write(_challenge_draw);
			handle.Write(_online);
			handle.Write(_gold);
			handle.Write(_version);
			handle.Write(_isBot);
		}
		
		/// <summary>
		/// Reads the same sequence Write produced, with the same types. _dungeon is not part of the
		/// stream, so it keeps whatever value the object already held.
		/// </summary>
		public void Read(Util_File handle)
		{
			_name = handle.ReadString();
			_id = handle.ReadInt32();
			_exp = handle.ReadInt32();
			_grender = handle.ReadInt32();
			_index_head = handle.ReadInt32();
			_index_body = handle.ReadInt32();
			_index_legs = handle.ReadInt32();
			_index_hair = handle.ReadInt32();
			_index_gadget = handle.ReadInt32();
			_index_color = handle.ReadInt32();
			_challenge_win = handle.ReadInt32();
			_challenge_lose = handle.ReadInt32();
			_challenge_draw = handle.ReadInt32();
			_online = handle.ReadBoolean();
			_gold = handle.ReadBoolean();
			_version = handle.ReadSingle();
			_isBot = handle.ReadBoolean();
		}            
    }
    
    public class PLAYER
    {
        public AVATAR _avatar;
    }
    
    public class LOGIN
    {
        public PLAYER _player;
    }

    /// <summary>
    /// _id holds either the server's code or one assigned by a parser, such as -1 or -3 for missing
    /// elements.
    /// </summary>
    public class ERROR
    {
        public int _id;
    }

    public class MESSAGE
    {
        public string _value = string.Empty;
    }
    
    /// <summary>
    /// Filled only in a parser's fallback branch. _file keeps the raw reply text for logging.
    /// </summary>
    public class XML
    {
        public string _error = string.Empty;
        public string _file = string.Empty;
    }
    
    public class DECK
    {
        /// <summary>
        /// Each entry is an '@'-joined card string in the field order built by Parse_DeckCommand.
        /// </summary>
        public List<string> _cards;
    }

    public class UPDATE
    {
        public int _count;
    }

    public class REGISTER
    {
        public bool _done = false;
    }

    public class CREATE_MATCH
    {
        public int _id = -1;
    }

    /// <summary>
    /// _cards holds the ';'-separated tokens. _args holds the same tokens joined with newlines and
    /// stays null when no cards element was present.
    /// </summary>
    public class GAME_CARDS
    {
        public List<string> _cards;
        public string _args;
    }

    public class GAME_RESULT
    {
        public bool _done = false;
    }
    
    public class MATCH_INFO
    {
        public int _user_id1;
        public string _user_name1;
        public int _user_id2;
        public string _user_name2;
    }
    
    public class SPECIAL_CARD
    {
        public string _card;
    }

    public class BLACK_CARD
    {
        public string _card;
    }

    public class ANIMAL_CARD
    {
        public string _card;
    }
    
    public class CLOSE_MATCH
    {
        public bool _done;
    }
    
    /// <summary>
    /// _userAvatar is set only by the leaderboard parser, when the local player's rank lies beyond
    /// the visible rows, and its _id then holds that rank.
    /// </summary>
    public class HALL_AVATARS
    {
        public List<AVATAR> _avatars = new List<AVATAR>();
        public AVATAR _userAvatar;
    }

    /// <summary>
    /// Aggregate reply. Each parser sets _error and _message when present plus its own member, and
    /// everything else stays null or false.
    /// </summary>
    public class RESULT
    {
        public bool _thereAreIncompatibleCards;
        public MESSAGE _message;
        public ERROR  _error;
        public LOGIN _login;        
        public XML _xml;                
        public DECK  _deck;        
        public UPDATE _update;
        public REGISTER _register;
        public CREATE_MATCH  _createMatch;
        public GAME_CARDS  _gameCards;
        public GAME_RESULT  _gameResult;
        public MATCH_INFO _infoMatch;
        public SPECIAL_CARD _specialCard;
        public ANIMAL_CARD _animalCard;
        public BLACK_CARD _blackCard;
        public CLOSE_MATCH _closeMatch;
        public FILTER_MATCH _filterMatch;
        public HALL_AVATARS _hallAvatars;
    }
	
	/// <summary>
	/// Reads match participants into _infoMatch. A reply without an info element still returns the
	/// RESULT, with _infoMatch null.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameGetInfoMatch(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement info = root.Element("info");
					if (info != null) 
					{
						result._infoMatch = new ANIMAL_ServerProtocol.MATCH_INFO();
						// When info is present, all four attributes are required, and both ids
						// must be integers.
						result._infoMatch._user_id1 = int.Parse(info.Attribute("user_id1").Value);
						result._infoMatch._user_id2 = int.Parse(info.Attribute("user_id2").Value);
						result._infoMatch._user_name1   = info.Attribute("user1").Value;
						result._infoMatch._user_name2   = info.Attribute("user2").Value;
						return result;
					}
					else
					{
						return result;
					}
				}
			}
			return null;
		}		
		// Fallback for diagnostics: a fresh RESULT carrying only the label and the raw reply in
		// _xml.
		DebugConsole.LogError ("Error get info match");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error get info match";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads the cards attribute of a game reply into a token list and a newline-joined copy.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameGetCards(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement cards = root.Element("cards");
					if (cards != null) 
					{
						result._gameCards = new ANIMAL_ServerProtocol.GAME_CARDS();
						result._gameCards._cards = new List<string>();
						string value = cards.Attribute("value").Value;
                        
						// Splitting drops empty pieces. For example, "a;#b;;c" gives the tokens
						// "a", "#b" and "c".
						char[] delimeters = { ';' };
						string[] tokens = value.Split(delimeters,
						                   StringSplitOptions.RemoveEmptyEntries);
						
						foreach (var timer in tokens)
						{
							// Tokens starting with '#' are skipped, so the example above keeps
							// only "a" and "c".
							if (timer[0] == '#')
							{
								continue;
							}
							if (timer.Length == 0)
							{
								continue;
							}
							result._gameCards._cards.Add(timer);
						}
					}
					// _args starts null, and C# string concatenation treats null as empty, so "a"
					// and "c" become "a\nc\n". With zero tokens _args stays null.
					if (result._gameCards != null)
					{
						for (int i = 0; i < result._gameCards._cards.Count; i++)
						{
							result._gameCards._args += result._gameCards._cards[i] + "\n"; 
						}
					}
					return result;
				}
				return null;
			}
			return null;
		}		
		DebugConsole.LogError ("Error get cards command");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error get cards command";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads a save-result reply. Success is judged only from the error id, not from any dedicated
	/// element.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameSaveResult(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					// _gameResult is created only when an error element exists with id 0 or more.
					// A reply with no error element, or a negative id, returns without it.
					if (result._error != null && result._error._id >= 0) 
					{
						result._gameResult = new ANIMAL_ServerProtocol.GAME_RESULT();
						result._gameResult._done  = true;
					}
					else
					{
						return result;
					}
				}
				return result;
			}
			return null;
		}
		DebugConsole.LogError ("Error game save");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error game save";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Copies the card element's value string unchanged into _specialCard. Without a card element
	/// the RESULT comes back with _specialCard null.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameSpecialCard(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement card = root.Element("card");
					if (card != null) 
					{
						result._specialCard = new ANIMAL_ServerProtocol.SPECIAL_CARD();
						string str = card.Attribute("value").Value;
						result._specialCard._card = str;
					}
					else
					{
						return result;
					}
				}
				return result;
			}
			return null;
		}
		DebugConsole.LogError ("Error special card");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error special card";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Same flow as the special-card parser, storing the raw value in _animalCard instead.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameAnimalCard(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement card = root.Element("card");
					if (card != null) 
					{
						result._animalCard = new ANIMAL_ServerProtocol.ANIMAL_CARD();
						string str = card.Attribute("value").Value;
						result._animalCard._card = str;
					}
					else
					{
						return result;
					}
				}
				return result;
			}
			return null;
		}
		DebugConsole.LogError ("Error animal card");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error animal card";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Same flow again, storing the raw value in _blackCard.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameBlackCard(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement card = root.Element("card");
					if (card != null) 
					{
						result._blackCard = new ANIMAL_ServerProtocol.BLACK_CARD();
						string str = card.Attribute("value").Value;
						result._blackCard._card = str;
					}
					else
					{
						return result;
					}
				}
				return result;
			}
			return null;
		}
		DebugConsole.LogError ("Error animal card");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error animal card";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads a close-match reply, setting _closeMatch._done when the server's id signals success.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandGameCloseMatch(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					
					// The reply must contain an error element, because _error is read here without
					// a null check. Its absence throws a NullReferenceException. An id of 0 or
					// more marks the close as done.
					if (result._error._id >= 0) 
					{
						result._closeMatch = new ANIMAL_ServerProtocol.CLOSE_MATCH();
						result._closeMatch._done  = true;
						return result;
					}
				}
			}
			// Reached when the root is not named result or the id is negative. Unlike the other
			// parsers this returns the RESULT, never null.
			return result;
		}
		
		DebugConsole.LogError ("Error close match");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error close match";
		result._xml._file = args;
		return result;
    }
	
	/// <summary>
	/// Reads a create-match reply. _createMatch exists only when a match element was sent, and its
	/// id attribute must then be an integer.
	/// </summary>
	public static ANIMAL_ServerProtocol.RESULT Parse_CommandCreateMatch(string args)
    {
		XDocument doc = XDocument.Parse(args);
		ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT (); 
		if (doc != null) 
		{
			XElement xroot = doc.Element("result");
			if (xroot != null) 
			{
				XElement root = xroot;
				if (root != null) 
				{
					XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
					
					XElement error = root.Element("error");
					if (error != null) 
					{
						result._error = new ANIMAL_ServerProtocol.ERROR();
						result._error._id   = int.Parse(error.Attribute("id").Value);
					}
					
					XElement match = root.Element("match");	
					if (match != null) 
					{
						result._createMatch = new ANIMAL_ServerProtocol.CREATE_MATCH();
						result._createMatch._id = int.Parse(match.Attribute("id").Value);
					}
				}
				return result;
			}
			return null;
		}
		
		DebugConsole.LogError ("Error create match");
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error create match";
		result._xml._file = args;
		return result;
    }
    
    /// <summary>
    /// Reads a list of players into _hallAvatars with appearance and status flags, keeping at most
    /// 11 entries.
    /// </summary>
    public static ANIMAL_ServerProtocol.RESULT Parse_CommandAvatars(string args)
    {
       	XDocument doc = XDocument.Parse(args);
        ANIMAL_ServerProtocol.RESULT result = new ANIMAL_ServerProtocol.RESULT(); 
		
        if (doc != null)
        {
            XElement xroot = doc.Element("result");
            if (xroot != null)
            {                          
                XElement root = xroot;
                if (root != null) 
                {
                    XElement message = root.Element("message");
					if (message != null) 
					{
						result._message = new ANIMAL_ServerProtocol.MESSAGE();
						result._message._value = root.Value;
					}
                    
                    XElement error = root.Element("error");
                    if (error != null) 
                    {
						result._error = new ANIMAL_ServerProtocol.ERROR();
                        result._error._id   = int.Parse(error.Attribute("id").Value);
                    }
                    
					// Counts only the avatars actually added, so skipped entries do not count
					// toward the cap.
					int count = 0;
					
                    XElement players = root.Element("players");
                    if (players != null) 
                    {
                        IEnumerable<XElement> el = players.Elements("player");
						// _hallAvatars is created before the loop, so a players element with no
						// children yields an empty list rather than null.
						result._hallAvatars = new ANIMAL_ServerProtocol.HALL_AVATARS();
						CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        				ci.NumberFormat.CurrencyDecimalSeparator = ".";

                        foreach (var item in el) 
                        {
                            
							// All ten of these attributes are required on each player. Win, lose
							// and draw counts are not read here, so they stay 0.
							string playerId = item.Attribute("player_id").Value;
                            string playerName = item.Attribute("player_name").Value;
							string sex = item.Attribute("player_sex").Value;
                            string experience = item.Attribute("player_exp").Value;
                            
                            string hair = item.Attribute("player_avatar_hair").Value;
                            string head = item.Attribute("player_avatar_face").Value;
                            string body = item.Attribute("player_avatar_dressup").Value;
                            string legs = item.Attribute("player_avatar_dressdown").Value;
                            string gadget = item.Attribute("player_avatar_gadget").Value;
                            string color = item.Attribute("player_color").Value;
							
							string isOnlineString = "0";
							string gold = "0";
							float version = 0.0f;
							
							bool isBot = false;
							if (item.Attribute("player_game_version") != null) 
							{	
								version = Float.Parse(item.Attribute("player_game_version").Value, NumberStyles.Any, null);
							}							
							if (item.Attribute("player_bot") != null) 
							{	
								isBot = bool.Parse(item.Attribute("player_bot").Value.ToLower());
							}							
							if (item.Attribute("player_online") != null) 
							{	
								isOnlineString = item.Attribute("player_online").Value;
							}
							if (item.Attribute("player_gold") != null) 
							{	
								gold = item.Attribute("player_gold").Value;
							}		
							
                            
							ANIMAL_ServerProtocol.AVATAR avatar = new ANIMAL_ServerProtocol.AVATAR();
							// Entries with an empty id are skipped and do not advance the count.
							if (playerId == string.Empty)
							{
								continue;
							}
							avatar._id = int.Parse(playerId);
							avatar._version = version;
							avatar._isBot = isBot;
							avatar._name = playerName;
							avatar._exp = (int)Float.Parse(experience, NumberStyles.Any, null);
							avatar._index_body    = int.Parse(body);
							avatar._index_legs    = int.Parse(legs);
							avatar._index_gadget = int.Parse(gadget);
							avatar._index_hair = int.Parse(hair);
							avatar._index_head   = int.Parse(head);
							avatar._index_color    = int.Parse(color);
							
							// Only the exact string "0" is false for online and gold. Any other
							// value, including "", is true.
							if (isOnlineString == "0")
							{
								avatar._online = false;
							}
							else
							{
								avatar._online = true;
							}
							
							if (gold == "0")
							{
								avatar._gold = false;
							}
							else
							{
								avatar._gold = true;
							}
							
							// "m" in any case gives grender 1. Any other value gives 2.
							if (sex.ToLower() == "m")
                            {
                                avatar._grender = 1;
                            }
                            else
                            {
                                avatar._grender = 2;
                            }
							
							result._hallAvatars._avatars.Add(avatar);
							// The test runs after the increment, so the break happens when count
							// reaches 11. At most 11 avatars are returned.
							count++;
							if (count > 10)
							{
								break;
							}
                        }
                        return result;
                    }
                    else
                    {
						// Without a players element the RESULT is returned with _hallAvatars null.
						return result;
                    }
                }
            }
            return null;  
		} 
		DebugConsole.LogError ("Error commands avatar");
		result._gameCards = null;
		result = new ANIMAL_ServerProtocol.RESULT();
		result._xml = new ANIMAL_ServerProtocol.XML();
		result._xml._error = "Error commands avatar";
		result._xml._file = args;
		return result;
	}
}
