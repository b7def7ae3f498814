// The MainMenu's card picture dialogs: the download of new pictures after log-in, then the update of changed ones.
namespace Host
{
	public static partial class Scenes
	{
		static partial void MainMenuCardPictures(ANIMAL_MainMenuController c)
		{
			Add<ANIMAL_ServerDownloadCards>(c._prefabsDialogDownload);
			Add<ANIMAL_ServerUpdateCards>(c._prefabsDialogUpdate);
		}
	}
}
