/*
 * Runs the title-menu scene as a small state machine over Menu values, with fade-to-black
 * transitions between screens. Start places the arenas in a ring and the player cubes under the
 * main camera, then builds every GUI rectangle scaled to the screen and restores saved keys,
 * colors and match settings from PlayerPrefs. Each frame, Update advances the fade, slides the
 * pop-out panels, rebuilds the layout if the window size changes and ramps the audio; OnGUI
 * captures key presses, draws the current screen and then the fade overlay. SwitchMenu only
 * records a target. Fading blackens the screen, runs MidFadeMenuSwitchActions, commits currentMenu
 * and fades back out.
 */
using UnityEngine;
using Tools;
using System.Collections.Generic;
using System.Text;

public class MenuGUI : MonoBehaviour 
{

    /// <summary>
    /// Screens the menu can be on. None is the state at scene load, so MidFadeMenuSwitchActions
    /// takes its entering-from-nothing branch; ToGame is only ever a switch target, and reaching it
    /// loads a level instead of drawing anything.
    /// </summary>
    public enum Menu
    {
        None,
        Main,
        ArenaSelection,
        PlayerSelection,
        ToGame
    }

    /// <summary>
    /// The layout is designed for 800x450, and sizes are multiplied by screen size over these
    /// values, capped at this ratio. At 1920x1080 the raw ratios 2.4 are clamped to 1.5; at 640x360
    /// both are 0.8.
    /// </summary>
    public static float MaxResolutionRatio = 1.5f;
    public static float StandardResolutionWidth = 800f;
    public static float StandardResolutionHeight = 450f;

    /// <summary>
    /// Second camera whose mode is changed alongside the main camera's MenuCamera during
    /// transitions.
    /// </summary>
    public MenuCamera SkyboxCamera;
    private MenuCamera comp_MenuCamera;
    private Transform comp_MainCamera_Transform;

    public GameObject PlayerPrefab;
    public Texture[] PowerLevel0Textures;
    /// <summary>
    /// These four arrays are indexed by color ID, not by player. Color IDs run from 0 to
    /// playerColorsTable.Length - 1, so each array needs at least that many entries.
    /// </summary>
    public Material[] PlayerStandardMaterials, PlayerTransparentMaterials, DirectionIndicatorMaterials, DirectionIndicatorTransparentMaterials;
    private GameObject[] players;
    private PlayerPresentation[] playerPresentations;
    /// <summary>
    /// Indexed by color ID, and filled in SetPlayerColor from the standard material's color when
    /// that color is first assigned; used to tint each player's color button.
    /// </summary>
    private Color[] playerColorsForGUI;
    /// <summary>
    /// Maps player index to color ID, or -1 when the player has none. SetPlayerColor keeps the
    /// assigned IDs distinct.
    /// </summary>
    private int[] playerColorsTable;

    public GameObject[] ArenaPrefabs;
    private GameObject[] arenas;
    private ArenaInfo[] arenaInformation;
    private ArenaInfo currentArenaInfo;
    /// <summary>
    /// Index into arenas and arenaInformation. It is also used as the level to load, which is
    /// currentArenaID + 1.
    /// </summary>
    private int currentArenaID;

    /// <summary>
    /// Screen size at the last layout build; CheckScreenResolution compares against it every frame.
    /// </summary>
    private int lastScreenWidth = 0, lastScreenHeight = 0;
    /// <summary>
    /// Defaults to 2 and may be replaced by the saved value. The remove button is disabled at 2,
    /// and SetPlayersActive caps the value at the arena's maximum.
    /// </summary>
    private int numberOfPlayers = 2;
    /// <summary>
    /// Player whose key is being captured while settingKey is true.
    /// </summary>
    private int currentPlayerID = -1;
    public float HowToBoxSpeed = 10f;
    private bool guiEnabled = true;
    /// <summary>
    /// Target screen of a pending transition. It starts equal to currentMenu, so no fade runs until
    /// OnSceneLoad sets currentMenu to None.
    /// </summary>
    private Menu switchingTo = Menu.Main;
    private float m_SoundLevel = 1f;

    private bool showHowToBox = false;
    private bool showAdvancedOptions = false;
    private bool showSoundSlider = false;
    private bool showCredits = false;
    /// <summary>
    /// Shows the full-screen key-test overlay on the main screen.
    /// </summary>
    private bool testKeys = false;
    /// <summary>
    /// True while waiting for a key to bind to currentPlayerID; it disables all GUI and dims the
    /// screen.
    /// </summary>
    private bool settingKey = false;

    private string s_Main_Play = "PLAY";
    private string s_Main_HowTo = "HOW TO PLAY";
    private string s_Main_Options = "TEST KEYS";
    private string s_TestKeys_Info = "CubeArena allows up to 8 players on single computer which means up to 8 keys used.\nKeyboards can block some keys when you are pressing more than 2 at the same time.\nHere you can find combination of keys wich won't affect each other.\nPress one key, then press another. If it shows up it means currently pressed keys\ndo not interfere with each other. Keep adding keys for each player that wants to participate.";
    private string s_Main_CreditsTooltip = "CREDITS";
    private string s_Main_CreditsLabel = "Game by\nAlex Sample & Sam Example\n\nMusic\nChris Placeholder - SpaceCube Arena Theme\nSample Band - Professional Workbook\n\nSounds\nSampleUser from www.freesound.org\n\nPowerup icons\nGame-icons.net\n\nParticles\nGAPH - Unity asset store publisher\n\nGUI\nSampleDesigner from graphicriver.net\n\n";
    /// <summary>
    /// Indexed by currentHowTo, which ChangeHowTo wraps against HowToImages.Length, so this needs
    /// at least as many entries as HowToImages.
    /// </summary>
    private string[] s_Main_HTB_DescriptionLabels = new string[] { 
        "When you don't press your key, your Cube rotates around itself.",
        "When you press and hold your key, Cube stops rotating and starts moving in the direction of his \"head\".",
        "After releasing your key, cube stops moving and starts rotating again, this time in direction opposite to the previous one.",
        "Hit your enemies with front of your cube and decent speed, to send them flying.", 
        "How hard you will hit your enemies depends on the power, represented by the height of the light, glowing bar.",
        "After respawn player is granted spawn protection, which shields him from being hit, but also doesn't allow him to hit others.",
        "Every destroyed enemy is worth 1 point. Beware not to fall out accidentally - you will loose 2 points!"
    };
    private string s_ArenaSelection_ToMainMenu = "BACK";
    private string s_ArenaSelection_ToPlayerSelection = "GO";
    private string s_AdvancedOptions_GameTimeLabel = "GAME TIME";
    /// <summary>
    /// Replaced with formatted text by ChangeGameTime(0) in InitializeGameSettings before the first
    /// draw.
    /// </summary>
    private string s_AdvancedOptions_GameTimeValue = "Val";
    private string s_AdvancedOptions_RespawnTimeLabel = "RESPAWN TIME";
    /// <summary>
    /// Replaced with formatted text by ChangeRespawnTime(0) in InitializeGameSettings before the
    /// first draw.
    /// </summary>
    private string s_AdvancedOptions_RespawnTimeValue = "Res Val";
    private string s_PlayerSelection_ToArenaSelection = "BACK";
    private string s_PlayerSelection_ToGame = "PLAY!";
    private string s_PlayerSelection_AddPlayer = "+1 Player";
    private string s_PlayerSelection_RemovePlayer = "-1 Player";
    private string s_PlayerSelection_PressKey = "PRESS KEY";
    private string s_PlayerSelection_KeysTooltip = "All players must have their keys mapped";
    /// <summary>
    /// Keys currently held in key-test mode, each stored as its string plus a colon; sb holds their
    /// concatenation for display.
    /// </summary>
    private List<string> keysList = new List<string>();
    private StringBuilder sb = new StringBuilder(string.Empty);

    /// <summary>
    /// Setting this also writes AudioListener.volume at once, so moving the slider takes effect
    /// without waiting for the ramp in ControlAudioSourceVolume.
    /// </summary>
    private float SoundLevel { get { return m_SoundLevel; } set { m_SoundLevel = value; AudioListener.volume = m_SoundLevel; } }

    /// <summary>
    /// The order matters. The arrays and camera references made first are needed by SpawnArenas and
    /// SpawnPlayers. Keys and colors are restored before settings are formatted. OnSceneLoad runs
    /// last because it starts the first transition.
    /// </summary>
    private void Start()
    {
        InitializeComponentsAndObjects();
        SpawnArenas();
        SpawnPlayers();
        InitializeGUIElements();
        InitializePlayerKeys();
        InitializePlayerColors();
        InitializeGameSettings();
        OnSceneLoad();
    }

    /// <summary>
    /// Key capture reads the current event before any button is drawn. The fade overlay is drawn
    /// last, so it covers everything else at the current fade alpha.
    /// </summary>
    private void OnGUI()
    {
        SettingPlayerKey();
        DrawMainGUI();
        DrawBlackScreen(storedGUIColor);
    }

    /// <summary>
    /// Fading runs first so a transition committed this frame is seen by UpdateMovingGUI.
    /// </summary>
    private void Update()
    {
        Fading();
        UpdateMovingGUI();
        CheckScreenResolution();
        ControlAudioSourceVolume();
    }

