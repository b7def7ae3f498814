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
