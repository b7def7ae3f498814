/*
 * Holds the product identifiers as static strings: four generic ids used by the purchaser, and for
 * each one an id per store that AddProduct maps it to. It also nests an IAPProduct class with the
 * same fields as the one in ANIMAL_Purchaser.
 */
using UnityEngine;

public class ANIMAL_PurchaserItems : ScriptableObject
{

    /// <summary>
    /// Passed to AddProduct and compared ordinally in ProcessPurchase, so changing one of these
    /// changes both places.
    /// </summary>
    public static string kProductIDBagCoinsSmall = "bag.coins.small";
    public static string kProductIDBagCoinsMedium = "bag.coins.medium";
    public static string kProductIDBagCoinsBig = "bag.coins.big";
    public static string kProductIDBagCoinsHeavy = "bag.coins.heavy";

    public static string _bagCoins500_ios = "com.mirolio.animalaction.500";
    public static string _bagCoins1500_ios = "com.mirolio.animalaction.1500";
    public static string _bagCoins3000_ios = "com.mirolio.animalaction.3000";
    public static string _bagCoins10000_ios = "com.mirolio.animalaction.10000";

    public static string _bagCoins500_android = "com.mirolio.animalaction.500";
    public static string _bagCoins1500_android = "com.mirolio.animalaction.1500";
    public static string _bagCoins3000_android = "com.mirolio.animalaction.3000";
    public static string _bagCoins10000_android = "com.mirolio.animalaction.10000";

    public class IAPProduct
    {
        public string _id;
        public string _prize;
        public string _title;
        public string _description;
        public string _currency;
    }
}
