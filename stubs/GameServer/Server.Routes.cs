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
			return new Dictionary<string, Func<Request, Reply>>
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
		}

		// text.php: language = it|en|ar -> the texts file (no Arabic texts: English)
		Reply Text(Request r)
		{
			return Resource(r["language"] == "it" ? "texts_it.txt" : "texts_en.txt");
		}
	}
}