    Rect r_Main_CubeArenaLabel;
    string s_Main_CubeArea;
    Rect r_Main_PlayButton;
    Rect r_Main_HowToButton, r_Main_OptionsButton;
    Rect r_Main_Credits;
    Rect r_Main_CreditsShowButton, r_Main_CreditsHideButton, r_Main_CreditsTooltip;
    GUIContent gc_Main_CreditsTooltip;
    Rect r_Main_CreditsLabel;
    Rect r_Main_Fullscreen;
    Rect r_Main_Sound;
    Rect r_Main_SoundSlider;
    Rect r_Main_HowToBox;
    Rect r_Main_HTB_LeftButton, r_Main_HTB_RightButton, r_Main_HTB_IndexLabel, r_Main_HTB_DescriptionLabel;
    public Texture[] HowToImages;
    Rect r_Main_HTB_Image;
    public GUISkin MainMenuSkin, MenuGameNameLabelSkin, PlayerSelectionKeysSkin, PlayerSelectionPressKeySkin, AdvancedOptionsSkin, AdvancedOptionsButtonSkin, AdvancedOptionsButtonAddSkin, AdvancedOptionsButtonSubSkin, AdvancedOptionsButtonReturnSkin, MenuSoundButtonSkin, MenuSoundOffButtonSkin, MenuFullscreenButtonSkin, DownButton, CreditsSkin;
    /// <summary>
    /// Rebuilds every rectangle and font size from the current screen size. It is called from
    /// Start, after the fullscreen toggle, and whenever CheckScreenResolution sees a new size. It
    /// also puts the sliding panels back at their hidden positions, but their show flags are kept,
    /// so UpdateMovingGUI slides open panels back in.
    /// </summary>
    private void InitializeGUIElements()
    {
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;

        float resizeRatioX = Mathf.Clamp(Screen.width / StandardResolutionWidth, 0f, MaxResolutionRatio);
        float resizeRatioY = Mathf.Clamp(Screen.height / StandardResolutionHeight, 0f, MaxResolutionRatio);
        // Unclamped so the credits text and margin keep growing past the 1.5 cap on large screens.
        float unclampedResizeRatioY = Screen.height / StandardResolutionHeight;

        //Resize font
        MenuGameNameLabelSkin.label.fontSize = (int)(38f * resizeRatioY);
        MainMenuSkin.button.fontSize = (int)(18f * resizeRatioY);
        AdvancedOptionsButtonSkin.label.fontSize = MainMenuSkin.button.fontSize;
        MainMenuSkin.label.fontSize = MainMenuSkin.button.fontSize;
        PlayerSelectionKeysSkin.button.fontSize = MainMenuSkin.button.fontSize;
        PlayerSelectionPressKeySkin.label.fontSize = (int)(72f * resizeRatioY);
        AdvancedOptionsSkin.label.fontSize = (int)(35f * resizeRatioY);
        AdvancedOptionsSkin.textField.fontSize = AdvancedOptionsSkin.label.fontSize;
        AdvancedOptionsButtonAddSkin.label.fontSize = (int)(16f * resizeRatioY);
        CreditsSkin.label.fontSize = (int)(17f * unclampedResizeRatioY);
        DownButton.label.fontSize = (int)(20f * resizeRatioY);
        MenuFullscreenButtonSkin.horizontalSlider.fixedHeight = (int)(24f * resizeRatioY);
        MenuFullscreenButtonSkin.horizontalSliderThumb.fixedWidth = (int)(24f * resizeRatioX);
        MenuFullscreenButtonSkin.horizontalSliderThumb.fixedHeight = MenuFullscreenButtonSkin.horizontalSlider.fixedHeight;

        // Rich-text size tag scaled with the height ratio so the suffix shrinks with the title.
        s_Main_CubeArea = "SpaceCube Arena<size=" + (int)(9f * resizeRatioY) + "> v. 0.5</size>";

        float horizontalMargin = 10f * resizeRatioX;
        float verticalMargin = 10f * resizeRatioY;
        float size_WideButtons_Width = 155f * resizeRatioX;
        float size_Buttons_Height = 55f * resizeRatioY;
        // Vertical distance from one main button to the next: its height plus a 23-unit gap.
        float size_MainButtons_Step = 23f * resizeRatioY + size_Buttons_Height;
        float size_AddRemovePlayerButtons_Spacing = 20f * resizeRatioX;
        float size_AddRemovePlayerButtons_Width = 155f * resizeRatioX;
        float size_AddRemovePlayerButtons = size_Buttons_Height;
        float size_SmallButtons = 65f * resizeRatioX;
        float size_AdvancedOptionsPanel_Height = 160f * resizeRatioY;
        float size_AdvancedOptionsTitle_Width = Screen.width * 0.5f;
        float size_PlayerSelectionButtons_Label_Height = 50f * resizeRatioY;
        float size_AdvancedOptionsLabel_Width = 110f * resizeRatioX;
        float size_AdvancedOptionsLabel_Height = size_SmallButtons;
        float size_HowToBox_Width = 510f * resizeRatioX;
        float size_HowToBox_Height = 315f * resizeRatioY;
        float size_HTB_ArrowButtons = 45f * resizeRatioY;
        float size_HTB_DescriptionLabel_Margin = 23f * resizeRatioX;
        float size_HTB_DescriptionLabel_Height = 70f * resizeRatioY;
        float size_CreditsLabel_MarginY = 60f * unclampedResizeRatioY;

        //Main menu
        r_Main_CubeArenaLabel = new Rect(horizontalMargin, verticalMargin, 400f * resizeRatioX, 65f * resizeRatioY);
        // The three main buttons stack upward from the bottom-left corner: options at the bottom,
        // how-to above it, play above that.
        r_Main_OptionsButton = new Rect(horizontalMargin, Screen.height - verticalMargin - size_Buttons_Height, size_WideButtons_Width, size_Buttons_Height);
        r_Main_HowToButton = new Rect(horizontalMargin, r_Main_OptionsButton.y - size_MainButtons_Step, size_WideButtons_Width, size_Buttons_Height);
        r_Main_PlayButton = new Rect(horizontalMargin, r_Main_HowToButton.y - size_MainButtons_Step, size_WideButtons_Width, size_Buttons_Height);
        // The credits panel is full-screen but starts 10 units above the top edge; UpdateMovingGUI
        // slides its y toward 0 when shown.
        r_Main_Credits = new Rect(0, -Screen.height - 10f, Screen.width, Screen.height);
        r_Main_CreditsTooltip = new Rect(Screen.width * 0.5f - size_WideButtons_Width * 0.5f, size_Buttons_Height + verticalMargin, size_WideButtons_Width, size_Buttons_Height);
        // Centered and half above the top edge, so only its lower half is visible.
        r_Main_CreditsShowButton = new Rect(Screen.width * 0.5f - size_Buttons_Height * 0.5f, -size_Buttons_Height * 0.5f, size_Buttons_Height, size_Buttons_Height);
        // This rect and the next are relative to r_Main_Credits because they are drawn inside its
        // BeginGroup.
        r_Main_CreditsHideButton = new Rect(r_Main_Credits.width * 0.5f - size_HTB_ArrowButtons * 0.5f, 0, size_HTB_ArrowButtons, size_HTB_ArrowButtons);
        r_Main_CreditsLabel = new Rect(size_HTB_DescriptionLabel_Margin, size_CreditsLabel_MarginY, r_Main_Credits.width - 2 * size_HTB_DescriptionLabel_Margin, r_Main_Credits.height - size_CreditsLabel_MarginY);
        // Empty text with a tooltip, so hovering the credits button puts the tooltip text into
        // GUI.tooltip for the label drawn after it.
        gc_Main_CreditsTooltip = new GUIContent(string.Empty, s_Main_CreditsTooltip);
        r_Main_Fullscreen = new Rect(Screen.width - horizontalMargin - size_Buttons_Height, verticalMargin, size_Buttons_Height, size_Buttons_Height);
        r_Main_Sound = new Rect(Screen.width - horizontalMargin - size_Buttons_Height * 2f - size_AddRemovePlayerButtons_Spacing, verticalMargin, size_Buttons_Height, size_Buttons_Height);
        // Placed left of the sound button and vertically centered on the fullscreen button row,
        // using the slider height set above.
        r_Main_SoundSlider = new Rect(Screen.width - horizontalMargin - size_Buttons_Height * 2f - size_AddRemovePlayerButtons_Spacing * 2 - size_WideButtons_Width, verticalMargin + size_Buttons_Height * 0.5f - MenuFullscreenButtonSkin.horizontalSlider.fixedHeight * 0.5f, size_WideButtons_Width, size_Buttons_Height * 0.5f);
        // Starts just off the right edge; DrawMainGUI draws it only once x is at or left of
        // Screen.width.
        r_Main_HowToBox = new Rect(Screen.width + 2f, Screen.height - verticalMargin - size_HowToBox_Height, size_HowToBox_Width, size_HowToBox_Height);
        // The how-to rectangles below are relative to the box, since they are drawn inside its
        // group.
        r_Main_HTB_LeftButton = new Rect(size_HTB_DescriptionLabel_Margin, size_HTB_ArrowButtons, size_Buttons_Height, size_Buttons_Height);
        r_Main_HTB_RightButton = new Rect(r_Main_HowToBox.width - size_HTB_DescriptionLabel_Margin - size_Buttons_Height, size_HTB_ArrowButtons, size_Buttons_Height, size_Buttons_Height);
        r_Main_HTB_DescriptionLabel = new Rect(size_HTB_DescriptionLabel_Margin + horizontalMargin + size_Buttons_Height, size_HTB_ArrowButtons + size_Buttons_Height * 0.5f - size_HTB_DescriptionLabel_Height * 0.5f, r_Main_HowToBox.width - size_HTB_DescriptionLabel_Margin * 2f - horizontalMargin * 2f - size_Buttons_Height * 2f, size_HTB_DescriptionLabel_Height);
        // The image fills the space between the description label and the bottom margin of the
        // box.
        r_Main_HTB_Image = new Rect(size_HTB_DescriptionLabel_Margin, r_Main_HTB_DescriptionLabel.yMax + verticalMargin, r_Main_HowToBox.width - size_HTB_DescriptionLabel_Margin * 2f, r_Main_HowToBox.height - r_Main_HTB_DescriptionLabel.yMax - verticalMargin - size_HTB_ArrowButtons);

        //Arena selection
        r_ArenaSelection_ToMainMenu = new Rect(horizontalMargin, Screen.height - verticalMargin - size_AddRemovePlayerButtons, size_AddRemovePlayerButtons_Width, size_AddRemovePlayerButtons);
        r_ArenaSelection_PreviousArena = new Rect(size_HTB_DescriptionLabel_Margin, Screen.height * 0.5f - size_AddRemovePlayerButtons * 0.5f, size_AddRemovePlayerButtons, size_AddRemovePlayerButtons);
        r_ArenaSelection_NextArena = new Rect(Screen.width - size_HTB_DescriptionLabel_Margin - size_AddRemovePlayerButtons, r_ArenaSelection_PreviousArena.y, size_AddRemovePlayerButtons, size_AddRemovePlayerButtons);
        r_ArenaSelection_ToPlayerSelection = new Rect(Screen.width - horizontalMargin - size_AddRemovePlayerButtons_Width, Screen.height - verticalMargin - size_AddRemovePlayerButtons, size_AddRemovePlayerButtons_Width, size_AddRemovePlayerButtons);

        //Player selection - Advanced Options Panel
        r_AdvancedOptions_EnterButton = new Rect(Screen.width - size_SmallButtons, 0, size_SmallButtons, size_SmallButtons);
        // Starts fully above the screen and 5 units wider on each side; it slides down when the
        // advanced options are opened.
        r_AdvancedOptions_Box = new Rect(-5f, -5f - size_AdvancedOptionsPanel_Height, Screen.width + 10f, size_AdvancedOptionsPanel_Height);
        // The panel's rectangles below are relative to the box. The game-time column is centered
        // at 22% of its width and the respawn column at 78%.
        r_AdvancedOptions_ExitButton = new Rect(r_AdvancedOptions_Box.width * 0.5f - size_SmallButtons * 0.5f, r_AdvancedOptions_Box.height - size_SmallButtons - 5, size_SmallButtons, size_SmallButtons);
        r_AdvancedOptions_GameTimeLabel = new Rect((r_AdvancedOptions_Box.width * 0.22f) - size_AdvancedOptionsTitle_Width * 0.5f, r_AdvancedOptions_Box.height * 0.02f, size_AdvancedOptionsTitle_Width, size_PlayerSelectionButtons_Label_Height);
        r_AdvancedOptions_GameTimeValue = new Rect((r_AdvancedOptions_Box.width * 0.22f) - size_AdvancedOptionsLabel_Width * 0.5f, r_AdvancedOptions_GameTimeLabel.yMax + size_AdvancedOptionsLabel_Height * 0.2f, size_AdvancedOptionsLabel_Width, size_AdvancedOptionsLabel_Height);
        r_AdvancedOptions_GameTime_Sub = new Rect(r_AdvancedOptions_GameTimeValue.x - size_SmallButtons * 1.35f, r_AdvancedOptions_GameTimeValue.y, size_SmallButtons, size_SmallButtons);
        r_AdvancedOptions_GameTime_Add = new Rect(r_AdvancedOptions_GameTimeValue.xMax + size_SmallButtons * 0.35f, r_AdvancedOptions_GameTimeValue.y, size_SmallButtons, size_SmallButtons);
        r_AdvancedOptions_RespawnTimeLabel = new Rect((r_AdvancedOptions_Box.width * 0.78f) - size_AdvancedOptionsTitle_Width * 0.5f, r_AdvancedOptions_GameTimeLabel.y, size_AdvancedOptionsTitle_Width, size_PlayerSelectionButtons_Label_Height);
        r_AdvancedOptions_RespawnTimeValue = new Rect((r_AdvancedOptions_Box.width * 0.78f) - size_AdvancedOptionsLabel_Width * 0.5f, r_AdvancedOptions_GameTimeValue.y, size_AdvancedOptionsLabel_Width, size_AdvancedOptionsLabel_Height);
        r_AdvancedOptions_RespawnTime_Sub = new Rect(r_AdvancedOptions_RespawnTimeValue.x - size_SmallButtons * 1.35f, r_AdvancedOptions_GameTimeValue.y, size_SmallButtons, size_SmallButtons);
        r_AdvancedOptions_RespawnTime_Add = new Rect(r_AdvancedOptions_RespawnTimeValue.xMax + size_SmallButtons * 0.35f, r_AdvancedOptions_GameTimeValue.y, size_SmallButtons, size_SmallButtons);

        //Player selection
        r_PlayerSelection_ToArenaSelection = r_ArenaSelection_ToMainMenu;
        r_PlayerSelection_ToGame = r_ArenaSelection_ToPlayerSelection;
        r_PlayerSelection_RemovePlayer = new Rect(Screen.width * 0.5f - size_AddRemovePlayerButtons_Spacing - size_AddRemovePlayerButtons_Width, Screen.height - verticalMargin - size_AddRemovePlayerButtons, size_AddRemovePlayerButtons_Width, size_AddRemovePlayerButtons);
        r_PlayerSelection_AddPlayer = new Rect(Screen.width * 0.5f + size_AddRemovePlayerButtons_Spacing, Screen.height - verticalMargin - size_AddRemovePlayerButtons, size_AddRemovePlayerButtons_Width, size_AddRemovePlayerButtons);
        r_PlayerSelection_PressKey = new Rect(Screen.width * 0.15f, Screen.height * 0.33f, Screen.width * 0.7f, Screen.height * 0.33f);
        r_PlayerSelection_KeysMappedTooltip = new Rect(0, Screen.height - verticalMargin - size_Buttons_Height * 2, Screen.width, size_Buttons_Height);
        // Text and tooltip together, so hovering the play button exposes the "keys mapped" hint
        // through GUI.tooltip.
        gc_PlayerSelection_KeysTooltip = new GUIContent(s_PlayerSelection_ToGame, s_PlayerSelection_KeysTooltip);
        // Jagged arrays: the outer index is player count minus one, the inner index is the player.
        r_PlayerSelection_PlayerKeyButtons = new Rect[PlayerInfo.MaxAllowedPlayers][];
        r_PlayerSelection_PlayerColorButtons = new Rect[PlayerInfo.MaxAllowedPlayers][];
        InitializePlayerSelectionButtons(resizeRatioX, resizeRatioY);

        // Oversized by 10 units on every side so the overlay covers the edges fully.
        r_BlackScreen = new Rect(-10, -10, Screen.width + 20, Screen.height + 20);
    }

