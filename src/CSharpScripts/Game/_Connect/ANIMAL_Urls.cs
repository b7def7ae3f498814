/*
 * Holds the client's endpoint strings as public static fields. Most are kServer or kServerPath
 * plus a script or file name, and a few are fixed external pages. Static field initializers run
 * once, in declaration order, on first access to the class. That is why kServer and kServerPath
 * come before everything built from them. The fields are not readonly. Assigning kServer at
 * runtime would change only kServer itself, because every derived string was already concatenated
 * during initialization.
 */
using UnityEngine;

public class ANIMAL_Urls : MonoBehaviour
{
    #region Remote Server LIVE

    // base of every server URL; the setting ANIMAL_SERVER points it at another server
    public static string kServer = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANIMAL_SERVER")) ? "http://203.0.113.10" : System.Environment.GetEnvironmentVariable("ANIMAL_SERVER").TrimEnd('/');

    /// <summary>
    /// Ends in "/" so script names are appended directly. If kServer is S, kLogin becomes S +
    /// "/animal/scripts/login.php". If a field that uses kServerPath were moved above this line, it
    /// would read null; concatenating null adds nothing, so kText would become just "text.php".
    /// </summary>
    public static string kServerPath = kServer + "/animal/scripts/";

    public static string kFacebookGroup = "https://www.facebook.com/groups/0000000000000000/";

    public static string kFacebookPage = "https://www.facebook.com/pages/Example-Page/0000000000000000";

    /// <summary>
    /// Spells out the same prefix as kServerPath instead of reusing it, so it must be kept in step
    /// by hand if the path changes.
    /// </summary>
    public static string kServerPing = kServer + "/animal/scripts/test_connection.php";

    public static string kSitoUfficiale = "http://www.gameworld.example/";
    public static string kFAQ = "http://www.gameworld.example/";
    public static string kMoreGames = "http://www.moregames.example/";

    public static string kMirolio = "http://www.studio.example";
    /// <summary>
    /// Points at a file in the same shared folder that kDungeonFileConfig names as a directory.
    /// </summary>
    public static string kGameProperties = kServer + "/animalgame/~files/~developer/~shared/ANIMAL_Config.txt";

    public static string kText = kServerPath + "text.php";

    /// <summary>
    /// Directory prefix with a trailing slash, so a card file name can be appended as is.
    /// </summary>
    public static string kCardsPath = kServer + "/animalgame/cards/";
    /// <summary>
    /// Unlike kCardsPath, there is no trailing slash, so anything appended must bring its own
    /// separator.
    /// </summary>
    public static string kCardsPathUpdate = kServer + "/animalgame/cards/update";

    /// <summary>
    /// ANIMAL_UpdateMessage appends "systemMessage.xml" or "systemMessage_e.xml" to this, so the
    /// trailing slash must stay.
    /// </summary>
    public static string kAdministratorMessagePath = kServer + "/animalgame/";

    public static string kNewCard = "http://www.gamehome.example";

    #endregion

    #region Class Properties

    /// <summary>
    /// Ends with the "username=" query parameter, so the caller appends the name as its value. It
    /// uses the same script as kLogin.
    /// </summary>
    public static string kTestLogin = kServerPath + "login.php?username=";

    //*-*-* GIOCO / MATCH 

