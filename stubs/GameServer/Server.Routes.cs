// Stand-in for the game's PHP server: the endpoints (path -> handler).
// Add an endpoint: one entry here, and a method in the area's Server.*.cs file when it needs one.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const string kScripts = "/animal/scripts/";	// ANIMAL_Urls.kServerPath
		const string kFiles = "/animalgame/";		// static files (kAdministratorMessagePath)

		Dictionary<string, Func<Request, Reply>> Routes()
		{
			var routes = new Dictionary<string, Func<Request, Reply>>
			{
				// start-up
				{ kScripts + "test_connection.php", r => "OK" },
				{ kScripts + "text.php", Text },
				{ kFiles + "~files/~developer/~shared/ANIMAL_Config.txt", r => Resource("ANIMAL_Config.txt") },
				{ kFiles + "administratorMessage.txt", r => Resource("administratorMessage.txt") },
				{ kFiles + "administratorMessage_e.txt", r => Resource("administratorMessage.txt") },
				{ kFiles + "systemMessage.xml", r => Resource("systemMessage.xml") },
				{ kFiles + "systemMessage_e.xml", r => Resource("systemMessage.xml") },
			};
			AccountRoutes(routes);
			CardRoutes(routes);
			MatchRoutes(routes);
			ListRoutes(routes);
			BazarRoutes(routes);
			FileRoutes(routes);
			DungeonRoutes(routes);
			return routes;
		}
		// Each area's endpoints, in a file of its own beside this one (Server.Accounts.cs, Server.Cards.cs, ...).
		partial void AccountRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void CardRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void MatchRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void ListRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void BazarRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void FileRoutes(Dictionary<string, Func<Request, Reply>> routes);
		partial void DungeonRoutes(Dictionary<string, Func<Request, Reply>> routes);

		// text.php: language = it|en|ar -> the texts file (no Arabic texts: English)
		Reply Text(Request r)
		{
			return Resource(r["language"] == "it" ? "texts_it.txt" : "texts_en.txt");
		}
	}
}
