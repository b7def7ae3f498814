// The main menu's lists and forms as the scene's prefabs held them: the challenges (VS) list and its rows, the leaderboard,
// the favourites, the player search, the own profile with the avatar editor, the More menu with credits and the quit
// question, the news popup, and the Facebook buttons and message boxes. Art is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void MainMenuLists(ANIMAL_MainMenuController c)
		{
			More(c._prefabsMore, c._prefabsDialogMessageQuestion);
			Credits(c._prefabsCredits);
			Challenges(c._prefabsChallenge);
			MatchRow<ANIMAL_FilterButtonMatchCombat>(c._prefabsChallengeRecordPartiteInCorso);
			MatchRow<ANIMAL_FilterButtonMatchPending>(c._prefabsChallengeRecordPartiteInAttesa);
			Button(MatchRow<ANIMAL_FilterButtonMatchAccept>(c._prefabsChallengeRecordPartiteAccetta), "Remove", c._prefabsChallengeRecordPartiteAccetta, "OnRemoveMatch");
			MatchRow<ANIMAL_FilterButtonMatchClosed>(c._prefabsChallengeRecordPartiteChiuso, "Result", "Date", "SkinP1/TextMesh", "SkinP2/TextMesh");
			AvatarRow<ANIMAL_FilterButtonChallengeAvatar>(c._prefabsChallengeAvatars, c._prefabsDialogMessageQuestion, "Name", "Info");
			Add<ANIMAL_RecordCheckFavourite>(c._prefabsChallengeAvatars);
			AvatarRow<ANIMAL_FilterButtonClassificaAvatar>(c._prefabsClassificaAvatars, c._prefabsDialogMessageQuestion, "Name", "Info", "Position");
			Add<ANIMAL_Classifica>(c._prefabsClassifica, l =>
			{
				List(l.gameObject, l._content, l._scrollArea, l._attendere, l._info, l._buttonExit);
				Text(l._rank.gameObject);
				Text(l._rankShadow.gameObject);
			});
			Favourites(c._prefabsFavoriteForm);
			Add<ANIMAL_Search>(c._prefabsSearch, s =>
			{
				Button(s.gameObject, "Search", s.gameObject, "CallSearch");
				Button(s.gameObject, "Exit", s.gameObject, "CallExit");
			});
			Profile(c._prefabsAvatarProfile, c._prefabsDialogMessageBox);
			Add<ANIMAL_News>(c._prefabsNews, n => Button(n.gameObject, "Exit", n.gameObject, "OnExit"));
			Add<ANIMAL_Notifica>(c._newsObject, n => n._buttonNotice = c._buttonNotice);
			Add<ANIMAL_AvatarHallAnimation>(c._prefabsAvatar);

			// the hall's buttons of these jobs: the news notice and Facebook connect/disconnect; the lists' buttons pulse now and then,
			// their labels with them
			Wire(c._buttonNotice, c._buttons, "CallButtonNotice");
			Wire(c._buttonFacebookLogin, c.gameObject, "CallFacebookLogin");
			Wire(c._buttonFacebookLogout, c.gameObject, "CallFacebookLogout");
			foreach (string b in new[] { "VS", "Profile", "Leaderboard", "Favorites", "More" })
			{
				Add<ANIMAL_MainMenuAnimationButton>(c._buttons.transform.Find(b).gameObject);
				Add<ANIMAL_ScaleLabel>(c._buttons.transform.Find(b).gameObject);
			}
			FacebookBox<ANIMAL_FormMessageBoxFacebook>(c._prefabsDialogMessageBoxFacebook);
			FacebookBox<ANIMAL_FormMessageBoxFacebookLogin>(c._prefabsDialogMessageBoxFacebookLogin);
			FacebookBox<ANIMAL_FormMessageBoxFacebookLogout>(c._prefabsDialogMessageBoxFacebookLogout);
		}

		// A label whose renderer the code switches on and off. (A scene-made object gets the engine and tk2d parts it is asked for.)
		static tk2dTextMesh Text(GameObject go)
		{
			go.GetComponent<MeshRenderer>();
			return go.GetComponent<tk2dTextMesh>();
		}

		// A Facebook question box (each kind has its own class): OK and NO buttons, a background; a MessageBox to the buttons bar.
		static void FacebookBox<T>(GameObject box) where T : MonoBehaviour
		{
			box.tag = "MessageBox";
			Child(box, "Background");
			box.GetComponent<T>();
			Wire(box.transform.FindChild("_button").gameObject, box, "OK");
			Wire(box.transform.FindChild("_buttonNo").gameObject, box, "NO");
		}

		// The More menu: music and sound toggles (each shows its two children while it is the one to press), credits, quit, Facebook.
		static void More(GameObject prefab, GameObject question)
		{
			Add<ANIMAL_MainMenuMore>(prefab, m =>
			{
				m._messageBoxQuestion = question;
				var buttons = new List<GameObject>
				{
					Button(prefab, "Exit", prefab, "OnExit"),
					Button(prefab, "Credits", prefab, "OnCredits"),
					Switch<ANIMAL_MainMenuMoreMusicON>(prefab, "MusicON", "OnMusicON"),
					Switch<ANIMAL_MainMenuMoreMusicOFF>(prefab, "MusicOFF", "OnMusicOFF"),
					Switch<ANIMAL_MainMenuMoreSoundON>(prefab, "SoundON", "OnSfxON"),
					Switch<ANIMAL_MainMenuMoreSoundOFF>(prefab, "SoundOFF", "OnSfxOFF"),
					Button(prefab, "Quit", prefab, "OnExitToWindows"),
				};
				m._mainButtons._buttons = buttons.ConvertAll(b => b.GetComponent<BoxCollider>());
			});
			GameObject facebook = Child(prefab, "Facebook");
			Add<ANIMAL_FormMore>(facebook, f =>
			{
				Wire(f._facebookOn, facebook, "OnDisconnect");
				Wire(f._facebookOff, facebook, "OnConnect");
				FacebookBox<ANIMAL_FormMessageBoxFacebookLogout>(f._prefabsMessageBox);
			});
		}
		static GameObject Switch<T>(GameObject more, string name, string method) where T : Component
		{
			GameObject go = Button(more, name, more, method);
			Child(go, "Icon").AddComponent<MeshRenderer>();
			Text(Child(go, "Label")).text = name;
			Add<T>(go);
			return go;
		}

		// Credits: each text rises from the bottom anchor and is gone past the top.
		static void Credits(GameObject prefab)
		{
			Add<ANIMAL_MainMenuCredits>(prefab, cr =>
			{
				Text(cr._templateTextCredits);
				Add<Util_iTweenMoveY>(cr._templateTextCredits, t => t._nodes.Add(new Util_iTweenMoveY.Node { _start = -0.5f, _end = 7.5f, _timeTo = 4 }));
			});
		}

		// A list form: its content holds the container of the chained rows; the scroll area scrolls it vertically.
		static void List(GameObject form, GameObject content, tk2dUIScrollableArea area, tk2dTextMesh wait, tk2dTextMesh info, tk2dUIItem exit)
		{
			content.SetActive(true);
			Child(content, "container");
			area.scrollAxes = tk2dUIScrollableArea.Axes.YAxis;
			area.VisibleAreaLength = 5;
			area.contentContainer = content;
			Text(wait.gameObject);
			Text(info.gameObject);
			Wire(exit.gameObject, form, "Handle_OnExit");
		}

		// The challenges list; the avatar filters (all, online, offline, search) show once "avatars" is on.
		static void Challenges(GameObject prefab)
		{
			Add<ANIMAL_SfideScrollList>(prefab, l =>
			{
				List(prefab, l._content, l._scrollArea, l._attendere, l._info, l._buttonExit);
				ANIMAL_FilterButton f = l._filterButton;
				foreach (Component t in new Component[] { f._buttonFilterInCorso, f._buttonFilterInAttesa, f._buttonFilterCompletate, f._buttonFilterAvatars,
					f._buttonFilterAvatarsAll, f._buttonFilterAvatarsOnline, f._buttonFilterAvatarsOffline, f._buttonFilterAvatarSearch })
					l._buttons.Add(Toggle(t.gameObject, f.gameObject));
				foreach (Component sub in new Component[] { f._buttonFilterAvatarsAll, f._buttonFilterAvatarsOnline, f._buttonFilterAvatarsOffline, f._buttonFilterAvatarSearch })
					sub.gameObject.SetActive(false);
			});
		}

		static void Favourites(GameObject prefab)
		{
			Add<ANIMAL_PreferitiScrollList>(prefab, l =>
			{
				List(prefab, l._content, l._scrollArea, l._attendere, l._info, l._buttonExit);
				GameObject filter = Child(prefab, "Filter");
				Add<ANIMAL_FilterButtonPreferiti>(filter, b =>
				{
					l._buttons.Add(Toggle(b._buttonFilterPreferiti.gameObject, filter));
					l._buttons.Add(Toggle(b._buttonFilterCerca.gameObject, filter));
				});
			});
		}
		// A filter toggle: a touch switches it and sends OnToggle to the filter bar.
		static tk2dUIItem Toggle(GameObject go, GameObject target)
		{
			tk2dUIToggleButton t = go.GetComponent<tk2dUIToggleButton>();
			t.sendMessageTarget = target;
			t.SendMessageOnToggleMethodName = "OnToggle";
			return go.GetComponent<tk2dUIItem>();
		}

		// A list row: a record whose skin holds the labels and the button (pressed) or its greyed copy.
		static GameObject Row(GameObject prefab, params string[] labels)
		{
			GameObject skin = Child(prefab, "Skin");
			foreach (string label in labels)
			{
				GameObject at = skin;
				foreach (string part in label.Split('/')) at = Child(at, part);
				Text(at);
			}
			GameObject button = Button(skin, "Button", prefab, "OnPressed");
			Child(skin, "ButtonDisable").SetActive(false);
			Add<ANIMAL_TemplateRecord>(prefab, r => { r._skin = skin.AddComponent<tk2dSprite>(); r._button = button.GetComponent<tk2dUIItem>(); });
			return skin;
		}
		static GameObject MatchRow<T>(GameObject prefab, params string[] labels) where T : Component
		{
			var all = new List<string> { "User1", "User2" };
			all.AddRange(labels);
			GameObject skin = Row(prefab, all.ToArray());
			Add<T>(prefab);
			return skin;
		}
		// An avatar row, with its favourite star: on (a touch removes it, after a question) or off (a touch adds it).
		static void AvatarRow<T>(GameObject prefab, GameObject question, params string[] labels) where T : Component
		{
			Row(prefab, labels);
			Add<T>(prefab);
			GameObject favourite = Child(prefab, "favourite");
			Add<ANIMAL_FavoriteStar>(favourite, s =>
			{
				s._prefabsQuestions = question;
				Wire(s._starOn, favourite, "RemoveFromFavourite");
				Wire(s._starOff, favourite, "AddToFavourite");
			});
		}

		// The own profile: the avatar, its editor's buttons (to ANIMAL_AvatarSetup), save, exit and delete the account.
		static void Profile(GameObject prefab, GameObject messageBox)
		{
			Add<ANIMAL_AvatarProfile>(prefab, p =>
			{
				p._prefabsDialogMessageBox = messageBox;
				Add<ANIMAL_AvatarSetup>(prefab);
				foreach (string b in new[] { "Capelli", "Volto", "Corpo", "Gambe", "Extra", "Colore", "Maschio", "Femmina", "Save" })
					p._buttons.Add(Button(prefab, b, prefab, "Button" + b));
				Add<ANIMAL_AvatarButtonFemmina>(prefab.transform.FindChild("Femmina").gameObject);
				p._buttons.Add(Button(prefab, "Exit", prefab, "Handle_OnExit"));
				p._buttons.Add(Button(prefab, "Erase", prefab, "Handle_OnErase"));
				GameObject id = Child(prefab, "ID");
				Text(id);
				Add<ANIMAL_AvatarID>(id);
			});
		}
	}
}
