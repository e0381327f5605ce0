/*
 * Names the game's image and sound assets as string constants. Most images are embedded-resource
 * paths under the ZalvoTec.Resources.Images prefix. Many icons come in pairs of a normal image and
 * a pressed image. Sound entries use bare file names. One background entry is a bare key rather
 * than a path.
 */
namespace ZalvoTec
{
    /// <summary>
    /// The class declares only const members, so callers reach them through the class name without
    /// an instance. Consts also work in switch cases and attribute arguments.
    /// </summary>
    public class Sources
    {
        /// <summary>
        /// Manifest resource names replace path separators with dots, so this name points at
        /// ic_help.svg under a Resources/Images folder. Renaming or moving the file changes the
        /// name and breaks the lookup.
        /// </summary>
        public const string Help = "ZalvoTec.Resources.Images.ic_help.svg";
        /// <summary>
        /// Each constant ending in Pressed pairs with the entry above it and differs only by a
        /// _pressed file suffix.
        /// </summary>
        public const string HelpPressed = "ZalvoTec.Resources.Images.ic_help_pressed.svg";
        public const string LevelsList = "ZalvoTec.Resources.Images.ic_star.svg";
        public const string LevelsListPressed = "ZalvoTec.Resources.Images.ic_star_pressed.svg";
        public const string Settings = "ZalvoTec.Resources.Images.ic_settings.svg";
        public const string SettingsPressed = "ZalvoTec.Resources.Images.ic_settings_pressed.svg";
        public const string Play = "ZalvoTec.Resources.Images.ic_play.svg";
        public const string PlayPressed = "ZalvoTec.Resources.Images.ic_play_pressed.svg";
        /// <summary>
        /// Sound and SoundPressed are a separate icon pair from SoundOn and SoundOff further down.
        /// </summary>
        public const string Sound = "ZalvoTec.Resources.Images.ic_sound_button.svg";
        public const string SoundPressed = "ZalvoTec.Resources.Images.ic_sound_button_pressed.svg";
        public const string Level = "ZalvoTec.Resources.Images.ic_level.svg";
        public const string LevelPressed = "ZalvoTec.Resources.Images.ic_level_pressed.svg";
        /// <summary>
        /// Resource lookups match names exactly, so the letter case in these two file names must
        /// match the embedded files.
        /// </summary>
        public const string LockedLevel = "ZalvoTec.Resources.Images.ic_lockedLevel.svg";
        public const string LockedLevelPressed = "ZalvoTec.Resources.Images.ic_lockedlevel_pressed.svg";
        public const string Close = "ZalvoTec.Resources.Images.ic_close.svg";
        public const string MainPageTitle = "ZalvoTec.Resources.Images.ic_game_title.svg";
        public const string Hamster = "ZalvoTec.Resources.Images.hamster.svg";
        public const string Podium = "ZalvoTec.Resources.Images.ic_podium.svg";
        public const string MainBackground = "ZalvoTec.Resources.Images.mainBackground.svg";
        public const string RulesBackground = "ZalvoTec.Resources.Images.rulesBackground.svg";
        public const string RulesLineSeparator = "ZalvoTec.Resources.Images.rules_line.svg";
        public const string LeftArrow = "ZalvoTec.Resources.Images.ic_previous_button.svg";
        public const string LeftArrowPressed = "ZalvoTec.Resources.Images.ic_previous_button_pressed.svg";
        public const string RightArrow = "ZalvoTec.Resources.Images.ic_next_button.svg";
        public const string RightArrowPressed = "ZalvoTec.Resources.Images.ic_next_button_pressed.svg";
        public const string LevelFailedBackground = "ZalvoTec.Resources.Images.failed_textBackground.svg";
        public const string LevelFailedRetryBackground = "ZalvoTec.Resources.Images.ic_advert_retry.svg";
        public const string LevelFailedRetryPressedBackground = "ZalvoTec.Resources.Images.ic_advert_retry_pressed.svg";
        public const string RulesHamster = "ZalvoTec.Resources.Images.ic_hamster_with_swipes.svg";
        public const string RulesEnemies = "ZalvoTec.Resources.Images.rules_enemies.svg";
        /// <summary>
        /// This is the only PNG entry; the other image paths end in .svg.
        /// </summary>
        public const string RulesPictures = "ZalvoTec.Resources.Images.rules_picture.png";
        public const string BasePopUpBackground = "ZalvoTec.Resources.Images.base_popup_background.svg";
        public const string Pause = "ZalvoTec.Resources.Images.ic_pause.svg";
        public const string PausePressed = "ZalvoTec.Resources.Images.ic_pause_pressed.svg";
        /// <summary>
        /// Unlike the other images, this is a bare name with no folder prefix or extension, so it
        /// does not follow the embedded-resource path pattern of its neighbours.
        /// </summary>
        public const string FieldBackground = "fieldBackground";
        public const string PopUpHome = "ZalvoTec.Resources.Images.ic_popup_home.svg";
        public const string PopUpHomePressed = "ZalvoTec.Resources.Images.ic_popup_home_pressed.svg";
        public const string PopUpRetry = "ZalvoTec.Resources.Images.ic_popup_retry.svg";
        public const string PopUpRetryPressed = "ZalvoTec.Resources.Images.ic_popup_retry_pressed.svg";
        public const string PopUpNext = "ZalvoTec.Resources.Images.ic_popup_next.svg";
        public const string PopUpNextPressed = "ZalvoTec.Resources.Images.ic_popup_next_pressed.svg";
        public const string PopUpShare = "ZalvoTec.Resources.Images.ic_popup_share.svg";
        public const string PopUpSharePressed = "ZalvoTec.Resources.Images.ic_popup_share_pressed.svg";
        public const string PopUpScoreBackground = "ZalvoTec.Resources.Images.ic_popup_score.svg";
        public const string PopUpBestScoreBackground = "ZalvoTec.Resources.Images.ic_popup_best_score.svg";
        public const string Home = "ZalvoTec.Resources.Images.ic_home.svg";
        public const string HomePressed = "ZalvoTec.Resources.Images.ic_home_pressed.svg";
        public const string Restart = "ZalvoTec.Resources.Images.ic_restart.svg";
        public const string RestartPressed = "ZalvoTec.Resources.Images.ic_restart_pressed.svg";
        public const string FeedbackBackground = "ZalvoTec.Resources.Images.feedback_background.svg";
        public const string SendButton = "ZalvoTec.Resources.Images.send_button.svg";
        /// <summary>
        /// Sound files are named without the ZalvoTec.Resources prefix, unlike the images.
        /// </summary>
        public const string MainTheme = "main_theme.mp3";
        /// <summary>
        /// All eight sound entries are .mp3 files. The doc comment on MainTheme describes this
        /// whole group.
        /// </summary>
        public const string ButtonClickSound = "button_click.mp3";
        public const string VictorySound = "victory_sound.mp3";
        public const string DefeatSound = "defeat_sound.mp3";
        public const string CutSound = "cut_sound.mp3";
        public const string DeathSound = "death_sound.mp3";
        public const string SwipeSound = "swipe_sound.mp3";
        public const string MonsterDeathSound = "monster_death.mp3";
        /// <summary>
        /// These sound-state icons are images and keep the full resource prefix, even though they
        /// sit after the sound files. SoundOn and SoundOff each have a pressed variant.
        /// </summary>
        public const string SoundOn = "ZalvoTec.Resources.Images.ic_sound_on.svg";
        public const string SoundOnPressed = "ZalvoTec.Resources.Images.ic_sound_on_pressed.svg";
        public const string SoundOff = "ZalvoTec.Resources.Images.ic_sound_off.svg";
        public const string SoundOffPressed = "ZalvoTec.Resources.Images.ic_sound_off_pressed.svg";
    }
}