    Rect r_ArenaSelection_ToMainMenu;
    Rect r_ArenaSelection_ToPlayerSelection;
    Rect r_ArenaSelection_NextArena;
    Rect r_ArenaSelection_PreviousArena;
    Rect r_AdvancedOptions_EnterButton;
    Rect r_AdvancedOptions_Box;
    Rect r_AdvancedOptions_ExitButton;
    Rect r_AdvancedOptions_GameTime_Add;
    Rect r_AdvancedOptions_GameTime_Sub;
    Rect r_AdvancedOptions_GameTimeLabel;
    Rect r_AdvancedOptions_GameTimeValue;
    Rect r_AdvancedOptions_RespawnTime_Add;
    Rect r_AdvancedOptions_RespawnTime_Sub;
    Rect r_AdvancedOptions_RespawnTimeLabel;
    Rect r_AdvancedOptions_RespawnTimeValue;
    Rect r_PlayerSelection_ToArenaSelection;
    Rect r_PlayerSelection_ToGame;
    Rect r_PlayerSelection_AddPlayer;
    Rect r_PlayerSelection_RemovePlayer;
    Rect r_PlayerSelection_PressKey;
    Rect r_PlayerSelection_KeysMappedTooltip;
    GUIContent gc_PlayerSelection_KeysTooltip;
    Rect[][] r_PlayerSelection_PlayerKeyButtons;
    Rect[][] r_PlayerSelection_PlayerColorButtons;
    KeyCode[] bannedPlayerKeys;
    bool allKeysMapped = false;
    Menu currentMenu = Menu.Main;
    int currentHowTo = 0, gameTimeValue, respawnTimeValue;
    /// <summary>
    /// Immediate-mode GUI: buttons are drawn and tested in the same call, so it runs for every GUI
    /// event. GUI.enabled is set per control group from guiEnabled and the panel flags.
    /// </summary>
    void DrawMainGUI()
    {
        // GUI is disabled during transitions (guiOn false until the fade-out is far enough along)
        // and while a key is being captured.
        guiEnabled = guiOn && !settingKey ? true : false;
        GUI.enabled = guiEnabled;
        switch (currentMenu)
        {
            case Menu.None:
                break;
            case Menu.Main:


                // While the credits are shown, the main-screen controls are disabled; GUI.enabled
                // is restored before the credits panel so its hide button still works.
                GUI.enabled = guiEnabled && !showCredits;
                if (!testKeys)
                {
                    GUI.skin = MenuGameNameLabelSkin;
                    GUI.Label(r_Main_CubeArenaLabel, s_Main_CubeArea);

                    // Skin swap shows the muted icon whenever the volume is exactly zero.
                    GUI.skin = SoundLevel == 0 ? MenuSoundOffButtonSkin : MenuSoundButtonSkin;
                    if (GUI.Button(r_Main_Sound, string.Empty))
                        showSoundSlider = !showSoundSlider;
                    GUI.skin = MenuFullscreenButtonSkin;
                    if (showSoundSlider)
                        SoundLevel = GUI.HorizontalSlider(r_Main_SoundSlider, SoundLevel, 0f, 1f);
                    if (GUI.Button(r_Main_Fullscreen, string.Empty))
                    {
                        // Switches between fixed sizes: 2560x1440 fullscreen or 800x450 windowed.
                        // The layout is rebuilt at once, and CheckScreenResolution rebuilds again
                        // once Screen reports a different size.
                        if (!Screen.fullScreen) Screen.SetResolution(2560, 1440, true);
                         else Screen.SetResolution(800, 450, false);
                        InitializeGUIElements();
                    }
                }
                
                GUI.skin = MainMenuSkin;
                if (GUI.Button(r_Main_PlayButton, s_Main_Play))
                    SwitchMenu(Menu.ArenaSelection);

                if (GUI.Button(r_Main_HowToButton, s_Main_HowTo))
                    showHowToBox = !showHowToBox;
                if (GUI.Button(r_Main_OptionsButton, s_Main_Options))
                    testKeys = !testKeys;
                // Drawn only when some part of the box is on screen.
                if (r_Main_HowToBox.x <= Screen.width)
                {
                    GUI.Box(r_Main_HowToBox, string.Empty);
                    GUI.BeginGroup(r_Main_HowToBox);
                    GUI.skin = AdvancedOptionsButtonSubSkin;
                    if (GUI.Button(r_Main_HTB_LeftButton, string.Empty)) ChangeHowTo(-1);
                    GUI.skin = AdvancedOptionsButtonAddSkin;
                    if (GUI.Button(r_Main_HTB_RightButton, string.Empty)) ChangeHowTo(1);
                    GUI.Label(r_Main_HTB_DescriptionLabel, s_Main_HTB_DescriptionLabels[currentHowTo]);
                    GUI.DrawTexture(r_Main_HTB_Image, HowToImages[currentHowTo], ScaleMode.ScaleToFit);
                    GUI.EndGroup();
                }
                GUI.skin = DownButton;
                // The label below shows whatever tooltip is hovered, here the credits tooltip.
                if (GUI.Button(r_Main_CreditsShowButton, gc_Main_CreditsTooltip))
                    showCredits = true;
                        GUI.Label(r_Main_CreditsTooltip, GUI.tooltip);
                GUI.enabled = guiEnabled;
                // Drawn only while part of the panel is below the top edge.
                if (r_Main_Credits.yMax > 0f)
                {
                    GUI.skin = MainMenuSkin;
                    GUI.Box(r_Main_Credits, string.Empty);
                    GUI.BeginGroup(r_Main_Credits);
                    GUI.skin = CreditsSkin;
                    GUI.Label(r_Main_CreditsLabel, s_Main_CreditsLabel);
                    GUI.skin = AdvancedOptionsButtonReturnSkin;
                    if (GUI.Button(r_Main_CreditsHideButton, string.Empty))
                        showCredits = false;
                    GUI.EndGroup();
                }

                // Key-test overlay: pressed keys are added from KeyDown events and removed on
                // KeyUp, and the display string is rebuilt after each change. Pressing A, then S,
                // then releasing A would show A's entry, then both, then only S's.
                if (testKeys)
                {
                    DrawBlackScreen(pressKeyBlackScreen);

                    // Return or Escape leaves key-test mode.
                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
                        testKeys = false;

                    // The Contains check keeps a key from being listed twice when KeyDown repeats
                    // while it is held.
                    if (Event.current.type == EventType.KeyDown)
                        if (Event.current.keyCode != KeyCode.None)
                            if (!keysList.Contains(PlayerInfo.KeyCodeToString(Event.current.keyCode) + ":"))
                            {
                                keysList.Add(PlayerInfo.KeyCodeToString(Event.current.keyCode) + ":");                                
                                sb = new StringBuilder(string.Empty);
                                foreach (string key in keysList)
                                    sb.Append(key);
                            }
                    if (Event.current.type == EventType.KeyUp)
                        if (Event.current.keyCode != KeyCode.None)
                        {
                            if (keysList.Contains(PlayerInfo.KeyCodeToString(Event.current.keyCode) + ":"))
                                keysList.Remove(PlayerInfo.KeyCodeToString(Event.current.keyCode) + ":");
                            sb = new StringBuilder(string.Empty);
                            foreach (string key in keysList)
                                sb.Append(key);
                        }


                    // Both labels use the full-screen rectangle; the skins decide where each text
                    // sits within it.
                    GUI.skin = PlayerSelectionPressKeySkin;
                    GUI.Label(r_BlackScreen, sb.ToString());
                    GUI.skin = AdvancedOptionsButtonSkin;
                    GUI.Label(r_BlackScreen, s_TestKeys_Info);
                }

                break;
            case Menu.ArenaSelection:

                GUI.skin = MainMenuSkin;
                if (GUI.Button(r_ArenaSelection_ToMainMenu, s_ArenaSelection_ToMainMenu))
                    SwitchMenu(Menu.Main);
                if (GUI.Button(r_ArenaSelection_ToPlayerSelection, s_ArenaSelection_ToPlayerSelection))
                    SwitchMenu(Menu.PlayerSelection);

                //Prepare "Arrow" buttons
                GUI.skin = AdvancedOptionsButtonSubSkin;
                if (GUI.Button(r_ArenaSelection_PreviousArena, string.Empty))
                    PreviousArena();
                GUI.skin = AdvancedOptionsButtonAddSkin;
                if (GUI.Button(r_ArenaSelection_NextArena, string.Empty))
                    NextArena();
                break;
            case Menu.PlayerSelection:

                GUI.skin = MainMenuSkin;
                if (GUI.Button(r_PlayerSelection_ToArenaSelection, s_PlayerSelection_ToArenaSelection))
                    SwitchMenu(Menu.ArenaSelection);
                // Adding is allowed only below the selected arena's player limit; removing (next
                // check) only above two players.
                GUI.enabled =  (guiEnabled && !showAdvancedOptions && numberOfPlayers < currentArenaInfo.MaxNumberOfPlayers) ? true : false ;
                if (GUI.Button(r_PlayerSelection_AddPlayer, s_PlayerSelection_AddPlayer))
                    AddPlayer();
                GUI.enabled = (guiEnabled && !showAdvancedOptions && numberOfPlayers > 2) ? true : false;
                if (GUI.Button(r_PlayerSelection_RemovePlayer, s_PlayerSelection_RemovePlayer))
                    RemovePlayer();

                // Play is enabled only when every active player has a key, as computed by
                // CheckIfAllKeysAreMapped.
                GUI.enabled = (guiEnabled && allKeysMapped) ? true : false;
                if (GUI.Button(r_PlayerSelection_ToGame, gc_PlayerSelection_KeysTooltip))
                    SwitchMenu(Menu.ToGame);
                GUI.enabled = guiEnabled;
                if (!allKeysMapped)
                    GUI.Label(r_PlayerSelection_KeysMappedTooltip, GUI.tooltip);

                //PLAYER KEYS AND COLORS USE SKINS

                GUI.skin = PlayerSelectionKeysSkin;
                GUI.enabled =  (guiEnabled && !showAdvancedOptions) ? true : false ;
                for (int i = 0; i < numberOfPlayers; i++)
                {
                    
                    // Selects the layout for the current player count. Clicking a key button
                    // starts key capture for that player.
                    if (GUI.Button(r_PlayerSelection_PlayerKeyButtons[numberOfPlayers - 1][i], PlayerInfo.GetPlayerKeyString(i)))
                    {
                        currentPlayerID = i;
                        settingKey = true;
                    }

                    // The color button is tinted with the player's color; GUI.color is saved and
                    // restored so the tint doesn't leak to later controls. Active players get a
                    // color ID from SetPlayersActive or AddPlayer before this draws.
                    Color guiColor = GUI.color;
                    GUI.color = playerColorsForGUI[playerColorsTable[i]];
                    // Clicking moves the player to the next free color (see SetPlayerColor).
                    if (GUI.Button(r_PlayerSelection_PlayerColorButtons[numberOfPlayers - 1][i], string.Empty))
                        SetPlayerColor(i);
                    GUI.color = guiColor;
                    
                }
                GUI.skin = MainMenuSkin;
                


                GUI.skin = AdvancedOptionsButtonSkin;
                GUI.enabled = (guiEnabled && !showAdvancedOptions) ? true : false;
                if (GUI.Button(r_AdvancedOptions_EnterButton, string.Empty))
                    showAdvancedOptions = true;
                GUI.enabled = guiEnabled;
                // The box is drawn only while some part of it is on screen.
                if (r_AdvancedOptions_Box.y >= (-r_AdvancedOptions_Box.height))
                    GUI.Box(r_AdvancedOptions_Box, string.Empty);
                GUI.skin = AdvancedOptionsSkin;
                // Controls inside the panel respond only while it is open.
                GUI.enabled = (guiEnabled && showAdvancedOptions) ? true : false;

                GUI.BeginGroup(r_AdvancedOptions_Box);
                GUI.Label(r_AdvancedOptions_GameTimeLabel, s_AdvancedOptions_GameTimeLabel);
                GUI.Label(r_AdvancedOptions_GameTimeValue, s_AdvancedOptions_GameTimeValue);
                GUI.Label(r_AdvancedOptions_RespawnTimeLabel, s_AdvancedOptions_RespawnTimeLabel);
                GUI.Label(r_AdvancedOptions_RespawnTimeValue, s_AdvancedOptions_RespawnTimeValue);
                GUI.skin = AdvancedOptionsButtonReturnSkin;
                if (GUI.Button(r_AdvancedOptions_ExitButton, string.Empty))
                    showAdvancedOptions = false;
                GUI.skin = AdvancedOptionsButtonAddSkin;
                if (GUI.Button(r_AdvancedOptions_GameTime_Add, string.Empty))
                    ChangeGameTime(1);
                if (GUI.Button(r_AdvancedOptions_RespawnTime_Add, string.Empty))
                    ChangeRespawnTime(1);
                GUI.skin = AdvancedOptionsButtonSubSkin;
                if (GUI.Button(r_AdvancedOptions_GameTime_Sub, string.Empty))
                    ChangeGameTime(-1);
                if (GUI.Button(r_AdvancedOptions_RespawnTime_Sub, string.Empty))
                    ChangeRespawnTime(-1);
                GUI.EndGroup();
                GUI.enabled = guiEnabled;

                // Dims the screen and prompts while SettingPlayerKey waits for a key.
                if (settingKey)
                {
                    DrawBlackScreen(pressKeyBlackScreen);
                    GUI.skin = PlayerSelectionPressKeySkin;
                    GUI.Label(r_PlayerSelection_PressKey, s_PlayerSelection_PressKey);                    
                }

                break;
        }
    }

