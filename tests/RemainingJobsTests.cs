// The jobs of the scripts that no other area names: connection check, card pictures, virtual keyboard.
using System.IO;
using UnityEngine;
using Xunit;

public class ConnectionCheckTests : GameTest
{
	[Fact]
	public void TheInternetCheckAsksTheServerOfTheSettingAndSeesItGo()
	{
		// Builds a scene that holds only the check component, so the check runs apart from the
		// menus.
		var check = Host.Scenes.Build("InternetCheck", null, Host.Scenes.Add<ANIMAL_ServerCheckInternetConnection>).GetComponent<ANIMAL_ServerCheckInternetConnection>();
		// the check runs beside the game's frames: real time passes between them until it answers
		System.Func<ANIMAL_ServerCheckInternetConnection.StateConnection, bool> seen = state => WaitFor(() => { System.Threading.Thread.Sleep(20); return check._state == state; }, 5);
		// The state reaches online while the server answers and offline once it stops, and the
		// connect flag is then false.
		Assert.True(seen(ANIMAL_ServerCheckInternetConnection.StateConnection.kOnLine));
		Server.Stop();
		Assert.True(seen(ANIMAL_ServerCheckInternetConnection.StateConnection.kOffLine));
		Assert.False(check._connect);
	}
}

public class CardPicturesTests : GameTest
{
	/// <summary>
	/// Pictures are counted as the PNG files in the data folder.
	/// </summary>
	string[] Pictures() { return Directory.GetFiles(_data, "*.png"); }

	[Fact]
	public void NewPicturesAreDownloadedAndAnUpdateAppliedOnceNotAgainAtTheNextStart()
	{
		// The served update file names one download, stored as 9999.png from card picture 1002.
		Serve("update.xml", "<updates/>", "<updates><update tag=\"u1\"><download tag=\"9999\" file=\"" + ANIMAL_Urls.kCardsPath + "1002.png\"/></update></updates>");
		ReachHall();
		Assert.Equal(19, Pictures().Length);	// the 18 of the card list, and the update's
		Assert.True(File.Exists(Path.Combine(_data, "9999.png")));
		// The update is recorded in update.bin; after every picture is deleted, the next login
		// downloads none, neither the list's pictures nor the update's.
		Assert.True(Util_File.Exists("update.bin", true));
		foreach (string picture in Pictures()) File.Delete(picture);
		Runtime.Reset();
		StartDialog();
		Cmd("click _prefabsMainMenu(Clone)/Login");
		LogIn("tester", "secret1");
		Assert.Empty(Pictures());
	}
}

public class VirtualKeyboardTests : GameTest
{
	[Fact]
	public void TheKeyboardOpensForTheTappedFieldAndHandsItTheTextOnReturn()
	{
		Host.Scenes.Start();
		Assert.True(WaitFor(() => Find<ANIMAL_MainMenuController>() != null, 15));
		// The username field opens the keyboard, and the field stays empty while it is open;
		// Return closes it, sets done and hands over "AA".
		Cmd("send MainMenu ShowDialogLogin", "click _prefabsDialogLogin(Clone)/_username", "click VirtualKeyboard/A", "click VirtualKeyboard/A", "click VirtualKeyboard/Canc", "key A");
		tk2dUITextInput user = Active("_prefabsDialogLogin(Clone)/_username").GetComponent<tk2dUITextInput>();
		Assert.True(ANIMAL_VirtualKeyboard.Instance.visibile);
		Assert.Equal("", user.Text);
		Cmd("click VirtualKeyboard/Return");
		Assert.False(ANIMAL_VirtualKeyboard.Instance.visibile);
		Assert.True(ANIMAL_VirtualKeyboard.Instance.done);
		Assert.Equal("AA", user.Text);
	}
}
