// Stand-in for the game's PHP server: static files of the news, served from src/Assets/Resources.
// notifynews.txt / notifynewcards.txt: one line, the latest news (cards); the game lights its button when the line changes.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		partial void FileRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			foreach (string name in new[] { "news.xml", "notifynews.txt", "notifynewcards.txt" })
				routes[kFiles + name] = r => Resource(name);
		}
	}
}
