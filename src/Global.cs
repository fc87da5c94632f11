using System.Text.RegularExpressions;

/// <summary>
/// Shared constants. Number_Array holds the powers of two from 2 to 2048, eleven entries at indexes
/// 0 to 10.
/// </summary>
public class Global
{
    // Card number array
    public static int[] Number_Array = {
		    2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048
	    };

    public static int GAME_SLOT_NORMAL = 8;
    public static int GAME_SLOT_CHALLENGE = 9;
    public static int GAME_INIT_TYPE_NEW = 0;       // 새로 게임을 시작하기
    public static int GAME_INIT_TYPE_HISTORY = 1;   // 지난 게임 히스토리에서 불러오기
    public static int GAME_INIT_TYPE_CONTINUE = 2;  // 저장한 게임에서 계속하기

    public static int NEW_CARD_DEPTH = 100;
    public static int GENERAL_CARD_DEPTH = 20;

    public static int CARD_TYPE_NEW = 0;
    public static int CARD_TYPE_GENERAL = 1;

    public static int LINE_MAX_CARD = 8;

    public static int TIME_MAX = 10;
    public static int TIME_SPARE_MAX = 40;
    public static int TIME_WEEKLY_LIMITE = 300;

    /// <summary>
    /// Values for HistoryClass.HistoryType; HistoryClass.Save always writes HISTORY_PUT.
    /// </summary>
    public static int HISTORY_DISCARD = 0;            // 카드를 새로 얻음
    public static int HISTORY_SWIP = 1;               // 스와이프
    public static int HISTORY_PUT = 2;                // 카드를 놓음

    public static int GAME_TYPE_NORMAL = 0;
    public static int GAME_TYPE_CHALLENGE = 1;

    public static int GAME_LEVEL_SPAN = 10000;
    public static int GAME_LEVEL_SCORE_FIRST = 5000;

    public static string SERVER_RESULT_FAILED = "failed";
    public static string SERVER_RESULT_SUCCESS = "success";

    public static int CARD_SPECIAL_NONE = 0;
    public static int CARD_SPECIAL_VIDEO = 1;

    public static int ADS_TYPE_WATCH_VIDEO_BTN = 0; // 동영상 보는 버튼
    public static int ADS_TYPE_VIDEO_CARD = 1;      // 동영상 보는 카드
    public static int ADS_TYPE_REWARD_WATCH_VIDEO_BTN = 2;  // 동영상 보고 보상받는 버튼
    public static int ADS_TYPE_NORMAL_WATCH_BTN = 3; // 보상 없고 동영상 보는 버튼

    public static int BINGO_TIME_MAX = 86400;   // Bingo time max is one day(24 X 3600)

    public static int REWARD_CARD_NONE = 0;
    public static int REWARD_CARD_JOKER = 1;
    public static int REWARD_CARD_BOMB = 2;
    public static int REWARD_CARD_MAGIC = 3;
    /// <summary>
    /// Indexed by the REWARD_CARD_* values, so the order must match: 0 gives Card_Random and 3
    /// gives Card_Magician.
    /// </summary>
    public static string[] REWARD_CARD_SPRITE_STRLIST = {
        "Card_Random",
        "Card_Joker",
        "Card_Bomb",
        "Card_Magician",
    };

    /// <summary>
    /// Returns the text between the first and second match of the pattern s. For example "\"abc\""
    /// split on a quote gives "abc". s is a regular expression, and target must contain it at least
    /// once or parts[1] throws.
    /// </summary>
    public static string JsonToString(string target, string s)
    {
        string[] parts = Regex.Split(target, s);
        return parts[1];
    }

} // class Global
