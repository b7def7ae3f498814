/*
 * Runs the main menu's account and navigation screens: login, registration, password recovery,
 * account deletion, the challenge list, the profile and the training entry. Each screen is a
 * prefab that is instantiated or shown, has its events subscribed, and on its exit or OK event is
 * unsubscribed, destroyed and its field nulled, so later null checks read it as closed. Disable
 * and Enable gate the menu while a dialog is up. _attendere is a waiting overlay created before a
 * server call and removed by whichever handler runs next. Requests made directly here are
 * coroutines that post a WWWForm and read a "result" XML with optional message, error and payload
 * children.
 */
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public partial class ANIMAL_MainMenuController : MonoBehaviour
{
	/// <summary>
	/// Returns at once when the black-card progress bar is full. _thereAreIncompatibleCard is
	/// static, so the incompatible-card warning is shown at most once for as long as that flag
	/// stays set. Both branches end in HandleMessageBox_TheAreIncompatibleCard: one through the
	/// box's OK button, the other by a direct call.
	/// </summary>
	private void HandleServer_OnLoadedDeck(string args0)
	{
		if (this._prefabsBlackCardsCounter.GetComponent<ANIMAL_CardBlackProgressBar>().IsFull)
			return;
		if (ANIMAL_GameData.Instance.Player.TheAreIncompatibleCard && !ANIMAL_MainMenuController._thereAreIncompatibleCard)
		{
			ANIMAL_MainMenuController._thereAreIncompatibleCard = true;
			// The return defers the new-challenge check until the user presses OK, because this
			// method is passed as the box's OK delegate.
			ANIMAL_FormMessageBox instance = this.ShowMessageBox(Util_Texts.getText(20014), Util_Texts.getText(20019), 5, new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageBox_TheAreIncompatibleCard), null, false);
			return;
		}
		this.HandleMessageBox_TheAreIncompatibleCard();
	}

	/// <summary>
	/// Waits frame by frame until no message box is open, so the daily panel never overlaps one. It
	/// then disables the menu, spawns the daily prefab and polls until that object deactivates
	/// itself. After that it re-enables the menu through __enableWithDelay.
	/// </summary>
	private IEnumerator __dailyAction()
	{
		while (this._messageBox != null)
		{
			yield return new WaitForEndOfFrame();
		}
		this.Disable();
		this._dailyGameObject = UnityEngine.Object.Instantiate<GameObject>(this._prefabsDaily);
		this._dailyGameObject.SetActive(true);
		while (this._dailyGameObject.activeSelf)
		{
			yield return new WaitForEndOfFrame();
		}
		base.StartCoroutine(this.__enableWithDelay());
		yield break;
	}

	/// <summary>
	/// The null check is needed because this method is also called directly when no box was shown.
	/// The OK handler is removed before the Destroy call so the destroyed box keeps no delegate
	/// pointing back at this controller.
	/// </summary>
	private void HandleMessageBox_TheAreIncompatibleCard()
	{
		if (this._messageBox != null)
		{
			this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageBox_TheAreIncompatibleCard);
			UnityEngine.Object.Destroy(this._messageBox);
			this._messageBox = null;
		}
		this._newChallengeController.SetActive(true);
		this._newChallengeController.GetComponent<ANIMAL_CheckNewChallenge>().Check();
	}

	/// <summary>
	/// Registration succeeded. Logon is cleared, and the waiting overlay, credits, register-card
	/// and more panels are each unsubscribed, destroyed and nulled if present. The register dialog
	/// is then hidden, and the method chooses between OnRegisterDone and the second tutorial.
	/// ANIMAL_ResetTutorial.Reset runs on both paths.
	/// </summary>
	private void HandleRegister_Done()
	{
		ANIMAL_GameData.Logon = false;
		if (this._attendere != null)
		{
			UnityEngine.Object.Destroy(this._attendere);
			this._attendere = null;
		}
		if (this._credits != null)
		{
			this._credits.GetComponent<ANIMAL_MainMenuCredits>().OnFinished -= new ANIMAL_MainMenuCredits.DelegateFinished(this.HandleCredits_OnFinished);
			UnityEngine.Object.Destroy(this._credits);
			this._credits = null;
		}
		if (this._registerCard != null)
		{
			this._registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnRegisterCard -= new ANIMAL_FormRegisterCard.DelegateRegisterCard(this.HandleRegisterCard_OnRegisterCard);
			this._registerCard.GetComponent<ANIMAL_FormRegisterCard>().OnClose -= new ANIMAL_FormRegisterCard.DelegateClose(this.HandleRegisterCard_OnClose);
			UnityEngine.Object.Destroy(this._registerCard);
			this._registerCard = null;
		}
		if (this._more != null)
		{
			this._more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreExit -= new ANIMAL_MainMenuMore.DelegateMainMenuMoreExit(this.HandleMainMenuMore_OnMainMenuExit);
			this._more.GetComponent<ANIMAL_MainMenuMore>().OnMainMenuMoreCredits -= new ANIMAL_MainMenuMore.DelegateMainMenuMoreCredits(this.HandleMainMenuMore_OnMainMenuMoreCredits);
			UnityEngine.Object.Destroy(this._more);
			this._more = null;
		}
		this._prefabsDialogRegister.SetActive(false);
		// Example: with the stored value 1 and _checkTutorial false, flag stays true and
		// OnRegisterDone runs. With the value 0, or with _checkTutorial true, flag is false and
		// the tutorial is shown instead.
		bool flag = PlayerPrefs.GetInt("_tutorial2") > 0;
		if (this._checkTutorial)
		{
			flag = false;
		}
		if (flag)
		{
			this.OnRegisterDone();
		}
		else
		{
			// The key is written and saved before the tutorial starts. A later registration
			// therefore takes the OnRegisterDone path unless _checkTutorial forces the tutorial
			// again.
			PlayerPrefs.SetInt("_tutorial2", 1);
			PlayerPrefs.Save();
			this.Disable();
			this._tutorial = (UnityEngine.Object.Instantiate<GameObject>(this._prefabsTutorialRight) as GameObject);
			this._tutorial.SetActive(true);
			// The tutorial receives the text ids 3010 and 3011. Finishing it is reported to
			// HandleTutorial_OnTutorialFinished_Tutorial2.
			this._tutorial.GetComponent<ANIMAL_Tutorial>().AddTexts(new int[]
			{
				3010,
				3011
			});
			this._tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished += new ANIMAL_Tutorial.DelegateTutorialFinished(this.HandleTutorial_OnTutorialFinished_Tutorial2);
		}
		ANIMAL_ResetTutorial.Reset();
	}

	/// <summary>
	/// Only the waiting overlay is removed; the register dialog stays as it is so the user can
	/// submit again.
	/// </summary>
	private void HandleRegister_Error(string error)
	{
		if (this._attendere != null)
		{
			UnityEngine.Object.Destroy(this._attendere);
			this._attendere = null;
		}
	}

	/// <summary>
	/// The overlay is created only when none exists, so submitting several times does not stack
	/// overlays. It stays up until a result or exit handler destroys it.
	/// </summary>
	private void HandleRegister_OnRegister(string user, string password, int indexquestion, string rispostasegreta)
	{
		if (this._attendere == null)
		{
			this._attendere = (UnityEngine.Object.Instantiate<GameObject>(this._prefabsAttendere) as GameObject);
		}
		ANIMAL_ServerControl.Instance.User_Register(user, password, indexquestion, rispostasegreta);
	}

	/// <summary>
	/// Hides the register dialog rather than destroying it, then rebuilds the main menu.
	/// </summary>
	private void HandleRegister_OnExit()
	{
		if (this._attendere != null)
		{
			UnityEngine.Object.Destroy(this._attendere);
			this._attendere = null;
		}
		this._prefabsDialogRegister.SetActive(false);
		this.CreateMainMenu();
	}

	/// <summary>
	/// Switches from login to registration. The login dialog is disabled and hidden, not destroyed,
	/// so the recovery handlers can show it again. The hall scroll is frozen while the register
	/// dialog is up.
	/// </summary>
	private void OnRegister()
	{
		if (this._attendere != null)
		{
			UnityEngine.Object.Destroy(this._attendere);
			this._attendere = null;
		}
		if (this._dialogLogin != null)
		{
			this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
			this._dialogLogin.SetActive(false);
		}
		this._prefabsDialogRegister.SetActive(true);
		this._hallScroll.Enabled = false;
	}

	private void HandleLogin_OnRegister()
	{
		this.OnRegister();
	}

	/// <summary>
	/// Posts the username to the recovery URL; the wait for the end of frame comes first. A
	/// transport error is logged and reported through CallCreateMatchError. Otherwise the reply's
	/// "message" child is logged. A negative error id shows its text, and that box's OK calls
	/// ShowDialogLogin. A "recover" child opens the recovery dialog.
	/// </summary>
	private IEnumerator __recoverPassword(string user)
	{
		string url = ANIMAL_Urls.kRecoverPassword;
		yield return new WaitForEndOfFrame();
		WWWForm form = new WWWForm();
		form.AddField("username", user);
		WWW www = new WWW(url, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			ANIMAL_ServerCallback.CallCreateMatchError(www.error);
		}
		else
		{
			XDocument xml = XDocument.Parse(www.text);
			if (xml != null)
			{
				XElement nodesResult = xml.Element("result");
				if (nodesResult != null)
				{
					XElement nodeResult = nodesResult;
					if (nodeResult != null)
					{
						XElement messageNode = nodeResult.Element("message");
						if (messageNode != null)
						{
							Debug.Log(nodeResult.Value);
						}
						XElement errorNode = nodeResult.Element("error");
						if (errorNode != null)
						{
							int error = int.Parse(errorNode.Attribute("id").Value);
							// Only negative ids count as errors here; zero or positive ids fall
							// through silently.
							if (error < 0)
							{
								this.ShowMessageBox(string.Empty, ANIMAL_ServerProtocol.ReturnStringError(error), 10, new ANIMAL_FormMessageBox.DelegateButtonOK(this.ShowDialogLogin), null, false);
							}
						}
						XElement recoverNode = nodeResult.Element("recover");
						if (recoverNode != null)
						{
							string password = recoverNode.Attribute("password").Value;
							string question = recoverNode.Attribute("secret_question").Value;
							string answer = recoverNode.Attribute("secret_answer").Value;
							GameObject recoverPasswordDialog = UnityEngine.Object.Instantiate<GameObject>(this._prefabsRecoverPassword);
							recoverPasswordDialog.SetActive(true);
							// The secret_question attribute is 1-based. For example, "3" selects
							// _sercretQuestion[2].
							string secret = ANIMAL_FormRegister._sercretQuestion[int.Parse(question) - 1];
							recoverPasswordDialog.GetComponent<ANIMAL_FormRecoverPassword>().SetQuestion(secret, answer, password);
							// The OK and OnError events are unhooked again in
							// HandleRecoverPassword_OnOK and HandleRecoverPassword_OnError before
							// the dialog is destroyed.
							recoverPasswordDialog.GetComponent<ANIMAL_FormRecoverPassword>().OnOK += new ANIMAL_FormRecoverPassword.DelegateOnOK(this.HandleRecoverPassword_OnOK);
							recoverPasswordDialog.GetComponent<ANIMAL_FormRecoverPassword>().OnError += new ANIMAL_FormRecoverPassword.DelegateOnError(this.HandleRecoverPassword_OnError);
							this._recoverPassword = recoverPasswordDialog;
						}
					}
				}
			}
			else
			{
				this.ShowMessageBox(string.Empty, "Error XML in recover password", 0, null, null, false);
			}
		}
		yield break;
	}

	/// <summary>
	/// Tears down the recovery dialog and shows text 20020. It brings the login dialog back in its
	/// disabled state and also disables the menu.
	/// </summary>
	private void HandleRecoverPassword_OnError()
	{
		if (this._recoverPassword != null)
		{
			this._recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnOK -= new ANIMAL_FormRecoverPassword.DelegateOnOK(this.HandleRecoverPassword_OnOK);
			this._recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnError -= new ANIMAL_FormRecoverPassword.DelegateOnError(this.HandleRecoverPassword_OnError);
			UnityEngine.Object.Destroy(this._recoverPassword);
			this._recoverPassword = null;
		}
		this.ShowMessageBox(string.Empty, Util_Texts.getText(20020), 0, null, null, false);
		if (this._dialogLogin != null)
		{
			this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
			this._dialogLogin.SetActive(true);
		}
		this.Disable();
	}

	/// <summary>
	/// After the dialog is removed, the recovered password is shown as the body of a message box
	/// titled with text 20021. The login dialog is shown again in its disabled state.
	/// </summary>
	private void HandleRecoverPassword_OnOK(string password)
	{
		if (this._recoverPassword != null)
		{
			this._recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnOK -= new ANIMAL_FormRecoverPassword.DelegateOnOK(this.HandleRecoverPassword_OnOK);
			this._recoverPassword.GetComponent<ANIMAL_FormRecoverPassword>().OnError -= new ANIMAL_FormRecoverPassword.DelegateOnError(this.HandleRecoverPassword_OnError);
			UnityEngine.Object.Destroy(this._recoverPassword);
			this._recoverPassword = null;
		}
		this.ShowMessageBox(Util_Texts.getText(20021), password, 0, null, null, false);
		if (this._dialogLogin != null)
		{
			this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
			this._dialogLogin.SetActive(true);
		}
	}

	/// <summary>
	/// The login dialog is hidden before the request starts. Its result reopens the login dialog
	/// through the recovery handlers or the error box.
	/// </summary>
	private void HandleLogin_OnRecoverPassword(string user)
	{
		if (this._attendere != null)
		{
			UnityEngine.Object.Destroy(this._attendere);
			this._attendere = null;
		}
		if (this._dialogLogin != null)
		{
			this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
			this._dialogLogin.SetActive(false);
		}
		base.StartCoroutine(this.__recoverPassword(user));
	}

	/// <summary>
	/// Hides the login dialog, keeping it for reuse, and rebuilds the main menu.
	/// </summary>
	private void HandleLogin_OnExit()
	{
		if (this._dialogLogin != null)
		{
			this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
			this._dialogLogin.SetActive(false);
		}
		this.CreateMainMenu();
	}

	/// <summary>
	/// When offline, the login dialog stays open and only a connection check runs. When online, the
	/// dialog is destroyed without nulling the field. Once Unity finishes destroying it, its
	/// overloaded == makes later null checks on _dialogLogin succeed.
	/// </summary>
	private void HandleLogin_OnLogin(string user, string pass)
	{
		if (!ANIMAL_ServerPingWWW.IsConnect)
		{
			this.CheckConnection();
			return;
		}
		UnityEngine.Object.Destroy(this._dialogLogin);
		if (this._attendere == null)
		{
			this._attendere = (UnityEngine.Object.Instantiate<GameObject>(this._prefabsAttendere) as GameObject);
		}
		ANIMAL_ServerControl.Instance.User_Login(user, pass);
	}

	/// <summary>
	/// Disables the login inputs while the message box built from the numeric ids is shown.
	/// HandleMessageBox_OnOK enables them again.
	/// </summary>
	private void HandleLogin_OnErrorLoginMissingUser()
	{
		this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
		this.ShowMessageBox(8, 12, 0);
	}

	private void HandleLogin_OnErrorLoginMissingPassword()
	{
		this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
		this.ShowMessageBox(8, 11, 0);
	}

	/// <summary>
	/// When offline, the login dialog is hidden and the menu disabled, and the flow goes to
	/// ShowMainMenuPraticaAndGioca. When online, the box is closed and input returns to the login
	/// dialog if it exists, or else to the menu.
	/// </summary>
	private void HandleMessageBox_OnOK()
	{
		if (!ANIMAL_ServerPingWWW.IsConnect)
		{
			if (this._dialogLogin != null)
			{
				this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Disable();
				this._dialogLogin.SetActive(false);
			}
			this.Disable();
			this.ShowMainMenuPraticaAndGioca();
		}
		else
		{
			if (this._messageBox != null)
			{
				this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageBox_OnOK);
				// Both OK and CHIUDI are unhooked because this single handler can be attached to
				// both buttons.
				this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnCHIUDI -= new ANIMAL_FormMessageBox.DelegateButtonCHIUDI(this.HandleMessageBox_OnOK);
				UnityEngine.Object.Destroy(this._messageBox);
				this._messageBox = null;
			}
			if (this._dialogLogin != null)
			{
				this._dialogLogin.GetComponent<ANIMAL_FormLogin>().Enable();
			}
			else
			{
				// The delayed enable is started first. The tag checks then disable the menu in
				// this same frame while a Download, Register or Login object exists in the scene.
				base.StartCoroutine(this.__enableWithDelay());
				if (GameObject.FindWithTag("Download"))
				{
					this.Disable();
				}
				if (GameObject.FindWithTag("Register"))
				{
					this.Disable();
				}
				if (GameObject.FindWithTag("Login"))
				{
					this.Disable();
				}
			}
		}
	}

	/// <summary>
	/// Posts match_id to the delete URL and logs the reply. A negative error id shows its text. Any
	/// other error id reopens the challenge list on its waiting filter. With no "error" child at
	/// all, nothing further happens.
	/// </summary>
	private IEnumerator __eraseMatch(int id)
	{
		string url = ANIMAL_Urls.kMatchDelete;
		yield return new WaitForEndOfFrame();
		WWWForm form = new WWWForm();
		form.AddField("match_id", id.ToString());
		WWW www = new WWW(url, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			ANIMAL_ServerCallback.CallCreateMatchError(www.error);
		}
		else
		{
			Debug.Log(www.text);
			XDocument xml = XDocument.Parse(www.text);
			if (xml != null)
			{
				XElement nodesResult = xml.Element("result");
				if (nodesResult != null)
				{
					XElement nodeResult = nodesResult;
					if (nodeResult != null)
					{
						XElement messageNode = nodeResult.Element("message");
						if (messageNode != null)
						{
							Debug.Log(nodeResult.Value);
						}
						XElement errorNode = nodeResult.Element("error");
						if (errorNode != null)
						{
							int error = int.Parse(errorNode.Attribute("id").Value);
							if (error < 0)
							{
								this.ShowMessageBox(string.Empty, ANIMAL_ServerProtocol.ReturnStringError(error), 0, null, null, false);
							}
							else
							{
								base.StartCoroutine(this.__changeChallengePage());
							}
						}
					}
				}
			}
			else
			{
				this.ShowMessageBox(string.Empty, "Error in XML erase Match id:" + id.ToString(), 0, null, null, false);
			}
		}
		yield break;
	}

	/// <summary>
	/// pDataMatchToErase must already hold the match selected for removal; only its _matchId is
	/// sent to __eraseMatch.
	/// </summary>
	private void HandleMessageQuestion_OnOK()
	{
		if (this._messageBox != null)
		{
			this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_OnOK);
			this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_OnNO);
			UnityEngine.Object.Destroy(this._messageBox);
			this._messageBox = null;
		}
		int id = this.pDataMatchToErase._matchId;
		base.StartCoroutine(this.__eraseMatch(id));
	}

	/// <summary>
	/// Opens a fresh challenge form, waits 0.1 s, then applies the waiting filter to it with true.
	/// </summary>
	private IEnumerator __changeChallengePage()
	{
		this.HandleButtons_OnButtonVS();
		yield return new WaitForSeconds(0.1f);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().HandleButton_OnFilterButtonInAttesa(true);
		yield break;
	}

	/// <summary>
	/// Declining removal closes the question and still reopens the challenge list on its waiting
	/// filter.
	/// </summary>
	private void HandleMessageQuestion_OnNO()
	{
		if (this._messageBox != null)
		{
			this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_OnOK);
			this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_OnNO);
			UnityEngine.Object.Destroy(this._messageBox);
			this._messageBox = null;
		}
		base.StartCoroutine(this.__changeChallengePage());
	}

	private void HandleButtons_OnButtonDeck()
	{
		this._loadingToDeck.SetActive(true);
	}

	/// <summary>
	/// MatchId -1 and IdPlayerRemote 2 are written to the shared game data before the loading
	/// object is activated.
	/// </summary>
	private void HandleButtons_OnButtonCreateGame()
	{
		ANIMAL_GameData.Instance.MatchId = -1;
		ANIMAL_GameData.Instance.IdPlayerRemote = 2;
		this._loadingToDeckGame.SetActive(true);
	}

	/// <summary>
	/// The match id is fixed at 33 before the same loading object is activated.
	/// </summary>
	private void HandleButtons_OnButtonAcceptChallenge()
	{
		ANIMAL_GameData.Instance.MatchId = 33;
		this._loadingToDeckGame.SetActive(true);
	}

	/// <summary>
	/// Every subscription made in HandleButtons_OnButtonVS is removed here, one for one. An event
	/// added there must also be removed here, or the destroyed form keeps delegates to this
	/// controller.
	/// </summary>
	private void DestroyChallengeForm()
	{
		if (this._challengeForm == null)
		{
			return;
		}
		this._challengeForm.SetActive(false);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterInCorso -= new ANIMAL_SfideScrollList.DelegateFilterButtonInCorso(this.HandleChallenge_OnFilterInCorso);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterInAttesa -= new ANIMAL_SfideScrollList.DelegateFilterButtonInAttesa(this.HandleChallange_OnFilterInAttesa);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatars -= new ANIMAL_SfideScrollList.DelegateFilterButtonAvatars(this.HandleChallenge_OnFilterAvatars);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsAll -= new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsAll(this.HandleChallenge_OnFilterAvatarsAll);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsOnLine -= new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsOnLine(this.HandleChallenge_OnFilterAvatarsOnLine);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsOffLine -= new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsOffLine(this.HandleChallenge_OnFilterAvatarsOffLine);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsSearch -= new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarSearch(this.HandleChallenge_OnFilterAvatarsSearch);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterCompletate -= new ANIMAL_SfideScrollList.DelegateFilterButtonCompletate(this.HandleChallenge_OnFilterCompletate);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnExit -= new ANIMAL_SfideScrollList.DelegateButtonExit(this.HandleChallenge_OnExit);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnRemoveMatch -= new ANIMAL_SfideScrollList.DelegateRemoveMatch(this.HandleChallenge_RemoveMatch);
		UnityEngine.Object.Destroy(this._challengeForm);
		this._challengeForm = null;
	}

	private void ANIMAL_MainMenuButtons_OnButtonShop()
	{
		this.Disable();
		this._loadingToShop.SetActive(true);
	}

	/// <summary>
	/// Instantiates the challenge list and hooks all ten of its events, then disables the menu.
	/// __changeChallengePage also goes through this method.
	/// </summary>
	private void HandleButtons_OnButtonVS()
	{
		this._challengeForm = (UnityEngine.Object.Instantiate<GameObject>(this._prefabsChallenge) as GameObject);
		this._challengeForm.SetActive(true);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterInCorso += new ANIMAL_SfideScrollList.DelegateFilterButtonInCorso(this.HandleChallenge_OnFilterInCorso);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterInAttesa += new ANIMAL_SfideScrollList.DelegateFilterButtonInAttesa(this.HandleChallange_OnFilterInAttesa);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatars += new ANIMAL_SfideScrollList.DelegateFilterButtonAvatars(this.HandleChallenge_OnFilterAvatars);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsAll += new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsAll(this.HandleChallenge_OnFilterAvatarsAll);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsOnLine += new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsOnLine(this.HandleChallenge_OnFilterAvatarsOnLine);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsOffLine += new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarsOffLine(this.HandleChallenge_OnFilterAvatarsOffLine);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterAvatarsSearch += new ANIMAL_SfideScrollList.DelegateFilterButtonAvatarSearch(this.HandleChallenge_OnFilterAvatarsSearch);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnFilterCompletate += new ANIMAL_SfideScrollList.DelegateFilterButtonCompletate(this.HandleChallenge_OnFilterCompletate);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnExit += new ANIMAL_SfideScrollList.DelegateButtonExit(this.HandleChallenge_OnExit);
		this._challengeForm.GetComponent<ANIMAL_SfideScrollList>().OnRemoveMatch += new ANIMAL_SfideScrollList.DelegateRemoveMatch(this.HandleChallenge_RemoveMatch);
		this.Disable();
	}

	/// <summary>
	/// Passes the player's stored avatar gender and part indices to UpdateAll before the profile is
	/// activated. OnErase uses the same delegate type as OnExit.
	/// </summary>
	private void HandleButtons_OnButtonProfile()
	{
		this._avatarProfile = (UnityEngine.Object.Instantiate<GameObject>(this._prefabsAvatarProfile) as GameObject);
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().UpdateAll(ANIMAL_GameData.Instance.Player.Properties._avatar._grender, ANIMAL_GameData.Instance.Player.Properties._avatar._index_hair, ANIMAL_GameData.Instance.Player.Properties._avatar._index_head, ANIMAL_GameData.Instance.Player.Properties._avatar._index_body, ANIMAL_GameData.Instance.Player.Properties._avatar._index_legs, ANIMAL_GameData.Instance.Player.Properties._avatar._index_gadget, ANIMAL_GameData.Instance.Player.Properties._avatar._index_color);
		this._avatarProfile.SetActive(true);
		this.Disable();
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnExit += new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnExit);
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnErase += new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnErase);
	}

	/// <summary>
	/// The user id is read before the first yield. StartCoroutine runs the body up to that point at
	/// once, so the logout called right after it cannot change the id sent.
	/// </summary>
	private IEnumerator __deleteAccount()
	{
		string url = ANIMAL_Urls.kDeleteAccount;
		int id = ANIMAL_GameData.Instance.Player.GetID();
		WWWForm form = new WWWForm();
		form.AddField("user_id", id.ToString());
		WWW www = new WWW(url, form);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			DebugConsole.LogError(www.error);
			ANIMAL_ServerCallback.CallCreateMatchError(www.error);
		}
		else
		{
			Debug.Log(www.text);
		}
		
		// Local files are removed whether or not the server call failed. The user's id is used as
		// the file tag while DumpFiles and RemoveFile run, then the tag is reset to empty.
		Util_File.UseTag(id.ToString());
		List<string> files = Util_File.DumpFiles();
		foreach (string s in files)
		{
			Util_File.RemoveFile(s, true);
		}
		Util_File.UseTag(string.Empty);
		
	}

	/// <summary>
	/// Second confirmation accepted. The box is closed, the deletion coroutine started, the user
	/// logged out and the menu re-enabled, in that order.
	/// </summary>
	private void HandleMessageQuestion_EraseConfirmOnOK()
	{
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_EraseConfirmOnOK);
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_EraseConfirmOnNO);
		UnityEngine.Object.Destroy(this._messageBox);
		this._messageBox = null;
		Debug.LogWarning("*** Cancellare ACCOUNT " + ANIMAL_GameData.Instance.Player.GetID().ToString());
		base.StartCoroutine(this.__deleteAccount());
		this.HandleButtons_OnButtonLogout();
		this.Enable();
	}

	/// <summary>
	/// Declining at the second step only closes the box and re-enables the menu.
	/// </summary>
	private void HandleMessageQuestion_EraseConfirmOnNO()
	{
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_EraseConfirmOnOK);
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_EraseConfirmOnNO);
		UnityEngine.Object.Destroy(this._messageBox);
		this._messageBox = null;
		this.Enable();
	}

	/// <summary>
	/// Account deletion takes two prompts. Accepting the first opens the confirmation built from
	/// texts 20022 and 20023, whose handlers are the EraseConfirm pair.
	/// </summary>
	private void HandleMessageQuestion_EraseOnOK()
	{
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_EraseOnOK);
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_EraseOnNO);
		UnityEngine.Object.Destroy(this._messageBox);
		this._messageBox = null;
		this.ShowMessageEraseAccountConfirm(Util_Texts.getText(20022), Util_Texts.getText(20023), 100);
	}

	/// <summary>
	/// Declining at the first step closes the box and re-enables the menu without deleting
	/// anything.
	/// </summary>
	private void HandleMessageQuestion_EraseOnNO()
	{
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnOK -= new ANIMAL_FormMessageBox.DelegateButtonOK(this.HandleMessageQuestion_EraseOnOK);
		this._messageBox.GetComponent<ANIMAL_FormMessageBox>().OnNO -= new ANIMAL_FormMessageBox.DelegateButtonNO(this.HandleMessageQuestion_EraseOnNO);
		UnityEngine.Object.Destroy(this._messageBox);
		this._messageBox = null;
		this.Enable();
	}

	/// <summary>
	/// Shows the first deletion prompt, then unsubscribes from the profile and destroys it. From
	/// here on the flow continues only through the message-box handlers.
	/// </summary>
	private void HandleAvatarProfile_OnErase()
	{
		this.ShowMessageEraseAccount(Util_Texts.getText(20024), Util_Texts.getText(20025), 100);
		this.Disable();
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnExit -= new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnExit);
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnErase -= new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnErase);
		UnityEngine.Object.Destroy(this._avatarProfile);
		this._avatarProfile = null;
	}

	/// <summary>
	/// Unhooks both profile events and re-enables the buttons and hall scroll. It then refreshes
	/// the avatar through __getAvatar.
	/// </summary>
	private void HandleAvatarProfile_OnExit()
	{
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnExit -= new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnExit);
		this._avatarProfile.GetComponent<ANIMAL_AvatarProfile>().OnErase -= new ANIMAL_AvatarProfile.DelegateOnExit(this.HandleAvatarProfile_OnErase);
		this._buttonsScripts.Enable = true;
		this._hallScroll.Enabled = true;
		base.StartCoroutine(this.__getAvatar());
	}

	/// <summary>
	/// Ignored while the more, credits or register-card panel is open, so training cannot start on
	/// top of them.
	/// </summary>
	private void HandleButtons_OnButtonTraining()
	{
		if (this._more != null)
		{
			return;
		}
		if (this._credits != null)
		{
			return;
		}
		if (this._registerCard != null)
		{
			return;
		}
		this.Disable();
		this._loadingToDungeon.SetActive(true);
	}

	/// <summary>
	/// Restores menu input and unhooks the finish handler before clearing the _tutorial field.
	/// </summary>
	private void HandleTutorial_OnTutorialFinished_Allena()
	{
		this._buttonsScripts.Enable = true;
		this._hallScroll.Enabled = true;
		this._tutorial.GetComponent<ANIMAL_Tutorial>().OnTutorialFinished -= new ANIMAL_Tutorial.DelegateTutorialFinished(this.HandleTutorial_OnTutorialFinished_Allena);
		this._tutorial = null;
	}
}
