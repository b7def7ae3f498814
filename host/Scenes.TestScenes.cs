// The first commit's test scenes, each named after its script (dotnet run --project host -- TestLogin), and what they held.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		const string kArabic = "أهْلاً وَسَهْلاً";

		static partial void RegisterTestScenes()
		{
			// the Arabic text in an OnGUI text area, and the Arabic fix plugin's example objects
			Runtime.Scenes["TestArabo"] = () =>
			{
				Build("TestArabo", null, Add<TestArabo>);
				Build("Fix3dText", null, go => { Add<TextMesh>(go); Add<Fix3dTextCS>(go, f => f.text = kArabic); });
				Build("FixGUIText", null, go => { Add<GUIText>(go); Add<FixGUITextCS>(go, f => f.text = kArabic); });
				Build("SetArabicText", null, go => { Add<GUIText>(go); Add<SetArabicTextExample>(go, f => f.text = kArabic); });
			};
			Runtime.Scenes["TestLogin"] = () => Build("TestLogin", null, go => Add<TestLogin>(go, t =>
			{
				UI_DialogLogin login = t._prefabsDialogLogin.AddComponent<UI_DialogLogin>();
				Button button = Add<Button>(Runtime.Placeholder("Login", login.transform, typeof(GameObject)), b => b.onClick.AddListener(login.Login));
				button.gameObject.SetActive(true);
				login._controllers = new Behaviour[] { TextInput(login._username), TextInput(login._password), button };
				UI_MessageBox box = t._prefabsDialogMessageBox.AddComponent<UI_MessageBox>();
				Button ok = Add<Button>(Runtime.Placeholder("OK", box.transform, typeof(GameObject)), b => b.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), box, "OK")));
				ok.gameObject.SetActive(true);
			}));
			Runtime.Scenes["TestParser"] = () => Build("TestParser", null, Add<TestParser>);
			Runtime.Scenes["TestRegExp"] = () => Build("TestRegExp", null, Add<TestRegExp>);
			Runtime.Scenes["ANIMAL_TestBadWords"] = () =>
			{
				Build("BadWords", null, go => Add<ANIMAL_BadWords>(go, b => b._badwordsText = Data("badwords")));
				Build("TestBadWords", null, go => Add<ANIMAL_TestBadWords>(go, b => b._text = "stup1do"));
			};
			Runtime.Scenes["Test_DownloadSprite"] = () =>
			{
				Build("DownloadSprite", null, Add<Util_DownloadSprite>);
				Build("Test_DownloadSprite", null, Add<Test_DownloadSprite>);
			};
			// the dungeon data of the first scene, the mission the menu would have chosen, the buttons of the two ways to build
			// the map (new, or the saved one), the minimap whose touched cell becomes the current room, and its avatars' locators
			Runtime.Scenes["ANIMAL_TestDungeonMap"] = () =>
			{
				ANIMAL_DungeonMenu.CurrentMission = new ANIMAL_DungeonMenu.Mission();
				Build("DungeonGameData", null, DungeonGameData);
				Build("TestDungeonMap", null, go => Add<ANIMAL_TestDungeonMap>(go, t =>
				{
					t._cards = Data("_cards");
					t._name = "testdungeon";
					t._prefabsAvatar.AddComponent<ANIMAL_AvatarCharacterSetup>();
					for (int i = 0; i < 6; i++) t._locatorsAvatar.Add(Child(go, "Locator" + (i + 1)));
					foreach (Transform cell in Minimap(go.transform).transform) cell.gameObject.AddComponent<BoxCollider2D>();
					Button(go, "NewDungeon", go, "NewDungeon");
					Button(go, "CreateDungeon", go, "CreateDungeon");
				}));
			};
			Runtime.Scenes["ANIMAL_MenuTestDeck"] = () => Build("MenuTestDeck", null, go => Add<ANIMAL_MenuTestDeck>(go, m => m._contentDeckContainer.SetActive(true)));
		}

		// a uGUI input field whose text is the given Text
		static InputField TextInput(Text text)
		{
			text.gameObject.SetActive(true);
			InputField field = text.gameObject.AddComponent<InputField>();
			UnityEngine.Object.Destroy(field.textComponent.gameObject);
			field.textComponent = text;
			return field;
		}
	}
}
