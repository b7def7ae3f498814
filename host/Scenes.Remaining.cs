// The MainMenu's parts that no other area wires: the card picture dialogs (the download of new pictures after log-in, then
// the update of changed ones).
namespace Host
{
	public static partial class Scenes
	{
		static partial void MainMenuRemaining(ANIMAL_MainMenuController c)
		{
			Add<ANIMAL_ServerDownloadCards>(c._prefabsDialogDownload);
			Add<ANIMAL_ServerUpdateCards>(c._prefabsDialogUpdate);
		}
	}
}