    public static string kCheckBot = kServerPath + "check_bot.php";
    /// <summary>
    /// Every entry in this block is kServerPath plus one script name, so all of them follow any
    /// change to kServer made before the class initializes.
    /// </summary>
    public static string kAvatarUpdate = kServerPath + "avatar_update.php";
    public static string kGetUserInfo = kServerPath + "get_user_info.php";
    public static string kRankUpdate = kServerPath + "rank_update.php";
    public static string kMatchAlert = kServerPath + "match_alert.php";
    public static string kRecoverPassword = kServerPath + "recover_password.php";
    public static string kMatchDelete = kServerPath + "match_delete.php";
    public static string kMatchFilter = kServerPath + "match_filter.php";
    public static string kAvatarFilter = kServerPath + "avatar_filter.php";
    public static string kAvatarFavoriteGET = kServerPath + "avatar_get_favourite.php";
    public static string kAvatarFavoriteSET = kServerPath + "avatar_set_favourite.php";
    public static string kAvatarFavoriteDELETE = kServerPath + "avatar_delete_favourite.php";
    public static string kAvatarFavoriteGETbyID = kServerPath + "avatar_get_favourite_by_id.php";
    public static string kClassificaFilter = kServerPath + "rank.php";
    public static string kNotice = kServerPath + "notice.php";
    public static string kGetAvatar = kServerPath + "get_avatar.php";
    public static string kRegister = kServerPath + "register.php";
    public static string kLogin = kServerPath + "login.php";
    public static string kDeck = kServerPath + "deck.php";
    public static string kDeckUpdate = kServerPath + "deck_update.php";
    public static string kMatch = kServerPath + "match.php";
    public static string kGetMatchInfo = kServerPath + "get_match_info.php";
    public static string kGetMatchCards = kServerPath + "get_match_cards.php";
    public static string kMatchResult = kServerPath + "match_result.php";
    public static string kMatchClose = kServerPath + "match_close.php";
    public static string kDeckSpecial = kServerPath + "deck_special.php";
    public static string kDeckAnimal = kServerPath + "deck_animal.php";
    public static string kDeckBlack = kServerPath + "deck_black.php";
    public static string kGetCountCards = kServerPath + "get_count_cards.php";
    public static string kHall = kServerPath + "hall.php";
    public static string kCards = kServerPath + "cards.php";
    public static string kAvatarPing = kServerPath + "avatar_ping.php";
    public static string kDestroyCard = kServerPath + "destroy_card.php";
    public static string kAvatarSearch = kServerPath + "avatar_search.php";
    public static string kAvatarAlertChangedVersion = kServerPath + "alert_version_changed.php";


    /// <summary>
    /// Directory prefix ending in "/", used as a folder rather than a single file.
    /// </summary>
    public static string kDungeonFileConfig = kServer + "/animalgame/~files/~developer/~shared/";

    //*-*-* SERVER STUFF

    public static string kDeleteAccount = kServerPath + "user_postdelete.php";

    //*-*-* BLACK CARDS STUFF

    public static string kBlackCardCounterAdd = kServerPath + "blackcard_counter_add.php";
    public static string kBlackCardCounterGet = kServerPath + "blackcard_counter_get.php";
    public static string kBlackCardCounterReset = kServerPath + "blackcard_counter_reset.php";
    /// <summary>
    /// Despite the name, this points at the counter "update" script, not a separate decrement
    /// script.
    /// </summary>
    public static string kBlackCardDecrement = kServerPath + "blackcard_counter_update.php";

    //*-*-* COINS STUFF

    public static string kCoinsGet = kServerPath + "get_coins.php";
    public static string kCoinsAdd = kServerPath + "add_coins.php";
    public static string kCoinsRemove = kServerPath + "remove_coins.php";

    //*-*-* FIDELITY STUFF

    public static string kFidelityReward = kServerPath + "reward_fidelity.php";
    public static string kFidelityGet = kServerPath + "fidelity_counter_get.php";
    public static string kFidelitySet = kServerPath + "fidelity_counter_set.php";
    public static string kFidelityReset = kServerPath + "fidelity_counter_reset.php";

    //*-*-* DAILY STUFF

    public static string kDailyGet = kServerPath + "daily_get.php";
    public static string kDailySet = kServerPath + "daily_set.php";

    //*-*-* BAZAR STUFF

    public static string kBazarGetCards = kServerPath + "bazar_get_cards.php";
    public static string kBazarBuyCards = kServerPath + "bazar_buy_card.php";
    public static string kBazarPriceCard = kServerPath + "bazar_price.php";
    public static string kBazarDeck = kServerPath + "deck_bazar.php";
    public static string kGetNewCards = kServerPath + "get_new_cards.php";
    public static string kResetNewCards = kServerPath + "reset_new_cards.php";
    /// <summary>
    /// Directory prefix for bazar graphics, with the trailing slash already included.
    /// </summary>
    public static string kUrlBazardGfx = kServer + "/animalgame/cards/~bazar/";

    //>>>> Notify balloon

    public static string kNotificaUrlNewCard = kServer + "/animalgame/notifynewcards.txt";
    /// <summary>
    /// Plain text files served from the game folder rather than PHP scripts under kServerPath.
    /// </summary>
    public static string kNotificaUrlNews = kServer + "/animalgame/notifynews.txt";

    //>>>> Notify news popup
    public static string kNewsUrl = kServer + "/animalgame/news.xml";

    #endregion
}
