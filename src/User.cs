/*
 * Holds the player's lasting progress in a lazily created singleton: best distance, play count,
 * gem counts and levels for each character, ads and rating flags, and two link indices. SaveData
 * writes it to PlayerPrefs under GameConfig.PREF_USER as JSON passed through Util.xs, and LoadData
 * reverses that, so the two must keep the same keys and encoding. UpdatePlayData adds a finished
 * run from GameController to the totals, while purchase and upgrade helpers change the same
 * arrays. Until LoadData runs, a new instance reports all zeros.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class User
{

    string ADS_REMOVED = "ads_removed";
    string MAX_DISTANCE = "max_distance";
    /// <summary>
    /// Per-character keys get the index appended, so the gems of character 3 are stored under
    /// "gem_count_3".
    /// </summary>
    string GEM_COUNTS = "gem_count_";
    string CHAR_LEVELS = "char_level_";
    string PLAY_COUNT = "play_count";
    string GPS_LOGIN = "gps_login";
    string RATED = "rated";
    string LINK_IDX = "link_idx";
    string GAME_LINK_IDX = "gal_idx";

    public const int MAX_NUM_OF_CHARATERS = 16;
    public const int MAX_PLAYER_LEVEL = 7;

    bool adsRemoved;

    int totalPlayCount;

    /// <summary>
    /// Both arrays are indexed by character ID from 0 to 15; the accessors do not check the index,
    /// so an out-of-range ID throws IndexOutOfRangeException.
    /// </summary>
    int[] gemCounts = new int[MAX_NUM_OF_CHARATERS];
    public int[] playerLevels = new int[MAX_NUM_OF_CHARATERS];

    int maxDistance;

      public int gpsLoginState;

    bool rated;

    public int linkGameIdx;
    public int linkIdx;

    private static User _Instance = null;

    public static User Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new User();
            }
            return _Instance;
        }
    }

    public int GetTotalPlayCount()
    {
        return totalPlayCount;
    }

    public int GetGemCount(int id)
    {
        return gemCounts[id];
    }

    public void AddGem(int id, int count)
    {
        gemCounts[id] += count;
        // A negative count lowers the total, and the result is clamped at zero, so adding -10 to 4
        // leaves 0.
        if (gemCounts[id] < 0)
            gemCounts[id] = 0;
    }

    public bool IsAdsRemoved()
    {
        return adsRemoved;
    }

    public int GetMaxDistance()
    {
        return maxDistance;
    }

    public int GetPlayerLevel(int index)
    {
        return playerLevels[index];
    }

    public void SetPlayerLevel(int index, int level)
    {
        // A level outside 0 to MAX_PLAYER_LEVEL leaves the stored level unchanged.
        if (level > MAX_PLAYER_LEVEL || level < 0)
            return;

        playerLevels[index] = level;
    }

    public bool IsRated()
    {
        return rated;
    }
    public void SetRated(bool rated)
    {
        this.rated = rated;
    }

    public void UpdatePlayData(int addedPlayCount)
    {
        totalPlayCount += addedPlayCount;

        int distance = GameController.Instance.GetDistance();
        if (distance > maxDistance)
        {
            maxDistance = distance;
        }

        // Outside reporting happens only when those singletons exist; the totals above are updated
        // either way.
        if (ServiceAPI.Instance)
        {
            ServiceAPI.Instance.UpdateWithDistance(GameController.Instance.GetPlayerID(), distance);
        }

        if (AndroidHub.Instance)
        {
            AndroidHub.Instance.LogEvent_Result(distance.ToString(), GameController.Instance.GetPlayerID().ToString(), Map.Instance.GetMapDataID().ToString());
        }

        // The local array hides the field of the same name. The loop runs over the field's 16
        // slots, so the run's array needs at least that many entries, and each count goes through
        // AddGem's zero clamp.
        int[] gemCounts = GameController.Instance.GetGemCounts();
        for (int i = 0; i < this.gemCounts.Length; i++)
        {
            AddGem(i, gemCounts[i]);
        }
    }

    public void SaveData()
    {
        JSONNode data = JSON.Parse("{}");

        data[MAX_DISTANCE].AsInt = maxDistance;
        // Booleans are stored as 1 or 0, which matches the == 1 checks in LoadData.
        data[ADS_REMOVED].AsInt = adsRemoved ? 1 : 0;
        data[PLAY_COUNT].AsInt = totalPlayCount;
        data[GPS_LOGIN].AsInt = gpsLoginState;
        data[RATED].AsInt = rated ? 1 : 0;
        data[LINK_IDX].AsInt = linkIdx;
        data[GAME_LINK_IDX].AsInt = linkGameIdx;

        for (int i = 0; i < MAX_NUM_OF_CHARATERS; i++)
        {
            data[GEM_COUNTS + i].AsInt = gemCounts[i];
            data[CHAR_LEVELS + i].AsInt = playerLevels[i];
        }

        string serialized = data.ToString();
        // Util.xs is its own inverse, so LoadData gets the JSON back by calling it again on the
        // stored string.
        string encrypted = Util.xs(serialized);
        PlayerPrefs.SetString(GameConfig.PREF_USER, encrypted);
    }


    public void LoadData()
    {
        string loaded = PlayerPrefs.GetString(GameConfig.PREF_USER);
        // An empty preference means nothing has been saved yet, so it is parsed as an empty object
        // without decoding.
        if (loaded.Length == 0)
        {
            loaded = "{}";
        }
        else
        {
            loaded = Util.xs(loaded);
        }
        JSONNode data;
        // If the data cannot be parsed, or the parse returns null, an empty object is used
        // instead, so loading never fails and every field gets its default.
        try
        {
            data = JSON.Parse(loaded);
        }
        catch (Exception)
        {
            data = JSON.Parse("{}");
        }
        if (data == null)
        {
            Util.d("LoadData error!!!!");
            data = JSON.Parse("{}");
        }

        // In SimpleJSON a missing key reads as 0 through AsInt, which gives a new or reset profile
        // its defaults.
        maxDistance = data[MAX_DISTANCE].AsInt;
        Util.d("max distance " + maxDistance);

        totalPlayCount = data[PLAY_COUNT].AsInt;
        Util.d("play count " + totalPlayCount);

        adsRemoved = data[ADS_REMOVED].AsInt == 1 ? true : false;
        Util.d("ads removed" + adsRemoved);

        gpsLoginState = data[GPS_LOGIN].AsInt;
        Util.d("gps login" + gpsLoginState);

        rated = data[RATED].AsInt == 1 ? true : false;

        linkIdx = data[LINK_IDX].AsInt;
        linkGameIdx = data[GAME_LINK_IDX].AsInt;

        for (int i = 0; i < MAX_NUM_OF_CHARATERS; i++)
        {
            gemCounts[i] = data[GEM_COUNTS + i].AsInt;
            int playerLevel = data[CHAR_LEVELS + i].AsInt;

            // Character 0 is always at least level 1, even on an empty save. Every level is capped
            // at MAX_PLAYER_LEVEL, so a stored 9 becomes 7.
            if (i == 0 && playerLevel < 1)
                playerLevel = 1;
            if (playerLevel > MAX_PLAYER_LEVEL)
                playerLevel = MAX_PLAYER_LEVEL;

            playerLevels[i] = playerLevel;
        }
    }
    public bool IsUpgradable(int playerID)
    {

        int curLevel = playerLevels[playerID];
        PlayerData data = PlayerManager.Instance.GetDataByID(playerID);

        // A character at MAX_PLAYER_LEVEL is never upgradable, however many gems it has.
        if (curLevel == MAX_PLAYER_LEVEL)
            return false;

        // Level 0 means the character is not owned yet: it is upgradable when its cash value is at
        // least 1, and otherwise it falls through to the gem check. The gem check compares stored
        // gems with GetLevelupGems(curLevel), so 30 gems against a requirement of 25 passes.
        if (curLevel == 0)
        {
            if (data.GetCash() >= 1)
                return true;
        }

        int myGems = gemCounts[playerID];
        int requiredGems = data.GetLevelupGems(curLevel);
        if (myGems >= requiredGems)
        {
            return true;
        }

        return false;
    }

    public void ClearData()
    {
        // The order matters. Emptying the preference makes LoadData reset every field in memory to
        // its default, and SaveData then writes those defaults back in encoded form.
        PlayerPrefs.SetString(GameConfig.PREF_USER, string.Empty);
        LoadData();
        SaveData();
    }

    public void AddGems(int count)
    {
        for (int i = 0; i < MAX_NUM_OF_CHARATERS; i++)
        {
            // Unlike AddGem, this adds to every character and has no clamp at zero.
            gemCounts[i] += count;
        }
    }

    public void UnlockPlayers()
    {
        for (int i = 0; i < MAX_NUM_OF_CHARATERS; i++)
        {
            if (playerLevels[i] == 0)
            {
                playerLevels[i] = 1;
            }
        }
    }

    public void UpdateWithSku(string sku)
    {
        if (sku.Equals("item_no_ads"))
        {
            adsRemoved = true;
            GameController.Instance.UpdateWithAdsOption();
        }
        else if (sku.StartsWith("item_char_"))
        {
            // Buying any character also removes ads. The text after "item_char_" is the character
            // index, so "item_char_5" unlocks index 5 if it is locked; a non-numeric or
            // out-of-range suffix still removes ads but unlocks nothing.
            adsRemoved = true;
            GameController.Instance.UpdateWithAdsOption();

            string idx = sku.Substring("item_char_".Length);
            int charIdx;
            if (int.TryParse(idx, out charIdx))
            {
                if (charIdx < 0 || charIdx >= MAX_NUM_OF_CHARATERS)
                    return;

                if (playerLevels[charIdx] == 0)
                {
                    Util.d("UpdateWithSku " + charIdx);
                    playerLevels[charIdx] = 1;
                }
            }
        }
    }
}