    /// <summary>
    /// Slides panels with Mathf.Lerp at factor HowToBoxSpeed * deltaTime, so each frame covers a
    /// fixed fraction of the remaining distance (about 1/6 at speed 10 and 60 fps). The thresholds
    /// sit about one unit short of each target, so the easing stops there. Only the current
    /// screen's panels move.
    /// </summary>
    void UpdateMovingGUI()
    {
        switch (currentMenu)
        {
            case Menu.Main:
                // The box moves toward 20 units from the right edge and stops within one unit of
                // it. When hidden it moves toward Screen.width + 10 and stops past Screen.width +
                // 9, beyond the draw check in DrawMainGUI.
                if (showHowToBox && r_Main_HowToBox.x >= Screen.width - r_Main_HowToBox.width - 19f)
                {
                    r_Main_HowToBox.x = Mathf.Lerp(r_Main_HowToBox.x, Screen.width - r_Main_HowToBox.width - 20f, HowToBoxSpeed * Time.deltaTime);
                }
                else if (!showHowToBox && r_Main_HowToBox.x <= Screen.width + 9f)
                {
                    r_Main_HowToBox.x = Mathf.Lerp(r_Main_HowToBox.x, Screen.width + 10f, HowToBoxSpeed * Time.deltaTime);
                }

                // The credits panel moves toward y = 0 when shown and back toward its start, 10
                // units above the screen, when hidden.
                if (showCredits && r_Main_Credits.y < 0)
                {
                    r_Main_Credits.y = Mathf.Lerp(r_Main_Credits.y, 0f, HowToBoxSpeed * Time.deltaTime);
                }
                else if (!showCredits && r_Main_Credits.y > (-Screen.height - 10f))
                {
                    r_Main_Credits.y = Mathf.Lerp(r_Main_Credits.y, -Screen.height - 10f, HowToBoxSpeed * Time.deltaTime);
                }
                break;
            case Menu.PlayerSelection:
                // The advanced options box moves toward y = -5 when open, and when closed toward
                // one unit beyond its hidden position of -5 minus its height.
                if (showAdvancedOptions && r_AdvancedOptions_Box.y <= -6f)
                {
                    r_AdvancedOptions_Box.y = Mathf.Lerp(r_AdvancedOptions_Box.y, -5f, HowToBoxSpeed * Time.deltaTime);
                }
                else if (!showAdvancedOptions && r_AdvancedOptions_Box.y >= (-5f - r_AdvancedOptions_Box.height))
                {
                    r_AdvancedOptions_Box.y = Mathf.Lerp(r_AdvancedOptions_Box.y, -6f - r_AdvancedOptions_Box.height, HowToBoxSpeed * Time.deltaTime);
                }
                break;
        }
    }

