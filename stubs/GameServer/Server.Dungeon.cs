// Stand-in for the game's PHP server: the dungeon's data files (ANIMAL_Urls.kDungeonFileConfig), served from src/Assets/Resources.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		partial void DungeonRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			foreach (string name in new[] { "dungeon.xml", "dungeon_exp.xml" })
				routes[kFiles + "~files/~developer/~shared/" + name] = r => Resource(name);
		}
	}
}
