// The MainMenu's parts that no other area wires: the card picture dialogs (the download of new pictures after log-in, then
// the update of changed ones) and the forms' text inputs, which a tap opens the on-screen keyboard for.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void MainMenuRemaining(ANIMAL_MainMenuController c)
		{
			Add<ANIMAL_ServerDownloadCards>(c._prefabsDialogDownload);
			Add<ANIMAL_ServerUpdateCards>(c._prefabsDialogUpdate);

			GameObject keyboard = ANIMAL_VirtualKeyboard.Instance.gameObject;
			ANIMAL_FormLogin login = c._prefabsDialogLogin.GetComponent<ANIMAL_FormLogin>();
			ANIMAL_FormRegister register = c._prefabsDialogRegister.GetComponent<ANIMAL_FormRegister>();
			foreach (tk2dUITextInput field in new[] { login._username, login._password, register._username, register._password, register._rispostaSegreta,
				c._prefabsRecoverPassword.GetComponent<ANIMAL_FormRecoverPassword>()._risposta })
				Wire(field.gameObject, keyboard, "OnOpen");
		}
	}
}