    /// <summary>
    /// Compares with the size recorded at the last layout build; InitializeGUIElements updates that
    /// record.
    /// </summary>
    void CheckScreenResolution()
    {
        if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
        {
            InitializeGUIElements();
        }
    }

    /// <summary>
    /// Increments first, so the cube at index numberOfPlayers - 1 is the new player. That player
    /// gets a color, and its key may be unmapped, which disables Play.
    /// </summary>
    void AddPlayer()
    {
        numberOfPlayers++;
        players[numberOfPlayers - 1].SetActive(true);
        SetPlayerPresentationTargetPositions();
        SetPlayerColor(numberOfPlayers - 1);
        CheckIfAllKeysAreMapped();
    }

    /// <summary>
    /// Hides the last cube and moves it back in front of the camera. Calling SetPlayerColor with an
    /// index equal to the new count releases that player's color ID to -1 so others can take it.
    /// </summary>
    void RemovePlayer()
    {
        numberOfPlayers--;
        players[numberOfPlayers].SetActive(false);
        players[numberOfPlayers].transform.position = comp_MainCamera_Transform.position + comp_MainCamera_Transform.forward;
        SetPlayerPresentationTargetPositions();
        SetPlayerColor(numberOfPlayers);
        CheckIfAllKeysAreMapped();
    }

    /// <summary>
    /// All eight player objects are created once under the main camera and kept inactive. Adding
    /// and removing players only toggles them.
    /// </summary>
    void SpawnPlayers()
    {
        // Each cube starts one unit in front of the camera and is parented to it, so it moves with
        // the camera.
        for (int i = 0; i < PlayerInfo.MaxAllowedPlayers; i++)
        {
            players[i] = (GameObject)Instantiate(PlayerPrefab, comp_MainCamera_Transform.position + comp_MainCamera_Transform.forward, Quaternion.identity);
            players[i].transform.parent = comp_MainCamera_Transform;
            // The PlayerPresentation is cached for the layout calls; SetPosition is called here
            // with a count of 1 and index 0, the same argument pattern used elsewhere.
            playerPresentations[i] = players[i].GetComponent<PlayerPresentation>();
            playerPresentations[i].SetPosition(1, 0);
            players[i].name = "Player" + i;
            players[i].SetActive(false);
        }
    }

    /// <summary>
    /// Activation caps the player count at the arena's limit first (a saved 6 with a 4-player arena
    /// becomes 4), then positions, shows and colors each player. Deactivation hides the active
    /// cubes and clears every color assignment, so the next activation reassigns colors starting
    /// from the saved preferences.
    /// </summary>
    void SetPlayersActive(bool active)
    {
        if (active)
        {
            if (numberOfPlayers > currentArenaInfo.MaxNumberOfPlayers)
                numberOfPlayers = currentArenaInfo.MaxNumberOfPlayers;

            for (int i = 0; i < numberOfPlayers; i++)
            {
                playerPresentations[i].SetPosition(numberOfPlayers, i);
                players[i].SetActive(true);
                SetPlayerColor(i);
            }
        }
        else
        {
            for (int i = 0; i < numberOfPlayers; i++)
                players[i].SetActive(false);

            for (int i = 0; i < PlayerInfo.MaxAllowedPlayers; i++)
                playerColorsTable[i] = -1;
        }
    }

