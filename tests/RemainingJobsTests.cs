// The jobs of the scripts that no other area names: connection check, card pictures, virtual keyboard.
using System.IO;
using UnityEngine;
using Xunit;

public class ConnectionCheckTests : GameTest
{
	[Fact]
	public void TheInternetCheckAsksTheServerOfTheSettingAndSeesItGo()
	{
		var check = Host.Scenes.Build("InternetCheck", null, Host.Scenes.Add<ANIMAL_ServerCheckInternetConnection>).GetComponent<ANIMAL_ServerCheckInternetConnection>();
		Host.Shell.Frames(1);
		Assert.Equal(ANIMAL_ServerCheckInternetConnection.StateConnection.kOnLine, check._state);
		Server.Stop();
		Wait(1.6f);
		Assert.Equal(ANIMAL_ServerCheckInternetConnection.StateConnection.kOffLine, check._state);
		Assert.False(check._connect);
	}
}

public class CardPicturesTests : GameTest
{
	// Starts the game and logs in as the login form does; the logon goes on (card pictures, hall) until both picture dialogs are done. What the game printed.
	string StartAndLogIn()
	{
		TextWriter stdout = System.Console.Out;
		var output = new StringWriter();
		System.Console.SetOut(output);
		Host.Scenes.Start();
		Assert.True(WaitFor(() => Find<ANIMAL_MainMenuController>() != null, 15));
		ANIMAL_ServerControl.Instance.User_Login("tester", "secret1");
		Assert.True(WaitFor(() => Active("_prefabsDialogUpdate(Clone)") != null, 10));
		Assert.True(WaitFor(() => Active("_prefabsDialogUpdate(Clone)") == null, 10));
		System.Console.SetOut(stdout);
		return output.ToString();
	}

	[Fact]
	public void NewPicturesAreDownloadedAndAnUpdateAppliedOnceNotAgainAtTheNextStart()
	{
		Serve("update.xml", "<updates/>", "<updates><update tag=\"u1\"><download tag=\"1001\" file=\"" + ANIMAL_Urls.kCardsPath + "1002.png\"/></update></updates>");
		WWWForm form = new WWWForm();
		foreach (var f in new[] { "username=tester", "password=secret1", "secret_question=1", "secret_answer=dog", "version=1.5" }) form.AddField(f.Split('=')[0], f.Split('=')[1]);
		Assert.Equal("<result><error id=\"0\"/></result>", new WWW(ANIMAL_Urls.kRegister, form).text);
		string first = StartAndLogIn();
		Assert.Contains("* download: 1001", first);
		Assert.True(File.Exists(Path.Combine(_data, "1001.png")));
		Assert.Contains("*** updated 1001", first);
		Runtime.Reset();
		string next = StartAndLogIn();
		Assert.Contains("* no card downloaded", next);
		Assert.Contains("*** skip updated u1", next);
		Assert.DoesNotContain("*** updated", next);
	}
}

public class VirtualKeyboardTests : GameTest
{
	[Fact]
	public void TheKeyboardOpensForTheTappedFieldAndHandsItTheTextOnReturn()
	{
		Host.Scenes.Start();
		Assert.True(WaitFor(() => Find<ANIMAL_MainMenuController>() != null, 15));
		Cmd("send MainMenu ShowDialogLogin", "click _prefabsDialogLogin(Clone)/_username", "click VirtualKeyboard/A", "click VirtualKeyboard/A", "click VirtualKeyboard/Canc", "key A");
		tk2dUITextInput user = Active("_prefabsDialogLogin(Clone)/_username").GetComponent<tk2dUITextInput>();
		Assert.True(ANIMAL_VirtualKeyboard.Instance.visibile);
		Assert.Equal("", user.Text);
		Cmd("click VirtualKeyboard/Return");
		Assert.False(ANIMAL_VirtualKeyboard.Instance.visibile);
		Assert.Equal("AA", user.Text);
	}
}
