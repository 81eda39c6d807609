public static class VersionConfig
{
    public const string PREFIX = "block1010_";

    public const string SCENE_MAIN_MENU_NAME = "MainMenu";
    public const string SCENE_GAME_1010_NAME = "Game1010";
    public const string SCENE_GAME_HEX_NAME = "GameHex";

    // true: the theme colours the camera background, the "background" object is hidden
    public const bool USING_COLOR_BACKGROUND = true;

    // smallest board size; the leaderboard keys below hold one key per size 7..10
    public const int DELTA_SIZE = 7;

    public static readonly string[] KEYS_LEADERBOARD_1010_CLASSIC = { "leaderboard_classic_7", "leaderboard_classic_8", "leaderboard_classic_9", "leaderboard_classic_10" };
    public static readonly string[] KEYS_LEADERBOARD_1010_ROTATE = { "leaderboard_rotate_7", "leaderboard_rotate_8", "leaderboard_rotate_9", "leaderboard_rotate_10" };
    public static readonly string[] KEYS_LEADERBOARD_1010_HARD = { "leaderboard_hard_7", "leaderboard_hard_8", "leaderboard_hard_9", "leaderboard_hard_10" };
    public static readonly string[] KEYS_LEADERBOARD_1010_BOMB = { "leaderboard_bomb_7", "leaderboard_bomb_8", "leaderboard_bomb_9", "leaderboard_bomb_10" };
    public const string KEYS_LEADERBOARD_1010_DOUBLE_CROSS = "leaderboard_double_cross";
}