    /// <summary>
    /// Gives an active player a color ID not used by any other player. On the first pass it tries
    /// the ID saved under "Color_P" + playerID; if that ID is taken, even by this player, it steps
    /// upward from the current ID, wrapping at the table length, until it finds a free one. The
    /// loop ends without change once it wraps back to the player's own ID. Example: player 0 holds
    /// 2, player 1 has none and saved 2; 2 is taken, so player 1 tries 0, finds it free and gets
    /// it.
    /// </summary>
    void SetPlayerColor(int playerID)
    {
        // Indexes at or above the active count only release their color.
        if (playerID >= numberOfPlayers)
        {
            playerColorsTable[playerID] = -1;
            return;
        }

        int currentColorID = playerColorsTable[playerID];

        

        int id_from_savefile = -1;
        bool hasSavedColorInt = PlayerPrefs.HasKey("Color_P" + playerID);
        if (hasSavedColorInt)
        {
            id_from_savefile = PlayerPrefs.GetInt("Color_P" + playerID);
            // A saved -1 is treated as no saved color.
            if (id_from_savefile == -1) hasSavedColorInt = false;
        }

        bool settingColor;
        do
        {
            settingColor = false;

            //Check table from save
            if (currentColorID == playerColorsTable[playerID] && hasSavedColorInt)
            {
                settingColor = true;
                //Check if unique
                for (int i = 0; i < playerColorsTable.Length; i++)
                    if (playerColorsTable[i] == id_from_savefile)
                    {
                        settingColor = false;
                        break;
                    }
                if (settingColor)
                    playerColorsTable[playerID] = id_from_savefile;
            }

            if (!settingColor)
            {
                currentColorID++;
                if (currentColorID >= playerColorsTable.Length)
                    currentColorID = 0;


                //Check if unique
                settingColor = true;

                for (int i = 0; i < playerColorsTable.Length; i++)
                    if (playerColorsTable[i] == currentColorID)
                    {
                        settingColor = false;
                        break;
                    }

                if (settingColor)
                    playerColorsTable[playerID] = currentColorID;
            }

            if (settingColor)
            {
                currentColorID = playerColorsTable[playerID];
                
                // Changes the shared material asset itself, so every renderer using that material
                // sees the texture.
                PlayerStandardMaterials[currentColorID].SetTexture("_MainTex", PowerLevel0Textures[currentColorID]);

                players[playerID].GetComponent<MeshRenderer>().sharedMaterial = PlayerStandardMaterials[currentColorID];
                // Requires a child object named "DirectionIndicator" with a MeshRenderer on the
                // player prefab.
                players[playerID].transform.FindChild("DirectionIndicator").GetComponent<MeshRenderer>().sharedMaterial = DirectionIndicatorMaterials[currentColorID];
                
                playerColorsForGUI[currentColorID] = PlayerStandardMaterials[currentColorID].color;

                // Saves the choice so the next activation tries this color first.
                PlayerPrefs.SetInt("Color_P" + playerID, playerColorsTable[playerID]);
                
                return;
            }
        } while (currentColorID != playerColorsTable[playerID]);
    }

    /// <summary>
    /// Re-lays out every active player for the current count after an add or remove.
    /// </summary>
    void SetPlayerPresentationTargetPositions()
    {
        for (int i = 0; i < numberOfPlayers; i++)
        {
            playerPresentations[i].SetPosition(numberOfPlayers, i);
        }
    }

    /// <summary>
    /// Builds per-player arrays, in player order, of the four material variants chosen by each
    /// player's color ID, and hands them to InterSceneOptions. All active players must have a color
    /// ID.
    /// </summary>
    void PassPlayerMaterials()
    {
        Material[] playerMaterials = new Material[numberOfPlayers];
        Material[] playerTransparentMaterials = new Material[numberOfPlayers];
        Material[] directionMaterials = new Material[numberOfPlayers];
        Material[] directionTransparentMaterials = new Material[numberOfPlayers];

        for (int i = 0; i < numberOfPlayers; i++)
        {
            playerMaterials[i] = PlayerStandardMaterials[playerColorsTable[i]];
            playerTransparentMaterials[i] = PlayerTransparentMaterials[playerColorsTable[i]];
            directionMaterials[i] = DirectionIndicatorMaterials[playerColorsTable[i]];
            directionTransparentMaterials[i] = DirectionIndicatorTransparentMaterials[playerColorsTable[i]];
        }

        InterSceneOptions.PassPlayerMaterials(playerMaterials, playerTransparentMaterials, directionMaterials, directionTransparentMaterials);
    }

    /// <summary>
    /// Wraps around: with 3 arenas, next from 2 goes to 0.
    /// </summary>
    void NextArena()
    {
        if (currentArenaID + 1 >= arenas.Length)
            currentArenaID = 0;
        else currentArenaID++;

        comp_MenuCamera.SetTargetArena(currentArenaID, arenas[currentArenaID].transform.position);
    }

    /// <summary>
    /// Wraps around: with 3 arenas, previous from 0 goes to 2.
    /// </summary>
    void PreviousArena()
    {
        if (currentArenaID - 1 < 0)
            currentArenaID = arenas.Length - 1;
        else currentArenaID--;

        comp_MenuCamera.SetTargetArena(currentArenaID, arenas[currentArenaID].transform.position);
    }

    /// <summary>
    /// Places the arenas evenly on a circle around the origin, each facing the center and starting
    /// inactive. The camera receives, for each arena, a point 4 units further in than it along the
    /// same direction and a yaw equal to its angle. Each prefab needs an ArenaInfo component, whose
    /// Name names the instance.
    /// </summary>
    void SpawnArenas()
    {
        arenas = new GameObject[ArenaPrefabs.Length];
        arenaInformation = new ArenaInfo[ArenaPrefabs.Length];
        Vector3[] arenaPositions = new Vector3[ArenaPrefabs.Length];
        Vector3[] arenaAngles = new Vector3[ArenaPrefabs.Length];

        // Radius n * 4 / π gives a circumference of 8n, so 8 units of arc per arena. With 4 arenas
        // the radius is about 5.09 and the inner point's radius about 1.09.
        float rowSize = ArenaPrefabs.Length * 4f / Mathf.PI;

        float distanceToInner = rowSize - 4;

        for (int i = 0; i < ArenaPrefabs.Length; i++)
        {
            // Arena i sits at angle 2πi/n; Sin for x and Cos for z put arena 0 on the +z axis.
            float angle = i * 2 * Mathf.PI / ArenaPrefabs.Length;

            Vector3 arenaPos = new Vector3(Mathf.Sin(angle) * rowSize, 0, Mathf.Cos(angle) * rowSize);
            Vector3 arenaPos_Inner = new Vector3(Mathf.Sin(angle) * distanceToInner, 0, Mathf.Cos(angle) * distanceToInner);

            arenas[i] = (GameObject)Instantiate(ArenaPrefabs[i], arenaPos, Quaternion.identity);
            arenas[i].transform.LookAt(Vector3.zero);
            arenas[i].transform.Rotate(0, 0, 0, Space.Self);
            arenas[i].SetActive(false);

            arenaInformation[i] = arenas[i].GetComponent<ArenaInfo>();
            arenas[i].name = arenaInformation[i].Name;

            arenaPositions[i] = arenaPos_Inner;
            // Yaw in degrees for the camera at this arena, taken from the same angle as its
            // position.
            arenaAngles[i] = new Vector3(0, angle * Mathf.Rad2Deg, 0);
        }

        comp_MenuCamera.SetupArenaSelectionModePositionsAndAngles(arenaPositions, arenaAngles);

    }

    void SetArenasActive(bool active)
    {
        for (int i = 0; i < arenas.Length; i++)
        {
            arenas[i].SetActive(active);
        }
    }

    /// <summary>
    /// Caches the selected arena's info; the player limit in SetPlayersActive and the add button
    /// read it.
    /// </summary>
    void GetArenaInfo()
    {
        currentArenaInfo = arenaInformation[currentArenaID];
    }

