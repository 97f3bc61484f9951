/*
 * Draws the game's pause menu with Unity's immediate-mode GUI. InitGuiStyles builds, once, the
 * styles and sizes for every menu page, scaled by the Config magnification factors. OnGUI runs on
 * each GUI pass: it applies the skin, makes sure the styles exist, and while the game is paused
 * dispatches on currentPage to one Show* page method. Page methods draw buttons sized from the
 * rects stored during init and move between pages through SelectPage. PauseGame and UnPauseGame
 * flip gamePaused, touch input, time scale and the component's enabled flag, and the enabled flag
 * decides whether Unity calls OnGUI at all.
 */
using UnityEngine;

public partial class Menu : MonoBehaviour
{
    #region Init GUI
    /// <summary>
    /// Called from OnGUI on every pass, but the body runs only while GuiStylesInitialized is false.
    /// That flag is set only at the very end, after LoadGuiResources, so the whole block repeats
    /// until one pass completes. Each call hands SetGuiStyle or SetTexture2D a target, a resource
    /// path, a base rect and usually a page hash. The returned Rect is kept so page methods can
    /// size their buttons from its width and height.
    /// </summary>
    public virtual void InitGuiStyles()
    {
        if (!GuiStylesInitialized) {
            Board.Log("set menu items once!");

            // Sizes are base units times magnification, so 252 × 44 becomes 504 × 88 at a
            // magnification of 2 on both axes. The origin is left at 0,0 because ShowMain works
            // out the position each frame.
            Menu1PRRect = SetGuiStyle(Menu1PR, "main/1player", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuMainHash);
            Menu2PRRect = SetGuiStyle(Menu2PR, "main/2player", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuMainHash);
            MenuGameCenterRect = SetGuiStyle(MenuGameCenterR, "main/GAMECENTER", new Rect(0, 0, 260 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuMainHash);
            MenuOptionsRect = SetGuiStyle(MenuOptionsR, "main/options", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuMainHash);
            MenuOptionsQuitRect =SetGuiStyle(MenuOptionsQuitR, "options/quit", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuMainHash);

            // Only the back button gets a real position here. These device types use -2,272 and
            // all others use 0,270, both scaled. No page hash is passed for it.
            if (Config.IS_IPHONE4 || Config.IS_IPAD || Config.IS_VARIABLE_RESOLUTION)
                MenuBackRect = SetGuiStyle(MenuBackR, "main/UNDO", new Rect(-2 * Config.GUI_MAGNIFICATION_X, 272 * Config.GUI_MAGNIFICATION_Y, 50 * Config.GUI_MAGNIFICATION_X, 50 * Config.GUI_MAGNIFICATION_Y));
            else
                MenuBackRect = SetGuiStyle(MenuBackR, "main/UNDO", new Rect(0 * Config.GUI_MAGNIFICATION_X, 270 * Config.GUI_MAGNIFICATION_Y, 50 * Config.GUI_MAGNIFICATION_X, 50 * Config.GUI_MAGNIFICATION_Y));

            // The two-player sub-buttons are 24 units tall, against 44 for the main-page buttons,
            // and are registered under Menu2PRHash.
            Menu2PRLocalRect = SetGuiStyle(Menu2PRLocal, "main/2playerlocal", new Rect(0, 0, 210 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), Menu2PRHash);
            MenuNetworkedRect = SetGuiStyle(MenuNetworked, "main/online", new Rect(0, 0, 128 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), Menu2PRHash);
            MenuBluetoothRect = SetGuiStyle(MenuBluetooth, "main/bluetooth", new Rect(0, 0, 210 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), Menu2PRHash);
            MenuNetworkOptionsRect = SetGuiStyle(MenuNetworkOptions , "main/login_register", new Rect(0, 0, 200 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), Menu2PRHash);
            MenuGCOptionsRect = SetGuiStyle(MenuGCOptions, "main/options-small", new Rect(0, 0, 128 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), Menu2PRHash);


            MenuGCAuthenticateRect = SetGuiStyle(MenuGCAuthenticateR, "main/AUTH", new Rect(0, 0, 260 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuGCHash);
            MenuGCShowAchievementsRect = SetGuiStyle(MenuGCShowAchievementsR, "main/ACH", new Rect(0, 0, 260 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuGCHash);
            MenuGCLeaderboardRect = SetGuiStyle(MenuGCLeaderboardR, "main/LEADERBD", new Rect(0, 0, 260 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuGCHash);
            // Passes the online style and its existing rect again with MenuGCHash, so the same
            // button is also registered for the Game Center page. The return value is dropped
            // because MenuNetworkedRect already holds that size.
            SetGuiStyle(MenuNetworked, "main/online", MenuNetworkedRect, MenuGCHash);
            MenuGCOptionsRect = SetGuiStyle(MenuGCOptions, "main/options-small", new Rect(0, 0, 128 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuGCHash);

            // MenuOptions
            MenuOptionsColorsRect = SetGuiStyle(MenuOptionsColorsR, "options/boards", new Rect(0, 0, 303 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            // The options buttons mostly share the 252 × 44 main size; boards is 303 wide and
            // draw/resign is 260 × 24.
            MenuOptionsCreditsRect = SetGuiStyle(MenuOptionsCreditsR, "options/credits", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            MenuOptionsDifficultyRect = SetGuiStyle(MenuOptionsDifficultyR, "options/difficulty", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            MenuOptionsDrawResignRect = SetGuiStyle(MenuOptionsDrawResignR, "options/draw_resign", new Rect(0, 0, 260 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            MenuOptionsLoadSaveRect = SetGuiStyle(MenuOptionsLoadSaveR, "options/loadsave", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            MenuOptionsAudioRect = SetGuiStyle(MenuOptionsAudioR, "options/sound", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);
            MenuOptionsQuitRect = SetGuiStyle(MenuOptionsQuitR, "options/quit", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuOptionsHash);

            // MenuColors
            SetGuiStyle(MenuOptionsColorsR, "options/boards", MenuOptionsColorsRect, MenuBoardsHash);
            // Each colour and board choice comes in a plain and an "_r" or "On" variant. Only the
            // plain variant's rect is stored, so drawing code sizes both states from it and the
            // variants must keep the same dimensions.
            MenuColorsWhiteRect = SetGuiStyle(MenuColorsWhite, "colours/white", new Rect(0, 0, 102 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsWhiteOn, "colours/white_r", new Rect(0, 0, 102 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            MenuColorsBlackRect = SetGuiStyle(MenuColorsBlack, "colours/black", new Rect(0, 0, 102 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsBlackOn, "colours/black_r", new Rect(0, 0, 102 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);

            MenuColorsTBRect = SetGuiStyle(MenuColorsTB, "colours/board_type_1", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsTBR, "colours/board_type_1_r", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            MenuColorsTGRect = SetGuiStyle(MenuColorsTG, "colours/board_type_2", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsTGR, "colours/board_type_2_r", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            MenuColorsRBRect = SetGuiStyle(MenuColorsRB, "colours/board_type_3", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsRBR, "colours/board_type_3_r", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            MenuColorsRGRect = SetGuiStyle(MenuColorsRG, "colours/board_type_4", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            SetGuiStyle(MenuColorsRGR, "colours/board_type_4_r", new Rect(0, 0, 252 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);

            Menu2PlayerAutoRotateRect = SetGuiStyle(Menu2PlayerAutoRotate, "colours/2pl_autorotate", new Rect(0, 0, 140 * Config.GUI_MAGNIFICATION_X, 36 * Config.GUI_MAGNIFICATION_Y), MenuBoardsHash);
            // The autorotate "on" state reuses the 140 × 36 rect of the off state, so both states
            // always share one size.
            SetGuiStyle(Menu2PlayerAutoRotateOn, "colours/2pl_autorotate_r", Menu2PlayerAutoRotateRect, MenuBoardsHash);
            // MenuCredits
            SetGuiStyle(MenuOptionsCreditsR, "options/credits", MenuOptionsCreditsRect, MenuCreditsHash);
            // The credits image is loaded as a texture, not a button style, because it is only
            // displayed. It is 372 × 84 base units.
            MenuCreditsTextRect = SetTexture2D(MenuCreditsText, "credits/credits-50", new Rect(0, 0, 372 * Config.GUI_MAGNIFICATION_X, 84 * Config.GUI_MAGNIFICATION_Y), MenuCreditsHash);

            // MenuDifficulty
            SetGuiStyle(MenuOptionsDifficultyR, "options/difficulty", MenuOptionsDifficultyRect, MenuAIHash);
            // The difficulty slider has no image of its own, only a 396 × 57 area that is stored
            // for the AI page.
            MenuAISliderRect = new Rect(0, 0, 396 * Config.GUI_MAGNIFICATION_X, 57 * Config.GUI_MAGNIFICATION_Y);
            // The thumb size is written directly onto the shared skin. It therefore applies to
            // every horizontal slider drawn with this skin, not only the difficulty one.
            skin.horizontalSliderThumb.fixedWidth = 51 * Config.GUI_MAGNIFICATION_X;
            skin.horizontalSliderThumb.fixedHeight = 50 * Config.GUI_MAGNIFICATION_Y;

            //MenuAudio
            SetGuiStyle(MenuOptionsAudioR, "options/sound", MenuOptionsAudioRect, MenuAudioHash);
            MenuAudioOnRect = SetGuiStyle(MenuAudioOnR, "audio/on", new Rect(0, 0, 72 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuAudioHash);
            SetGuiStyle(MenuAudioOnH, "audio/on_r", new Rect(0, 0, 72 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuAudioHash);
            // The "off" style reuses the rect of the "on" style, so both audio toggles are 72 × 44
            // and can be swapped in place.
            SetGuiStyle(MenuAudioOffR, "audio/off", MenuAudioOnRect, MenuAudioHash);
            SetGuiStyle(MenuAudioOffH, "audio/off_r", new Rect(0, 0, 72 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuAudioHash);

            // MenuDrawResign
            MenuOfferDrawRect = SetGuiStyle(MenuOfferDrawR, "draw_resign/offerdraw", new Rect(0, 0, 160 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuResignHash);
            MenuResignRect = SetGuiStyle(MenuResignR, "draw_resign/resign", new Rect(0, 0, 160 * Config.GUI_MAGNIFICATION_X, 24 * Config.GUI_MAGNIFICATION_Y), MenuResignHash);

            //MenuLoadSave
            SetGuiStyle(MenuOptionsLoadSaveR, "options/loadsave", MenuOptionsLoadSaveRect, MenuLoadSaveHash);
            // Each of the four save slots has three textures: plain, "_r" and "_set". All of them
            // are 253 × 44, so one shared MenuSlotRect is enough to size every slot.
            MenuSlotRect = SetTexture2D(MenuSlot1, "load_save/slot1", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot1R, "load_save/slot1_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot1B, "load_save/slot1_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);

            SetTexture2D(MenuSlot2, "load_save/slot2", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot2R, "load_save/slot2_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot2B, "load_save/slot2_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);

            SetTexture2D(MenuSlot3, "load_save/slot3", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot3R, "load_save/slot3_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot3B, "load_save/slot3_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);

            SetTexture2D(MenuSlot4, "load_save/slot4", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot4R, "load_save/slot4_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            SetTexture2D(MenuSlot4B, "load_save/slot4_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);

            // The load, delete and save buttons have different widths (88, 113 and 78), so each
            // keeps its own rect for laying them out side by side.
            MenuSlotLoadRect = SetGuiStyle(MenuSlotLoadR, "load_save/BOTTOM_LOAD", new Rect(0, 0, 88 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            MenuSlotDeleteRect = SetGuiStyle(MenuSlotDeleteR, "load_save/BOTTOM_DELETE", new Rect(0, 0, 113 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);
            MenuSlotSaveRect = SetGuiStyle(MenuSlotSaveR, "load_save/BOTTOM_SAVE", new Rect(0, 0, 78 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuLoadSaveHash);

            //MenuBluetooth
            SetGuiStyle(MenuBluetooth, "main/bluetooth", MenuBluetoothRect, MenuBluetoothHash);
            // The Bluetooth page registers the same slot textures and load button under its own
            // hash. MenuSlotRect is assigned again with the same 253 × 44 size, so its value does
            // not change.
            MenuSlotRect = SetTexture2D(MenuSlot1, "load_save/slot1", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot1R, "load_save/slot1_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot1B, "load_save/slot1_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);

            SetTexture2D(MenuSlot2, "load_save/slot2", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot2R, "load_save/slot2_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot2B, "load_save/slot2_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);

            SetTexture2D(MenuSlot3, "load_save/slot3", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot3R, "load_save/slot3_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot3B, "load_save/slot3_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);

            SetTexture2D(MenuSlot4, "load_save/slot4", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot4R, "load_save/slot4_r", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);
            SetTexture2D(MenuSlot4B, "load_save/slot4_set", new Rect(0, 0, 253 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);

            MenuSlotLoadRect = SetGuiStyle(MenuSlotLoadR, "load_save/BOTTOM_LOAD", new Rect(0, 0, 88 * Config.GUI_MAGNIFICATION_X, 44 * Config.GUI_MAGNIFICATION_Y), MenuBluetoothHash);

            Board.Log("set menu items once!1");
            // Resources are loaded only after every style has been registered. The initialised
            // flag is set after that, so a pass that stops early retries the whole setup.
            LoadGuiResources(true);
            GuiStylesInitialized = true;
            Board.Log("set menu items once end!");
        }
    }
    #endregion

    #region OnGUI
    /// <summary>
    /// Unity calls this once per GUI event, but only while the component is enabled. PauseGame
    /// enables the component and UnPauseGame disables it.
    /// </summary>
    public virtual void OnGUI()
    {
        // While a message box is active nothing below runs: no skin is assigned, no styles are set
        // up and no page is drawn.
        if (MessageBoxEnabled()) return;

        //Initialize GUI style for specific resolution
        if (skin != null)
        {
            // The skin is assigned before InitGuiStyles so that style setup, including the slider
            // thumb size, and all later drawing use it. If skin is null, style setup is skipped on
            // this pass.
            GUI.skin = skin;
            InitGuiStyles();
        }

        //Build interface
        if (IsGamePaused())
        {
            // GUI.color tints every control drawn after it in this pass, so statColor affects
            // every page.
            GUI.color = statColor;

            // The group covers the whole screen, so the page methods' rects stay in screen
            // coordinates.
            GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));

            // Page.None and any value not listed here draw nothing, leaving only the empty
            // full-screen group.
            switch (currentPage)
            {
                case Page.Main: ShowMain(); break;
                case Page.TwoPlayer: ShowTwoPlayer(); break;
                case Page.GameCenter: ShowGameCenter(); break;
                case Page.GameCenterOptions: ShowGameCenterOptions(); break;
                case Page.Options: ShowOptions(false); break;
                case Page.OptionsFromInGame: ShowOptions(true); break;
                case Page.LoadSave: ShowLoadSave(); break;
                case Page.Bluetooth: ShowBluetooth(); break;
                case Page.Networking: ShowLobby(); break;
                case Page.NetworkOptions: ShowNetworkOptions(); break;
                case Page.DrawResign: ShowDrawOrResign(); break;
                case Page.Credits: ShowCredits(); break;
                case Page.Audio: ShowAudio(); break;
                case Page.Colors: ShowGraphicOptions(); break;
                case Page.Difficulty: ShowAI(); break;
            }
            GUI.EndGroup();

        }
    }
    #endregion

    #region Static functions

    /// <summary>
    /// Has an empty body, so calling it does nothing.
    /// </summary>
    public static void SaveLobbySettings()
    {
    }


    public static void ShowInGameMenu()
    {
        // Uses the static instance, so it needs the Menu instance to be set. It shows the in-game
        // menu by turning on the GUITexture attached to MenuMoveYou.
        instance.MenuMoveYou.transform.guiTexture.enabled = true;
    }

    public static void HideInGameMenu()
    {
        instance.MenuMoveYou.transform.guiTexture.enabled = false;
    }

    /// <summary>
    /// Opens the pause menu from outside the menu flow. currentPage is cleared to None around
    /// PauseGame so that PauseGame does not call ShowMainPage. The saved page is then restored, and
    /// the in-game options page is selected instead of the main page.
    /// </summary>
    public static void PauseGameFromOutside()
    {
        Page p = instance.currentPage;
        instance.currentPage = Page.None;
        instance.PauseGame();
        instance.currentPage = p;
        instance.SelectPage((int)Page.OptionsFromInGame, true);
    }

    #endregion

    #region Menu Pages
    #region Main

    /// <summary>
    /// The main page stacks its buttons in rows that are h apart, starting from top. For example,
    /// with BUTTON_HEIGHT 50 and magnification 1, h becomes 43. With Game Center available, top
    /// moves up a further 21.5 − 10 = 11.5 and h shrinks to 36.
    /// </summary>
    public virtual void ShowMain()
    {
        // When the Game Center debug setting is non-zero, the Game Center button is forced on.
        if (Config.GAME_DEBUG_GC != 0) Config.GameCenterIsAvailable = true;

        float top = TOP * Config.GUI_MAGNIFICATION_Y;
        float h = BUTTON_HEIGHT * Config.GUI_MAGNIFICATION_Y;
        float left = LEFT * Config.GUI_MAGNIFICATION_X;

        top -= 20 * Config.GUI_MAGNIFICATION_Y;
        h -= 7 * Config.GUI_MAGNIFICATION_Y;

        // Making room for the extra Game Center row: the stack moves up by half a row, less 10,
        // and the rows get tighter.
        if (Config.GameCenterIsAvailable)
        {
            top -= (h / 2) - 10 * Config.GUI_MAGNIFICATION_Y;
            h -= 7 * Config.GUI_MAGNIFICATION_Y;
        }

        // GUI.Button returns true only on the pass where the click happens. One player selects
        // Main, loads a one-player game with the current piece colours, then unpauses, which
        // switches the page to None and disables the menu.
        if (GUI.Button(new Rect(left, top, Menu1PRRect.width, Menu1PRRect.height), string.Empty, Menu1PR))
        {
            SelectPage((int)Page.Main, true);
            Board.LoadGame(Config.GI_GAME_ONEPLAYER, pieceColours);
            UnPauseGame();
        }

        if (GUI.Button(new Rect(left, top + h, Menu2PRRect.width, Menu2PRRect.height), string.Empty, Menu2PR))
            SelectPage((int)Page.TwoPlayer, true);

        if (Config.GameCenterIsAvailable)
        {
            // The Game Center button sits in the third row and is drawn 47 units further left than
            // the others. ShowGameCenter uses the same left offset.
            if (GUI.Button(new Rect(left - (47 * Config.GUI_MAGNIFICATION_X), top + (h * 2), MenuGameCenterRect.width, MenuGameCenterRect.height), string.Empty, MenuGameCenterR))
                SelectPage((int)Page.GameCenter, true);
            // Moves the remaining rows down by one. Options then lands on top + 3h and Quit on top
            // + 4h; without Game Center they are on top + 2h and top + 3h.
            top += h;
        }

        if (GUI.Button(new Rect(left, top + h * 2, MenuOptionsRect.width, MenuOptionsRect.height), string.Empty, MenuOptionsR))
            SelectPage((int)Page.Options, true);
        if (GUI.Button(new Rect(left, top + h * 3, MenuOptionsQuitRect.width, MenuOptionsQuitRect.height), string.Empty, MenuOptionsQuitR))
            Application.Quit();
    }
    #endregion

    #region In-Game
    /// <summary>
    /// Records Time.timeScale so UnPauseGame can put it back, zeroes touchActive, and enables the
    /// component so OnGUI starts drawing. The main page is opened only when currentPage is already
    /// Main, which is why PauseGameFromOutside clears it first.
    /// </summary>
    public virtual void PauseGame()
    {
        gamePaused = true;
        MainLoop.touchActive = 0;
        savedTimeScale = Time.timeScale;
        enabled = true;

        if (currentPage == Page.Main)
            ShowMainPage();
    }

    /// <summary>
    /// Reverses PauseGame: touch input back on, the saved time scale restored, the background
    /// texture hidden and the page set to None. The component is then disabled, so OnGUI stops
    /// being called after the current pass.
    /// </summary>
    public virtual void UnPauseGame()
    {
        MainLoop.touchActive = 1;
        Time.timeScale = savedTimeScale;

        EnableGuiTexture(MenuBG, false, false);

        SelectPage((int)Page.None, false);
        enabled = false;
        gamePaused = false;

        // Music is stopped on leaving the menu only when the music setting is off.
        if (!musicOn)
            MusicRandom.StopMusic();
    }

    public virtual bool IsGamePaused()
    {
        return gamePaused;
    }

    public virtual void ShowLegal()
    {
        // Uses raw pixel coordinates without magnification. The 250 × 20 label is anchored to the
        // bottom-right corner of the screen.
        GUI.Label(new Rect(Screen.width - 250, Screen.height - 20, 250, 20), "Copyright (c) 2010 Jane Doe");
    }
    #endregion

    #region GameCenter
    /// <summary>
    /// Draws the Game Center page with skin2 and switches back to skin at the end. The rows are
    /// placed at top, top + h, top + 2h and top + 3h, with h = (BUTTON_HEIGHT − 13) scaled. left3
    /// applies the same 47-unit left shift as the Game Center button on the main page.
    /// </summary>
    public virtual void ShowGameCenter()
    {
        float left = 60 * Config.GUI_MAGNIFICATION_X;
        float left2 = (LEFT + 20) * Config.GUI_MAGNIFICATION_X;
        float left3 = (LEFT - 47) * Config.GUI_MAGNIFICATION_X;
        float dist = 40 * Config.GUI_MAGNIFICATION_Y;
        float top = (TOP + 0) * Config.GUI_MAGNIFICATION_Y;
        float h = (BUTTON_HEIGHT - 13) * Config.GUI_MAGNIFICATION_Y;

        GUI.skin = skin2;

        // In debug builds where the authentication debug setting is 0, the player is treated as
        // authenticated, so the achievements and leaderboard buttons appear.
        if (Config.GAME_DEBUG_GC != 0 && Config.GAME_DEBUG_GC_AUTH == 0)
            Config.GameCenterIsAuthenticated = true;

        if (Config.GameCenterIsAuthenticated)
        {
            if (GUI.Button(new Rect(left3, top, MenuGCShowAchievementsRect.width, MenuGCShowAchievementsRect.height), string.Empty, MenuGCShowAchievementsR))
                GameCenterBinding.showAchievements();
            if (GUI.Button(new Rect(left3, top + h, MenuGCLeaderboardRect.width, MenuGCLeaderboardRect.height), string.Empty, MenuGCLeaderboardR))
            {
                // When the general debug setting is non-zero, achievements are reset before the
                // all-time leaderboard is shown.
                if (Config.GAME_DEBUG != 0)
                    GameCenterBinding.resetAchievements();

                GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
            }

            // The online button is moved 133 scaled units right, in the third row, and opens
            // networking.
            if (GUI.Button(new Rect(left3 + (133 * Config.GUI_MAGNIFICATION_X), top + h * 2, MenuNetworkedRect.width, MenuNetworkedRect.height), string.Empty, MenuNetworked))
                SelectNetworking();
        }
        else
        {
            MatrixBegin();
            GUILabel(new Rect(left, top - 30 * Config.GUI_MAGNIFICATION_Y, 350 * Config.GUI_MAGNIFICATION_X, 20 * Config.GUI_MAGNIFICATION_Y), "Game Center has not been authenticated yet.");
            MatrixEnd();
            if (GUI.Button(new Rect(left3, top, MenuGCAuthenticateRect.width, MenuGCAuthenticateRect.height), string.Empty, MenuGCAuthenticateR))
            {
                // Starts authentication and shows a waiting message. This page keeps showing the
                // authenticate button until GameCenterIsAuthenticated becomes true.
                GameCenterBinding.authenticateLocalPlayer();
                SetGuiNetworkStatusMsg("Authenticating player...please wait.", true);
            }
        }

        // The options button is always present in the fourth row, whether or not the player is
        // authenticated.
        if (GUI.Button(new Rect(left3 + (137 * Config.GUI_MAGNIFICATION_X), top + h * 3, MenuGCOptionsRect.width, MenuGCOptionsRect.height), string.Empty, MenuGCOptions))
            SelectPage((int)Page.GameCenterOptions, true);

        MatrixBegin();

        // The error and success messages are drawn into the same rect with different styles, so
        // whichever holds text appears in that place.
        GUILabel(new Rect(left, top + 10 * Config.GUI_MAGNIFICATION_Y + dist * 4, 350 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y), networkOptionsRegisterMsg, skin2.GetStyle("errors"));
        GUILabel(new Rect(left, top + 10 * Config.GUI_MAGNIFICATION_Y + dist * 4, 350 * Config.GUI_MAGNIFICATION_X, 40 * Config.GUI_MAGNIFICATION_Y), networkOptionsRegisterMsgSuccess, skin2.GetStyle("success"));
        MatrixEnd();        
        ShowBackButton();
        // GUI.changed is true if any control in this pass was clicked or changed, including the
        // back button drawn just above. Any of them therefore plays the forward sound.
        if (GUI.changed) Board.PlaySound(Config.SOUND_FORWARD);
        GUI.skin = skin;
    }
    #endregion

    #region GameCenter Options
    /// <summary>
    /// Unlike the other pages, this one uses plain integer coordinates without magnification, drawn
    /// between MatrixBegin and MatrixEnd. The timezone row sits at top + 3 × 28.
    /// </summary>
    public virtual void ShowGameCenterOptions()
    {
        int left, left2;
        int dist = 28;
        int top;

        left = LEFT - 220;
        left2 = LEFT - 20;

        top = TOP - 23;
        GUI.skin = skin2;

        MatrixBegin();

        GUI.Label(new Rect(left2, top + dist * 3, 65, 20), "Timezone:");
        // Shows the entry of tzList at tzListEntry. The "-" and "+" buttons step it through
        // SetTimezone by −1 or +1.
        GUI.Label(new Rect(left2 + 70, top + dist * 3, 110, 20), tzList[tzListEntry]);
        if (GUI.Button(new Rect(left2 + 180, top + dist * 3, 20, 22), "-"))
            SetTimezone(-1);
        if (GUI.Button(new Rect(left2 + 205, top + dist * 3, 20, 22), "+"))
            SetTimezone(+1);

        MatrixEnd();

        ShowBackButton();
        // On any change in this pass, the back button included, the forward sound plays and
        // Networking.SaveDetails stores the details right away.
        if (GUI.changed)
        {
            Board.PlaySound(Config.SOUND_FORWARD);
            Networking.SaveDetails();
        }
        GUI.skin = skin;
    }
    #endregion
    #endregion
}
