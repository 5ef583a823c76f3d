/*
 * Holds game-wide settings as static members: feature and debug switches, ad timing and reward
 * amounts, service keys, achievement and leaderboard identifiers, store product names, hero and
 * level limits, and resource paths. Members marked const are copied into the code that uses them
 * when it is compiled, while the plain static fields can be changed at run time. The per-hero
 * arrays hold CHAR_COUNT entries each, and addedSpeed holds one more entry than MAX_LEVEL.
 */
using UnityEngine;

public class GameConfig
{
    /// <summary>
    /// These are static fields rather than const, so the switches can be flipped at run time.
    /// </summary>
    public static bool useGA = true;
    public static bool USE_FLURRY = true;

    public static bool TEMP_TEST = false;
    public static bool CHEAT_ENABLED = false;
    public static bool PRINT_DEBUG = true;

    public static bool SHOW_ADS = true;
    public static int ADS_SHOW_INTERVAL = 1;
    public const string UNITY_ADS_ID = "YOUR_UNITY_ADS_GAME_ID";
    public const string UNITY_ADS_ZONE = "rewardedVideoZone";
    public const bool ADS_TEST_MODE = false;
    /// <summary>
    /// Both gem amounts are const, so callers only see a new value after they are rebuilt.
    /// </summary>
    public const int GIFT_GEM_COUNT = 5;
    public const int ADS_GEM_COUNT = 20;

    public const string achievement100m = "CgkIsaDA__0OEAIQAg";
    public const string achievement200m = "CgkIsaDA__0OEAIQDw";
    public const string achievement300m = "CgkIsaDA__0OEAIQEA";
    public const string achievement400m = "CgkIsaDA__0OEAIQEQ";
    public const string achievement500m = "CgkIsaDA__0OEAIQAw";
    public const string achievement600m = "CgkIsaDA__0OEAIQEg";
    public const string achievement700m = "CgkIsaDA__0OEAIQBA";
    public const string achievement1000m = "CgkIsaDA__0OEAIQGw";

    /// <summary>
    /// There are sixteen entries, matching CHAR_COUNT, and index 0 is null, so code reading this
    /// array must check for null.
    /// </summary>
    public static string[] achievementUnlocks = new string[]
    {
        null,
        "CgkIsaDA__0OEAIQFA",
        "CgkIsaDA__0OEAIQFQ",
        "CgkIsaDA__0OEAIQFg",
        "CgkIsaDA__0OEAIQFw",
        "CgkIsaDA__0OEAIQGA",
        "CgkIsaDA__0OEAIQGQ",
        "CgkIsaDA__0OEAIQGg",
        "CgkIsaDA__0OEAIQHw",
        "CgkIsaDA__0OEAIQIA",
        "CgkIsaDA__0OEAIQIQ",
        "CgkIsaDA__0OEAIQJg",
        "CgkIsaDA__0OEAIQJw",
        "CgkIsaDA__0OEAIQKA",
        "CgkIsaDA__0OEAIQKQ",
        "CgkIsaDA__0OEAIQKg"
    };
    public const string achievementUnlockAll = "CgkIsaDA__0OEAIQBQ";
    public const string achievementMaxLevel = "CgkIsaDA__0OEAIQBg"; 

    public const string leaderboardMaxDistance = "CgkIsaDA__0OEAIQAQ";
    /// <summary>
    /// There are sixteen identifiers, so every index from 0 to CHAR_COUNT - 1 has a leaderboard.
    /// </summary>
    public static string[] leaderboardMaxHeros = new string[]
    {
        "CgkIsaDA__0OEAIQBw",
        "CgkIsaDA__0OEAIQCA",
        "CgkIsaDA__0OEAIQCQ",
        "CgkIsaDA__0OEAIQCg",
        "CgkIsaDA__0OEAIQCw",
        "CgkIsaDA__0OEAIQDA",
        "CgkIsaDA__0OEAIQDQ",
        "CgkIsaDA__0OEAIQDg",
        "CgkIsaDA__0OEAIQHQ",
        "CgkIsaDA__0OEAIQHg",
        "CgkIsaDA__0OEAIQIg",
        "CgkIsaDA__0OEAIQIw",
        "CgkIsaDA__0OEAIQJA",
        "CgkIsaDA__0OEAIQJQ",
        "CgkIsaDA__0OEAIQKw",
        "CgkIsaDA__0OEAIQLA"
    };

    public const string ADS_UNIT_ID1 = "YOUR_ADMOB_AD_UNIT_ID";

    public const string FLURRY_KEY = "YOUR_FLURRY_API_KEY";
    /// <summary>
    /// There are eight entries, one more than MAX_LEVEL, so indexes 0 through 7 are valid, and the
    /// first two values are 0.
    /// </summary>
    public static int[] addedSpeed = new int[] { 0, 0, 5, 10, 15, 20, 24, 28 };

    public const int FORCE_COOL = -1;

    public const int MIN_PLAY_COUNT_FOR_ADS = 5;
    public const string TAPSPACE = "market://details?id=com.lorrotia.game.tapspace";
    public const string TEMPLAR = "market://details?id=com.belmetix.knight";
    public const string MARKET_URL = "market://details?id=com.belmetix.crevicehero";

    // IAP Products
    public const string IAB_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    /// <summary>
    /// Formatting with a number, as string.Format(SKU_HERO_FORMAT, 3) giving item_char_3, gives IDs
    /// that all start with SKU_HERO_PREFIX, which separates them from SKU_NO_ADS.
    /// </summary>
    public const string SKU_HERO_FORMAT = "item_char_{0}";
    public const string SKU_HERO_PREFIX = "item_char_";
    public const string SKU_NO_ADS = "item_no_ads";
    public const string IMG = "http://belmetix.com";
    /// <summary>
    /// This must stay equal to the lengths of achievementUnlocks and leaderboardMaxHeros.
    /// </summary>
    public const int CHAR_COUNT = 16;
    public const int MAX_LEVEL = 7;

    public const string PREF_OPTION = "OPTION";
    public const string PREF_USER = "background_image1";

    public const string CHAR_JSON_PATH = "char";
    public const string MAP_PATH = "map";
    public const string GEM_PATH = "gem";
}