    /// <summary>
    /// Records the target, closes all pop-out panels and disables the GUI; Fading starts the fade
    /// because switchingTo now differs from currentMenu. Only the camera motion for leaving the
    /// current screen starts here, and everything else waits for MidFadeMenuSwitchActions.
    /// </summary>
    void SwitchMenu(Menu switchTo)
    {
        switchingTo = switchTo;
        showHowToBox = false;
        showAdvancedOptions = false;
        showSoundSlider = false;
        guiOn = false;

        switch (currentMenu)
        {
            case Menu.None:
                break;
            case Menu.Main:
                SkyboxCamera.SetCameraMode(MenuCamera.Mode.Twist);
                break;
            case Menu.ArenaSelection:
                switch (switchingTo)
                {
                    case Menu.Main:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Twist);
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.LookUp);
                        break;
                    case Menu.PlayerSelection:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Twist);
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.MoveTowardArena);
                        break;
                }
                break;
            case Menu.PlayerSelection:
                switch (switchingTo)
                {
                    case Menu.ArenaSelection:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Twist);
                        break;
                    case Menu.ToGame:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Twist);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Runs once the screen is fully black, while currentMenu still names the screen being left,
    /// and sets up cameras, arenas and players for switchingTo. The None branch covers scene entry.
    /// </summary>
    void MidFadeMenuSwitchActions()
    {
        switch (currentMenu)
        {
            case Menu.None:
                switch (switchingTo)
                {
                    case Menu.Main:
                        break;
                    case Menu.ArenaSelection:
                        SkyboxCamera.RandomizeAnglesAndRotationSpeed();
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                        comp_MenuCamera.RandomizeAnglesAndRotationSpeed();
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.ArenaSelection);
                        comp_MenuCamera.SetTargetArena(currentArenaID, arenas[currentArenaID].transform.position);
                        SetArenasActive(true);
                        break;
                    case Menu.PlayerSelection:
                        SkyboxCamera.RandomizeAnglesAndRotationSpeed();
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.None);
                        // The camera returns to the origin for the player lineup. SetPlayersActive
                        // runs before the key check because it may lower the player count.
                        comp_MainCamera_Transform.position = Vector3.zero;
                        GetArenaInfo();
                        SetPlayersActive(true);
                        SetArenasActive(false);
                        CheckIfAllKeysAreMapped();
                        break;
                }
                break;
            // Only arena selection is reachable from the main screen, so this branch has no inner
            // switch on the target.
            case Menu.Main:
                SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                comp_MenuCamera.RandomizeAnglesAndRotationSpeed();
                comp_MenuCamera.SetCameraMode(MenuCamera.Mode.ArenaSelection);
                comp_MenuCamera.SetTargetArena(currentArenaID, arenas[currentArenaID].transform.position);
                SetArenasActive(true);
                break;
            case Menu.ArenaSelection:
                switch (switchingTo)
                {
                    case Menu.Main:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                        comp_MenuCamera.RandomizeAnglesAndRotationSpeed();
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.None);
                        SetArenasActive(false);
                        break;
                    case Menu.PlayerSelection:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                        comp_MenuCamera.RandomizeAnglesAndRotationSpeed();
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.None);
                        comp_MainCamera_Transform.position = Vector3.zero;
                        GetArenaInfo();
                        SetPlayersActive(true);
                        SetArenasActive(false);
                        CheckIfAllKeysAreMapped();
                        break;
                }
                break;
            case Menu.PlayerSelection:
                switch (switchingTo)
                {
                    case Menu.ArenaSelection:
                        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
                        comp_MenuCamera.RandomizeAnglesAndRotationSpeed();
                        comp_MenuCamera.SetCameraMode(MenuCamera.Mode.ArenaSelection);
                        comp_MenuCamera.SetTargetArena(currentArenaID, arenas[currentArenaID].transform.position);
                        SetPlayersActive(false);
                        SetArenasActive(true);
                        break;
                    case Menu.ToGame:
                        // Settings and materials are handed over before the load. Level
                        // currentArenaID + 1 is loaded, so arena i's scene is expected at that
                        // build index.
                        OnLoadLevel();
                        Application.LoadLevel(currentArenaID + 1);
                        break;
                }

                break;
        }
    }
    
    /// <summary>
    /// Lerp factor per second for the overlay alpha.
    /// </summary>
    public float FadeSpeed = 0.1f;
    /// <summary>
    /// Seconds the screen stays black between the end of the fade-in and the start of the fade-out.
    /// </summary>
    public float BlackScreenTime = 0.5f;
    bool fadeOut, fadeIn, blackScreenOn;
    bool guiOn = true;
    /// <summary>
    /// Overlay color, black; only its alpha is animated by Fading.
    /// </summary>
    private Color storedGUIColor = Color.clear;
    /// <summary>
    /// Partial dim used behind the key-test and key-capture prompts.
    /// </summary>
    Color pressKeyBlackScreen = new Color(0, 0, 0, 0.68f);
    /// <summary>
    /// While a switch is pending, fadeIn is re-asserted every frame. The alpha is lerped toward
    /// 1.01 and later -0.01, just past 1 and 0, so it actually reaches the thresholds rather than
    /// only approaching them. When it reaches 1 the mid-fade actions run, the new screen is
    /// committed and the fade-out is scheduled. During the fade-out the GUI comes back once the
    /// alpha falls to 0.7, before the overlay is gone.
    /// </summary>
    void Fading()
    {
        //Fading/Transitions/etc.
        if (switchingTo != currentMenu)
        {
            blackScreenOn = true;
            fadeIn = true;
            fadeOut = false;
        }

        if (fadeIn)
        {
            storedGUIColor.a = Mathf.Lerp(storedGUIColor.a, 1.01f, FadeSpeed * Time.deltaTime);
            if (storedGUIColor.a >= 1f)
            {
                MidFadeMenuSwitchActions();
                fadeIn = false;
                currentMenu = switchingTo;
                // Invoke calls the method by name, so renaming StartFadeOut would silently stop
                // the fade-out.
                Invoke("StartFadeOut", BlackScreenTime);
            }
        }
        else if (fadeOut)
        {
            storedGUIColor.a = Mathf.Lerp(storedGUIColor.a, -0.01f, FadeSpeed * Time.deltaTime);
            if (storedGUIColor.a <= 0f)
            {
                fadeOut = false;
                blackScreenOn = false;
                guiOn = true;
            }
            else if (!guiOn)
            {
                if (storedGUIColor.a <= 0.7f) guiOn = true;
            }

        }
    }

    /// <summary>
    /// Called by Invoke from Fading after BlackScreenTime seconds.
    /// </summary>
    void StartFadeOut()
    {
        fadeOut = true;
    }

    public Texture2D BlackScreenTexture;
    Rect r_BlackScreen;

    /// <summary>
    /// Draws the black texture tinted with the given color only during a transition or a key
    /// overlay. OnGUI calls it with the fade color, and the menus call it with the dim color.
    /// </summary>
    void DrawBlackScreen(Color guiColor)
    {
        if (blackScreenOn || testKeys || settingKey)
        {
            Color lastColor = GUI.color;
            GUI.color = guiColor;
            GUI.DrawTexture(r_BlackScreen, BlackScreenTexture, ScaleMode.ScaleAndCrop);
            GUI.color = lastColor;
        }
    }

    /// <summary>
    /// Waits for a key or mouse press while capturing. Escape or Return cancels. A banned key,
    /// including None, is ignored and capture continues. Any other key is taken from whichever
    /// other player holds it, so keys stay unique. The mapped state is rechecked after each press.
    /// </summary>
    void SettingPlayerKey()
    {
        if (settingKey)
        {
            if (Event.current.type == EventType.KeyDown || Event.current.type == EventType.MouseDown)
            {
                if (Event.current.type == EventType.MouseDown)
                    Debug.Log(Event.current.button);

                KeyCode newPlayerKey = Event.current.keyCode;
                bool allowedKey = true;
                

                for (int i = 0; i < bannedPlayerKeys.Length; i++)
                {
                    if (newPlayerKey == bannedPlayerKeys[i])
                    {
                        allowedKey = false;
                        break;
                    }
                }

                if (newPlayerKey == KeyCode.Escape || newPlayerKey == KeyCode.Return)
                    settingKey = false;
                else if (allowedKey)
                {
                    for (int i = 0; i < PlayerInfo.MaxAllowedPlayers; i++)
                    {
                        if (PlayerInfo.GetPlayerKey(i) == newPlayerKey && i != currentPlayerID)
                            PlayerInfo.SetPlayerKey(i, KeyCode.None);
                    }
                    PlayerInfo.SetPlayerKey(currentPlayerID, newPlayerKey);
                    settingKey = false;

                }
                CheckIfAllKeysAreMapped();
            }
        }
    }

    /// <summary>
    /// Only active players count. Keys are written to PlayerPrefs as integer strings, and only when
    /// every active player has one; InitializePlayerKeys reads them back in that form.
    /// </summary>
    void CheckIfAllKeysAreMapped()
    {
        for (int i = 0; i < numberOfPlayers; i++)
        {
            if (PlayerInfo.GetPlayerKey(i) == KeyCode.None)
            {
                allKeysMapped = false;
                return;
            }
        }

        allKeysMapped = true;

        for (int i = 0; i < numberOfPlayers; i++)
            PlayerPrefs.SetString("Key_P" + i, ((int)PlayerInfo.GetPlayerKey(i)).ToString());
    }

    /// <summary>
    /// Moves the game time in 15-second steps between 15 and 120. A delta of 0 only saves and
    /// reformats. The text is minutes and zero-padded seconds: 75 becomes "1:15", 120 becomes
    /// "2:00".
    /// </summary>
    void ChangeGameTime(int info)
    {
        switch (info)
        {
            case -1:
                if (gameTimeValue > 15) gameTimeValue -= 15;
                break;
            case 1:
                if(gameTimeValue < 120) gameTimeValue += 15;
                break;
        }

        PlayerPrefs.SetInt("GameTime", gameTimeValue);

        s_AdvancedOptions_GameTimeValue = string.Format("{0}:{1:00}", gameTimeValue / 60, gameTimeValue % 60);
    }

    /// <summary>
    /// Moves the respawn time in 1-second steps between 0 and 10, then saves it and formats text
    /// such as "3 sec.".
    /// </summary>
    void ChangeRespawnTime(int info)
    {
        switch (info)
        {
            case -1:
                if (respawnTimeValue > 0) respawnTimeValue--;
                break;
            case 1:
                if (respawnTimeValue < 10) respawnTimeValue++;
                break;
        }

        PlayerPrefs.SetInt("RespawnTime", respawnTimeValue);

        s_AdvancedOptions_RespawnTimeValue = string.Format("{0} sec.", respawnTimeValue);
    }

    /// <summary>
    /// Hands the chosen settings, player count, volume and materials to InterSceneOptions before
    /// the level load, and saves the player count for the next menu visit.
    /// </summary>
    void OnLoadLevel()
    {
        InterSceneOptions.SetAdvancedOptions(gameTimeValue, respawnTimeValue);
        InterSceneOptions.SetNumberOfPlayers(numberOfPlayers);
        InterSceneOptions.SoundLevel = SoundLevel;
        PassPlayerMaterials();
        PlayerPrefs.SetInt("NumOfPlayers", numberOfPlayers);
    }

    /// <summary>
    /// Wraps the page index: forward from the last page goes to 0, back from 0 goes to the last.
    /// </summary>
    void ChangeHowTo(int by)
    {
        currentHowTo += by;
        if (currentHowTo >= HowToImages.Length)
            currentHowTo = 0;
        else if (currentHowTo < 0)
            currentHowTo = HowToImages.Length - 1;
    }

    /// <summary>
    /// Uses unscaled time so the ramps are independent of Time.timeScale. Heading to the game, the
    /// volume eases to zero; otherwise it eases up only while below SoundLevel, since lowering the
    /// slider sets the volume directly.
    /// </summary>
    void ControlAudioSourceVolume()
    {
        if (switchingTo == Menu.ToGame)
        {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0f, 3.5f * Time.unscaledDeltaTime);
        }
        else if (AudioListener.volume < SoundLevel)
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, SoundLevel, 2f * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Setting currentMenu to None and the alpha to 1 makes the scene open black. The first Fading
    /// call then finishes the fade-in at once, runs the None branch for the target menu from
    /// InterSceneOptions, and fades out.
    /// </summary>
    void OnSceneLoad()
    {
        currentMenu = Menu.None;
        storedGUIColor.a = 1;
        SwitchMenu(InterSceneOptions.TargetMenu);
        SoundLevel = InterSceneOptions.SoundLevel;
    }

    /// <summary>
    /// Builds a layout for each player count. Each player has an anchor x as a fraction of screen
    /// width; the key button sits just left of it and the color button just right, separated by a
    /// small margin. Up to four players use one row at 56% height; five or more use rows at 28.5%
    /// and 66%. Example, 2 players at 800 wide and ratio 1: anchors at 200 and 600, so player 0's
    /// key button x is 200 - 80 - 3 = 117 and its color button x is 203.
    /// </summary>
    private void InitializePlayerSelectionButtons(float resizeRatioX, float resizeRatioY)
    {
        float size_PlayerButtons_Width = 80f * resizeRatioX;
        float size_PlayerButtons_Height = 60f * resizeRatioY;
        float y1_PlayerSelection_8 = Screen.height * 0.66f;
        float y2_PlayerSelection_8 = Screen.height * 0.56f;
        float y3_PlayerSelection_8 = Screen.height * 0.285f;
        float x_playerSelectionHorizontalMargin = 3f * resizeRatioX;
        r_PlayerSelection_PlayerKeyButtons[0] = new Rect[] { new Rect(Screen.width / 2 - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, Screen.height * 0.6f, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[1] = new Rect[] { new Rect(Screen.width * 0.25f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.75f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[2] = new Rect[] { new Rect(Screen.width * 0.2f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[3] = new Rect[] { new Rect(Screen.width * 0.14f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[4] = new Rect[] { new Rect(Screen.width * 0.2f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.66f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.33f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[5] = new Rect[] { new Rect(Screen.width * 0.2f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.2f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[6] = new Rect[] { new Rect(Screen.width * 0.2f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.14f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerKeyButtons[7] = new Rect[] { new Rect(Screen.width * 0.14f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.14f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f - size_PlayerButtons_Width - x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };



        r_PlayerSelection_PlayerColorButtons[0] = new Rect[] { new Rect(Screen.width / 2 + x_playerSelectionHorizontalMargin, Screen.height * 0.6f, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[1] = new Rect[] { new Rect(Screen.width * 0.25f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.75f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[2] = new Rect[] { new Rect(Screen.width * 0.2f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[3] = new Rect[] { new Rect(Screen.width * 0.14f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f + x_playerSelectionHorizontalMargin, y2_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[4] = new Rect[] { new Rect(Screen.width * 0.2f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.66f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.33f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[5] = new Rect[] { new Rect(Screen.width * 0.2f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.2f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[6] = new Rect[] { new Rect(Screen.width * 0.2f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.8f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.14f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.5f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
        r_PlayerSelection_PlayerColorButtons[7] = new Rect[] { new Rect(Screen.width * 0.14f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.86f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.14f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.63f + x_playerSelectionHorizontalMargin, y1_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height), new Rect(Screen.width * 0.37f + x_playerSelectionHorizontalMargin, y3_PlayerSelection_8, size_PlayerButtons_Width, size_PlayerButtons_Height) };
    }

    private void InitializePlayerKeys()
    {
        // Iterates from the highest index down, and each restored key clears that key from every
        // other slot. A lower-index player is processed later and so wins a duplicate: if players
        // 1 and 3 both saved the same key, player 3 ends up with None.
        for (int i = PlayerInfo.MaxAllowedPlayers - 1; i >= 0; i--)
        {

            if (PlayerPrefs.HasKey("Key_P" + i))
            {
                // Keys are saved as integer strings of the KeyCode value.
                PlayerInfo.SetPlayerKey(i, (KeyCode)System.Convert.ToInt64(PlayerPrefs.GetString("Key_P" + i)));
                //Vet priority over selection order
                for (int j = 0; j < PlayerInfo.MaxAllowedPlayers; j++)
                {
                    if (PlayerInfo.GetPlayerKey(j) == PlayerInfo.GetPlayerKey(i) && j != i)
                    {
                        PlayerInfo.SetPlayerKey(j, KeyCode.None);
                    }
                }
            }
        }

        // Keys that SettingPlayerKey refuses to bind. None is included, so an event without a
        // keyCode is never bound.
        bannedPlayerKeys = new KeyCode[] { KeyCode.Return, KeyCode.Escape, KeyCode.AltGr, KeyCode.Tab, KeyCode.Delete, KeyCode.End, KeyCode.PageDown, KeyCode.PageUp, KeyCode.Home, KeyCode.Insert, KeyCode.Print, KeyCode.ScrollLock, KeyCode.Pause, KeyCode.Numlock, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftShift, KeyCode.LeftCommand, KeyCode.RightCommand, KeyCode.Menu, KeyCode.Ampersand, KeyCode.Asterisk, KeyCode.None, KeyCode.At, KeyCode.Caret, KeyCode.Clear, KeyCode.Dollar, KeyCode.DoubleQuote, KeyCode.Exclaim, KeyCode.Greater, KeyCode.Hash, KeyCode.Help, KeyCode.KeypadEnter, KeyCode.KeypadEquals, KeyCode.LeftParen, KeyCode.Less, KeyCode.Question, KeyCode.RightParen, KeyCode.SysReq, KeyCode.Underscore };
    }

    private void InitializePlayerColors()
    {
        playerColorsForGUI = new Color[PlayerInfo.MaxAllowedPlayers];
        playerColorsTable = new int[PlayerInfo.MaxAllowedPlayers];
        // -1 marks every player as having no color yet.
        for (int i = 0; i < playerColorsTable.Length; i++)
            playerColorsTable[i] = -1;
    }

    private void InitializeComponentsAndObjects()
    {
        players = new GameObject[PlayerInfo.MaxAllowedPlayers];
        playerPresentations = new PlayerPresentation[PlayerInfo.MaxAllowedPlayers];

        // The saved count is restored here; SetPlayersActive caps it later against the chosen
        // arena.
        if (PlayerPrefs.HasKey("NumOfPlayers"))
            numberOfPlayers = PlayerPrefs.GetInt("NumOfPlayers");

        // The main camera must carry a MenuCamera component; the player cubes are parented to this
        // transform.
        comp_MainCamera_Transform = Camera.main.transform;
        comp_MenuCamera = comp_MainCamera_Transform.GetComponent<MenuCamera>();
        SkyboxCamera.RandomizeAnglesAndRotationSpeed();
        SkyboxCamera.SetCameraMode(MenuCamera.Mode.Float);
    }

    private void InitializeGameSettings()
    {
        // Defaults are 60 seconds of game time and 1 second of respawn time when nothing is saved.
        if (PlayerPrefs.HasKey("GameTime"))
            gameTimeValue = PlayerPrefs.GetInt("GameTime");
        else gameTimeValue = 60;

        if (PlayerPrefs.HasKey("RespawnTime"))
            respawnTimeValue = PlayerPrefs.GetInt("RespawnTime");
        else respawnTimeValue = 1;
        // A delta of 0 leaves the values unchanged but saves them and produces the display
        // strings.
        ChangeGameTime(0);
        ChangeRespawnTime(0);
    }
}
