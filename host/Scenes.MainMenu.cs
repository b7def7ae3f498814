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
			GameObject scene = c.gameObject;
			Build("Controller", null, Add<Util_Controller>);
			Build("VirtualKeyboard", null, VirtualKeyboard);

			// message boxes (tagged, so that the hall's buttons stay off while one is open) and the wait overlay
			foreach (GameObject box in new[] { c._prefabsDialogMessageBox, c._prefabsDialogMessageQuestion, c._prefabsDialogMessageBoxExit, c._prefabsDialogMessageBoxBig })
				MessageBox(box);
			c._prefabsAttendere.tag = "MessageBox";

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
		}

		// A child object of a scene object (active, as the children of a prefab are).
		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = Runtime.Placeholder(name, parent.transform, null);
			return go;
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

		static void MessageBox(GameObject box)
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
			});
		}

		// The on-screen keyboard (its keys show their own name) that the forms ask whether it is open.
		static void VirtualKeyboard(GameObject go)
		{
			Add<ANIMAL_VirtualKeyboard>(go);
			Key(go, "A", KeyCode.A);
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
