// The main menu's start dialog, account forms and hall (issue 6).
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	[Fact]
	public void StartUpShowsTheAdministratorMessageThenTheFirstTutorialThenTheStartDialog()
	{
		Host.Scenes.Start();
		Assert.True(WaitFor(() => Active("_prefabsDialogMessageBox(Clone)") != null, 10));
		Assert.Equal("Welcome to Animal Action!", Active("_prefabsDialogMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text);
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		ANIMAL_Tutorial tutorial = Active("_prefabsTutorialRight(Clone)").GetComponent<ANIMAL_Tutorial>();
		Cmd("click Skin", "wait 0.2");
		Assert.Equal(Util_Texts.getText(3000), tutorial.transform.Find("Skin/Text").GetComponent<tk2dTextMesh>().text);
		Assert.True(WaitFor(() => { Cmd("click Skin", "wait 0.1"); return tutorial == null; }, 5));
		Assert.Equal(1, PlayerPrefs.GetInt("_tutorial1"));
		Assert.NotNull(Active("_prefabsMainMenu(Clone)/Login"));
	}
}
