/*
 * Holds game-wide settings, currencies, campaign progress and runtime references as static fields
 * that scripts read and write directly, without an instance. Small helpers convert between
 * strings, ints, bools and Unix time, and build a random-based integer ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalVals : MonoBehaviour
{
    //=====GAME SETTINGS, CHANGE THESE...
    public static string PlayerName = string.Empty;
    public static int UnitCapacity = 15;
    public static int CoinsFound;
    public static int ExpEarned;
    //...DON'T CHANGE THESE!
    //---GENERATED ON RUNTIME
    public static List<Skill> AllSkills = new List<Skill>();
    public static List<Sprite> allUnits_avatars = new List<Sprite>();
    public static List<Sprite> allUnits_portraits = new List<Sprite>();
    public static GameState currentGameState;
    public static inventoryMode current_inventoryMode;
    public static Enums.MissionType currentMissionType = Enums.MissionType.NONE;
    public static GameObject currentMenu;
    public static Camera mainCamera;
    public static AudioSource GAME_audio;
    /// <summary>
    /// battle_TeamUnit reads this after a confirmation popup closes, and goes ahead with a skill
    /// only when it equals 1.
    /// </summary>
    public static int ConfirmationChoice = 0;
    /// <summary>
    /// battle_TeamUnit.DoAttack adds one for each attack it launches.
    /// </summary>
    public static int teamActiveAttacks = 0;
    //---IAP
    public static int Diamonds;
    public static int StaminaRefills;
    //---COIN MANAGEMENT
    public static int Val_FusionCost = 1000;
    public static int Val_EvolutionCost = 1000;
    //---AUDIO MANAGER
    public static float MUSIC_volume = 1;
    public static bool GAME_isPaused;
    public static int Level;
    public static bool board_CheckForPops = false;
    //---CAMPAIGN DATA
    public static int game_campaign_loop = 0;
    public static int game_current_chapter = 0;
    public static int game_current_mission = 0;
    public static bool app_initialized = false;

    public static int unitID_toChange = -1;
    public static int unitID_toFuse = -1;

    public static bool FreeDiamondAvailable = false;
    public static int FreeDiamondHourlyRate = 10800;

    public static string[] FakeUsernames = new string[] { "Black Eye","Razor","the Muscle","GreatVengeance","Zedd","Celestial","ShiroiSenji","Farday","The_Joker","Xburst","SirDeeDs","The6thMessenger","Abomination666","LurkKing","CryptBandit","AliceOfMurderland","Avarize","Lol_kin","Giant_Dagger","MagmaBlaze","Forest_Beast","DarkShade","elvensword","Vicki73","Henry","straja","LightForce","Diablo3" };

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC; the long cast drops any fractional millisecond.
    /// </summary>
    public static long GetGMTInMS()
    {
        System.TimeSpan sinceEpoch =  System.DateTime.Now.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        return (long)sinceEpoch.TotalMilliseconds;
    }

    /// <summary>
    /// The epoch is built with unspecified kind, which ToLocalTime treats as UTC, so 86400 gives
    /// one day after the epoch in local time.
    /// </summary>
    public static System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Unix timestamp is seconds past epoch
        System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }

    /// <summary>
    /// Parses element by element with int.Parse, so a single non-numeric entry throws
    /// FormatException; an empty array yields an empty result.
    /// </summary>
    public static int[] stringArrToIntArr(string[] str)
    {
        int[] res = new int[str.Length];
        for (int i = 0; i < res.Length; i++)
        {
            res[i] = int.Parse(str[i]);
        }

        return res;
    }

    /// <summary>
    /// Any nonzero value, such as 2 or -1, maps to true; BoolToInt maps back only to 0 or 1.
    /// </summary>
    public static bool IntToBool(int i)
    {
        if (i == 0)
            return false;

        return true;
    }

    public static int BoolToInt(bool b)
    {
        if (b == true)
            return 1;

        return 0;
    }

    /// <summary>
    /// Treats every character as a decimal digit by subtracting 48, the code of '0': for "407" the
    /// result steps 4, 40, 407. An empty string returns 0.
    /// </summary>
    public static int IntParseFast(string value)
    {
        int result = 0;
        for (int i = 0; i < value.Length; i++)
        {
            result = 10 * result + (value[i] - 48);
        }
        return result;
    }

    /// <summary>
    /// Adds the hash codes of the system language and platform, whole seconds since the fixed epoch
    /// (Convert.ToInt32 rounds), and two random terms; int addition wraps on overflow. The
    /// System.Random bound comes from Unity's Random, and a bound of 0 makes Next return 0.
    /// </summary>
    public static int GetUniqueID()
    {
        System.Random random = new System.Random();

        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;

        int uniqueId = Application.systemLanguage.GetHashCode() + Application.platform.GetHashCode() + System.Convert.ToInt32(timestamp) + UnityEngine.Random.Range(0, 999999) + random.Next(UnityEngine.Random.Range(0,999));

        return uniqueId;
    }
}
