// The engine rules the start-up rests on, each seen through a game script.
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void ASecondSingletonIsDestroyedAndComparesToNull()
	{
		Host.Scenes.Start();
		ANIMAL_GameData first = ANIMAL_GameData.Instance;
		// Building a second GameData object while the first singleton exists leaves it non-null
		// only until one frame passes; after that, Unity's overloaded == and bool conversion both
		// report it destroyed, and Instance still holds the first object.
		GameObject copy = Host.Scenes.Build("GameData", null, Host.Scenes.Add<ANIMAL_GameData>);
		Assert.True(copy != null);
		Host.Shell.Frames(1);
		Assert.True(copy == null);
		Assert.False(copy);
		Assert.Same(first, ANIMAL_GameData.Instance);
	}

	[Fact]
	public void ACoroutineStopsWithItsObject()
	{
		Host.Scenes.Start();
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeMainMenu");
		Host.Shell.Frames(1);
		// Deactivating the object halts its coroutines, so after a second of waiting the scene has
		// still not moved on from FakeMainMenu.
		Find<ANIMAL_FakeMainMenu>().gameObject.SetActive(false);
		Wait(1);
		Assert.Equal("FakeMainMenu", Runtime.ActiveScene);
	}

	[Fact]
	public void InstantiateGivesTheCloneItsOwnParts()
	{
		GameObject prefab = Runtime.Placeholder("LoadingPrefab", null, typeof(GameObject));
		ANIMAL_GameLoading template = prefab.AddComponent<ANIMAL_GameLoading>();
		ANIMAL_GameLoading clone = Object.Instantiate(prefab).GetComponent<ANIMAL_GameLoading>();
		Wait(0.15f);
		// Each instance owns a separate text child: the clone's text hangs under the clone's own
		// transform and receives the loading text, while the template's text stays empty.
		Assert.NotSame(template._text, clone._text);
		Assert.Same(clone.transform, clone._text.transform.parent);
		Assert.StartsWith("No text n.20000", clone._text.text);
		Assert.Equal("", template._text.text);
	}
}
