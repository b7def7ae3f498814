// The scene table: what each scene that the game loads holds, as Unity's scene files would (scripts, their inspector
// values, the data files handed to TextAsset fields, and the animation events that code does not raise itself).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Register()
		{
			Runtime.Scenes["Logos"] = Logos;
			Runtime.Scenes["Intro.IT"] = Intro;
			foreach (string name in new[] { "FakeMainMenu", "FakeMainMenu.IT" })
				Runtime.Scenes[name] = () => Build(name, null, Add<ANIMAL_FakeMainMenu>);
			foreach (string name in new[] { "FakeMainMenuChartboost" })
				Runtime.Scenes[name] = () => Build(name, null, go => Add<ANIMAL_FakeMainMenu>(go, f => f._waitingChartboost = true));
			Runtime.Scenes["FakeMainMenuDeck"] = () => Build("FakeMainMenuDeck", null, Add<ANIMAL_FakeMainMenuDeck>);
			Runtime.Scenes["FakeMainMenuDeckManagement"] = () => Build("FakeMainMenuDeckManagement", null, Add<ANIMAL_FakeMainMenuDeckManagement>);
			Runtime.Scenes["FakeMainMenuDeckManagement.IT"] = () => Build("FakeMainMenuDeckManagement.IT", null, Add<ANIMAL_FakeMainMenuDeckManagement>);
			Runtime.Scenes["FakeGame"] = () => Build("FakeGame", null, Add<ANIMAL_FakeGame>);
			Runtime.Scenes["FakeGameCerbero"] = () => Build("FakeGameCerbero", null, Add<ANIMAL_FakeGameCerbero>);
			Runtime.Scenes["FakeShop"] = () => Build("FakeShop", null, Add<ANIMAL_FakeShop>);
			Runtime.Scenes["MainMenu"] = MainMenu;
			RegisterDeck();
			RegisterGame();
			RegisterBazar();
			RegisterDungeon();
			RegisterTestScenes();
		}
		// Each area's scenes, in a file of its own beside this one (Scenes.Deck.cs, Scenes.Game.cs, ...).
		static partial void RegisterDeck();
		static partial void RegisterGame();
		static partial void RegisterBazar();
		static partial void RegisterDungeon();
		static partial void RegisterTestScenes();
		// The main menu's prefabs: the hall and its forms (Scenes.MainMenu.cs), the lists and profile (Scenes.MainMenuLists.cs).
		static partial void MainMenuHall(ANIMAL_MainMenuController c);
		static partial void MainMenuLists(ANIMAL_MainMenuController c);
		static partial void MainMenuRemaining(ANIMAL_MainMenuController c);	// Scenes.Remaining.cs: card picture dialogs, keyboard inputs

		// The program's start: the first scene, or the scene named.
		public static void Start(string name = "Logos")
		{
			SceneManagerLoad(name);
		}
		static void SceneManagerLoad(string name)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(name);
			Runtime.LoadNow();
		}

		public static TextAsset Data(string name) { return Resources.Load<TextAsset>(name); }

		// A scene object: built inactive (the fields of its scripts get the scene's placeholders), its scripts added and set as the scene sets them, then woken.
		public static GameObject Build(string name, Transform parent, Action<GameObject> setup)
		{
			GameObject go = Runtime.Placeholder(name, parent, typeof(GameObject));
			setup(go);
			go.SetActive(true);
			return go;
		}
		public static void Add<T>(GameObject go) where T : Component { go.AddComponent<T>(); }
		public static T Add<T>(GameObject go, Action<T> set) where T : Component
		{
			T c = go.AddComponent<T>();
			set(c);
			return c;
		}
		// An animation event of the scene: seconds after the object is enabled, a message to the target.
		public static void Event(GameObject go, float after, GameObject target, string method)
		{
			Add<SceneEvent>(go, e => { e._after = after; e._target = target; e._method = method; });
		}

		// First scene: the logos, and the objects that live through every scene.
		static void Logos()
		{
			Build("GameManager", null, go => Add<ANIMAL_GameManager>(go, m =>
			{
				m._loadMainMenu = false;
				Add<ANIMAL_ServerControl>(m._serverControl, s => s._cards = Data("_cards"));
				Add<ANIMAL_ServerCommands>(m._serverControl, s => s._cardsOffline = Data("_cardsOffline"));
				Add<ANIMAL_ServerCommandsNull>(m._serverControl, s => s._cards = Data("_cards"));
			}));
			Build("GameData", null, Add<ANIMAL_GameData>);
			Build("GameProperties", null, go => Add<ANIMAL_GameProperties>(go, p => { p._downloadConfig = true; p._fileINI = Data("ANIMAL_Config"); }));
			Build("GameVersion", null, go => Add<ANIMAL_GameVersion>(go, v => v._version = 1.5f));
			Build("Italian", null, go => Add<ANIMAL_ITALIAN>(go, i => i._isItalian = Environment.GetEnvironmentVariable("ANIMAL_ITALIAN") == "1"));
			Build("ServerPing", null, Add<ANIMAL_ServerPingWWW>);
			Build("GameCenter", null, Add<GameCenter>);
			Build("AdministratorMessage", null, Add<ANIMAL_AdministratorMessage>);
			Build("UpdateMessage", null, Add<ANIMAL_UpdateMessage>);
			Build("Notifications", null, Add<ANIMAL_UTNotifications>);
			Build("Texts", null, go => Add<Util_Texts>(go, t =>
			{
				t._downloadFromServer = true;
				t._defaultLanguage = SystemLanguage.English;
				t._texts = new List<Util_Texts.DataText>
				{
					new Util_Texts.DataText { _language = SystemLanguage.English, _localfile = Data("texts_en") },
					new Util_Texts.DataText { _language = SystemLanguage.Italian, _localfile = Data("texts_it") },
				};
			}));
			Build("BadWords", null, go => Add<ANIMAL_BadWords>(go, b => b._badwordsText = Data("badwords")));
			Build("Feeding", null, Add<ANIMAL_Feeding>);
			Build("DungeonGameData", null, DungeonGameData);
			Build("Logos", null, go =>
			{
				Add<ANIMAL_Logos>(go, l =>
				{
					Event(l._loadingToMainMenu, 1, go, "ToMainMenu");
				});
				Event(go, 3, go, "ToGame");
			});
		}

		// The Italian intro video: its end (or a tap) shows the loading, whose end goes on to the main menu.
		static void Intro()
		{
			Build("Intro", null, go =>
			{
				Add<ANIMAL_Intro>(go, i =>
				{
					Event(i._loading, 1, go, "OnToMainMenu");
				});
				Event(go, 5, go, "OnFinished");
			});
		}

		// The main menu, behind the loading curtain that opens when the scene is ready.
		static void MainMenu()
		{
			GameObject menu = Build("MainMenu", null, go => Add<ANIMAL_MainMenuController>(go, c => { MainMenuHall(c); MainMenuLists(c); MainMenuRemaining(c); }));
			Build("Loading", null, go =>
			{
				Add<ANIMAL_GameLoading>(go, l => l._finishedEvent.AddListener(menu.GetComponent<ANIMAL_MainMenuController>().OnLoadingOpened));
				Event(go, 1, go, "Hide");
			});
		}
	}
}
