// The MainMenu scene's hall and forms, as its scene and prefabs held them: the start dialog, the account forms, message boxes,
// tutorials, the on-screen keyboard, the hall (avatars and their locators, the button bar, black-card bar, daily reward) and the
// loadings to the other scenes. Art is a blank placeholder; only what the scripts look up is here.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void MainMenuHall(ANIMAL_MainMenuController c)
		{
			Build("Controller", null, Add<Util_Controller>);
			Build("VirtualKeyboard", null, VirtualKeyboard);
			Build("Facebook", null, Add<ANIMAL_Facebook>);

			// message boxes (tagged, so that the hall's buttons stay off while one is open); the wait overlay is not: CreateAvatars
			// turns the buttons on in the frame it destroys the overlay (a hall refill, the Reload button)
			foreach (GameObject box in new[] { c._prefabsDialogMessageBox, c._prefabsDialogMessageBoxBig })
				MessageBox(box, false);
			foreach (GameObject box in new[] { c._prefabsDialogMessageQuestion, c._prefabsDialogMessageBoxExit })
				MessageBox(box, true);

			// tutorials: child 0 is the balloon, holding the text and the hand
			foreach (GameObject t in new[] { c._prefabsTutorialLeft, c._prefabsTutorialRight, c._prefabsTutorialDungeon, c._prefabsTutorialMission, c._prefabsTutorialNotice })
			{
				GameObject skin = Child(t, "Skin");
				Child(skin, "Text").AddComponent<tk2dTextMesh>();
				Child(skin, "Hand").AddComponent<MeshRenderer>();
				Add<ANIMAL_Tutorial>(t);
			}
			Add<ANIMAL_TutorialNoticeCallback>(c._prefabsTutorialNotice);

			// the start dialog (log in, register, exit) and the practice/play chooser
			Add<ANIMAL_MainMenu>(c._prefabsMainMenu);
			Label(Button(c._prefabsMainMenu, "Login", c._prefabsMainMenu, "CallOnLogin"), 8);
			Label(Button(c._prefabsMainMenu, "Register", c._prefabsMainMenu, "CallOnRegister"), -1, "Register");
			Label(Button(c._prefabsMainMenu, "Exit", c._prefabsMainMenu, "CallOnExit"), -1, "Exit");
			Add<ANIMAL_MainMenuPraticaAndGioca>(c._prefabsPraticaAndGioca);

			// the account forms
			c._prefabsDialogLogin.tag = "Login";
			Add<ANIMAL_FormLogin>(c._prefabsDialogLogin, f =>
			{
				f._controllers._username = f._username.gameObject;
				f._controllers._password = f._password.gameObject;
				f._controllers._ricordami = f._ricordami.gameObject;
				f._controllers._buttonRegistrati = Button(c._prefabsDialogLogin, "ButtonRegister", c._prefabsDialogLogin, "Register");
				f._controllers._buttonLogin = Button(c._prefabsDialogLogin, "ButtonLogin", c._prefabsDialogLogin, "Login");
			});
			Button(c._prefabsDialogLogin, "ButtonRecoverPassword", c._prefabsDialogLogin, "RecoverPassword");
			Button(c._prefabsDialogLogin, "ButtonExit", c._prefabsDialogLogin, "Exit");
			c._prefabsDialogRegister.tag = "Register";
			Add<ANIMAL_FormRegister>(c._prefabsDialogRegister, f =>
			{
				f._prefabsMessageBox = c._prefabsDialogMessageBox;
				f._prefabsAttendere = c._prefabsAttendere;
				Wire(f._buttonRegiter.gameObject, c._prefabsDialogRegister, "Register");
				Wire(f._buttonCancel.gameObject, c._prefabsDialogRegister, "Exit");
			});
			Add<ANIMAL_FormRecoverPassword>(c._prefabsRecoverPassword);
			Button(c._prefabsRecoverPassword, "ButtonOK", c._prefabsRecoverPassword, "ButtonOnOK");

			Hall(c);
		}

		// The hall: the button bar, the avatars' places, the avatar and its profile, the black-card bar, the daily reward,
		// the new-challenge check, the wifi icon, the version alert, and the loadings to the other scenes.
		static void Hall(ANIMAL_MainMenuController c)
		{
			GameObject bar = c._buttons;
			bar.SetActive(true);
			foreach (string b in new[] { "Deck", "CreateGame", "AcceptChallenge", "VS", "Shop", "Profile", "Training", "Reload", "More", "NewCard", "Leaderboard", "Favorites", "BlackCounter" })
				Label(Button(bar, b, bar, b == "Favorites" ? "CallButtonFavorite" : "CallButton" + b), -1, b);
			c._buttonLogout.transform.SetParent(bar.transform);
			Label(Wire(c._buttonLogout, bar, "CallButtonLogout"), 20026);

			c._avatarsLocators.SetActive(true);
			for (int i = 0; i < 12; i++)
				Child(c._avatarsLocators, "Locator" + i).transform.localPosition = new Vector3(i % 2 == 0 ? -1 - i : 1 + i, 0, 0);

			// a hall avatar: the character, its name (with a shadow), balloon, online status and crown; tapped through its 2D collider
			GameObject avatar = c._prefabsAvatar;
			avatar.AddComponent<BoxCollider2D>();
			GameObject baloon = Child(avatar, "baloon");
			Add<ANIMAL_AvatarBaloon>(baloon);	// child 1, its _name, shows what the avatar says
			baloon.SetActive(false);
			GameObject status = Child(avatar, "status");
			foreach (string s in new[] { "offline", "online", "version" })
				Child(status, s);
			Add<ANIMAL_AvatarCheckOnline>(status);
			Child(avatar, "crown");
			Add<ANIMAL_Avatar>(avatar, a =>
			{
				a._avatarSkin.name = "avatar";
				Add<ANIMAL_AvatarCharacterSetup>(a._avatarSkin);
				Child(a._name.gameObject, "Shadow").AddComponent<tk2dTextMesh>();
				Add<ANIMAL_AvatarSkins>(avatar, s => s._skins.Add(a._avatarSkin));
			});

			// another player's profile: its avatar, the favourite star, challenge and exit
			GameObject profile = c._prefabsInfoCharacter;
			Add<ANIMAL_FavoriteStar>(Child(profile, "favourite"));
			Add<ANIMAL_AvatarEnemyProfile>(profile, p =>
			{
				p._prefabsDialogMessageBox = c._prefabsDialogMessageBox;
				p._buttons.Add(Button(profile, "Challenge", profile, "Handle_OnSfida"));
				p._buttons.Add(Button(profile, "Exit", profile, "Handle_OnExit"));
			});

			// the black-card bar: its label, icons, flames and particles are looked up by name
			GameObject black = c._prefabsBlackCardsCounter;
			black.AddComponent<tk2dUIProgressBar>();
			Child(black, "Label").AddComponent<tk2dTextMesh>();
			foreach (string n in new[] { "Icon01", "Icon02", "Icon03", "Icon04" })
				Child(black, n);
			foreach (string n in new[] { "FlameLeft", "FlameRight", "Particle System0", "Particle System0.25", "Particle System0.5", "Particle System0.75", "Particle System1" })
				Child(black, n).AddComponent<ParticleSystem>();
			Add<ANIMAL_CardBlackProgressBar>(black);

			// the daily reward: child 0 is the panel with five stones (0 = today's reward, 1 = a day already taken) and a close button
			GameObject daily = c._prefabsDaily;
			GameObject panel = Child(daily, "Panel");
			panel.SetActive(false);
			Add<ANIMAL_RewardFidelity>(daily, r =>
			{
				r._rocks = new GameObject[5];
				for (int i = 0; i < 5; i++)
				{
					r._rocks[i] = Child(panel, "Day" + (i + 1));
					Child(r._rocks[i], "Reward").SetActive(false);
					Child(r._rocks[i], "Taken").SetActive(false);
				}
				r._progressBar.transform.SetParent(panel.transform);
				Button(panel, "OK", daily, "DeatroyAll");
			});

			WinBlackCard(c._blackCardsWin);

			Add<ANIMAL_CheckNewChallenge>(c._newChallengeController);
			Add<ANIMAL_MenuUpdateWifi>(Child(c.gameObject, "Wifi"));
			Add<ANIMAL_MessageAlertChangedVersion>(c._prefabsDialogMessageAlertChangedVersion);
			Label(c._prefabsDialogMessageAlertChangedVersion, 20050);
			Button(c._prefabsDialogMessageAlertChangedVersion, "OK", c._prefabsDialogMessageAlertChangedVersion, "Exit");

			// the loading curtains: shown, they open after a second and their end loads the scene
			Loading(c._loadingToDeck, c.OnLoadDeck);
			Loading(c._loadingToGame, c.OnLoadGame);
			Loading(c._loadingToShop, c.OnLoadShop);
			Loading(c._loadingToDeckGame, c.OnLoadDeckGame);
			Loading(c._loadingToDungeon, c.OnLoadDungeon);
		}
		// The black card won when the bar is full (hall and dungeon room): a black card prefab turns over in the child "Card", on its spot.
		static void WinBlackCard(GameObject popup)
		{
			Child(popup, "Card");
			Add<ANIMAL_WinBlackCard>(popup, w =>
			{
				CardPrefab<ANIMAL_CardBlackEntity, ANIMAL_CardBlackLoadAsync>(w._prefabsTemplateCard);
				Add<tk2dSprite>(w._spot);
			});
		}
		static void Loading(GameObject go, UnityEngine.Events.UnityAction loaded)
		{
			Add<ANIMAL_GameLoading>(go, l => l._finishedEvent.AddListener(loaded));
			Event(go, 1, go, "Hide");
		}

		// A child object of a scene object (active, as the children of a prefab are).
		public static GameObject Child(GameObject parent, string name)
		{
			return Runtime.Placeholder(name, parent.transform, null);
		}
		// A button of the scene: a tap sends the method to the target.
		public static GameObject Button(GameObject parent, string name, GameObject target, string method)
		{
			return Wire(Child(parent, name), target, method);
		}
		public static GameObject Wire(GameObject go, GameObject target, string method)
		{
			go.GetComponent<BoxCollider>();
			tk2dUIItem b = go.GetComponent<tk2dUIItem>();
			b.sendMessageTarget = target;
			b.SendMessageOnClickMethodName = method;
			return go;
		}
		// A button's label: the scene's text, or the text of a code (Util_Label).
		static void Label(GameObject button, int code, string text = "")
		{
			GameObject label = Child(button, "Label");
			label.AddComponent<tk2dTextMesh>().text = text;
			label.SceneMade = false;	// whole as it is: Util_Label's look-up of a uGUI text finds none
			if (code >= 0) Add<Util_Label>(label, l => l._textCode = code);
		}

		// A message box: OK, or (a question) OK and NO; the close and link buttons are off until code shows them.
		static void MessageBox(GameObject box, bool question)
		{
			box.tag = "MessageBox";
			Child(box, "Background");
			Add<ANIMAL_FormMessageBox>(box, b =>
			{
				Wire(b._button.gameObject, box, "OK");
				Wire(b._buttonNo.gameObject, box, "NO");
				Wire(b._buttonLink.gameObject, box, "OpenLink");
				Wire(b._buttonEsci, box, "CHIUDI");
				Wire(b._buttonChiudi, box, "CHIUDI");
				b._buttonText.text = "OK";
				b._buttonNoText.text = "NO";
				foreach (Component off in new Component[] { b._buttonNo, b._buttonNoText })
					off.gameObject.SetActive(question);
				foreach (Component off in new Component[] { b._buttonLink, b._buttonLinkText, b._buttonEsciGfx, b._buttonEsciText })
					off.gameObject.SetActive(false);
			});
		}

		// The on-screen keyboard (its keys show their own name) that the forms ask whether it is open.
		static void VirtualKeyboard(GameObject go)
		{
			Add<ANIMAL_VirtualKeyboard>(go);
			foreach (char k in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
				Key(go, k.ToString(), char.IsDigit(k) ? KeyCode.Alpha0 + (k - '0') : KeyCode.A + (k - 'A'));
			Key(go, "Canc", KeyCode.Backspace);
			Key(go, "Return", KeyCode.Return);
		}
		static void Key(GameObject keyboard, string name, KeyCode code)
		{
			GameObject key = Child(keyboard, name);
			Wire(key, key, code == KeyCode.Backspace ? "OnPressCanc" : code == KeyCode.Return ? "OnPressReturn" : "OnPress");
			Child(Child(key, "Skin"), "Label").AddComponent<tk2dTextMesh>();
			Add<ANIMAL_VirtualKey>(key, k => k.keyCode = code);
		}
	}
}
