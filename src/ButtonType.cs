/// <summary>
/// What a button does when it is pressed.
/// </summary>
public enum ButtonType
{
    SELECT_SEASON,
    PROMOTION,
    PROMOTION_INTERSTITIAL,
    MENU_OPTION,
    BACK,
    CREDITS_INFO,
    ACHIEVEMENTS,
    LEADERBOARDS,
    RESET_GAME,
    YES,
    NO,
    MIRAGE_LAB_LINK,
    AD,
    GET_FULL,
    SHARE_FACEBOOK,
    SHARE_TWITTER,
    SHARE_VK,
    SLIDER,
    SKIP_LEVEL,
    BOMB_1,
    BOMB_2,
    BOMB_3
}

/// <summary>
/// The kind of a ButtonLMenu.
/// </summary>
public enum ButtonMenuType
{
    BOMB
}
