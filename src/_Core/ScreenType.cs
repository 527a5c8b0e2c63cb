/*
 * Identifies kinds of screens, as returned by GameScreen.Type.
 */
namespace _Core
{
    public enum ScreenType
    {
        CompanyLogo,
        titleScreen,
        MainMenu,
        OptionsMenu,
        OPTION,
        CONFIRM,
        ChapterSelect,
        DwCharacterSelect,
        Credits,
        Awardments,
        ChapterScreen,
        /// <summary>
        /// Each alias shares its target's value, so the two names compare equal.
        /// </summary>
        GamePause = ChapterScreen,
        creditsScreen = Credits,
    }
}
