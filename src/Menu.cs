/*
 * Runs the pause menu and the title-screen menus as a state machine keyed by strings. Each frame,
 * update reads one navigation input and does one of three things: it moves the highlighted row, it
 * opens another screen, or it changes a game-wide setting or transition through game.utils. draw
 * renders whichever screen menuState names. rootState records whether the player came from PAUSE
 * or MAIN, so each "back" or "no" returns to that root. A single cursor, selectedMenuItem, is
 * shared by every list; previousSelectedItem holds the parent's cursor while a submenu is open.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// Menu rows are matched by their numeric ID, not their position. Rows can be reordered freely
    /// as long as each ID stays unique within its list.
    /// </summary>
    class Menu
    {
        /// <summary>
        /// Names the screen that update and draw act on. The branches handle PAUSE, MAIN, OPTION,
        /// CLASS, ITEMS, PALETTE, QUIT, RESTART, RESET and START; any other value makes both
        /// methods do nothing.
        /// </summary>
        private string menuState;
        /// <summary>
        /// The PAUSE and MAIN branches rewrite this every frame, and reset sets it too. OPTION,
        /// ITEMS, PALETTE, START and the three confirm screens return to this value when left.
        /// </summary>
        private string rootState;
        /// <summary>
        /// Seven title-screen entries, built once. No row changes name after construction.
        /// </summary>
        private List<MenuItem> mainMenu;
        private List<MenuItem> pauseMenu;
        /// <summary>
        /// Rows 1, 2 and 3 must stay bgm, sfx and screenshake, because the OPTION branch rewrites
        /// those three labels by fixed index every frame.
        /// </summary>
        private List<MenuItem> optionMenu;
        /// <summary>
        /// Shared by the QUIT, RESTART and RESET screens. Each of those screens treats ID 14 as yes
        /// and ID 15 as no.
        /// </summary>
        private List<MenuItem> confirmMenu;
        /// <summary>
        /// Rebuilt each time "start" is chosen in MAIN. The two-row contents set in the constructor
        /// only apply before that first rebuild.
        /// </summary>
        private List<MenuItem> startMenu;
        /// <summary>
        /// Index of the highlighted row in the list the current state shows. In PALETTE it instead
        /// mirrors paletteManager.active, and CLASS and ITEMS ignore it in favour of their own
        /// active index.
        /// </summary>
        private int selectedMenuItem;
        /// <summary>
        /// Only one level is kept. Entering START and then CLASS overwrites the MAIN cursor with
        /// the START cursor, and backing out of CLASS sets this to 0. A later back from START
        /// therefore lands on row 0.
        /// </summary>
        private int previousSelectedItem;

        /// <summary>
        /// Every side effect goes through game.utils: input, sound, palettes, storage, progress,
        /// and the gamestate and toState strings. The same object also supplies profileGold.
        /// </summary>
        private Game1 game;

        /// <summary>
        /// Starts in PAUSE with both cursors at 0. Each Add creates a new MenuItem, so every row is
        /// a distinct object; draw relies on this when it calls IndexOf.
        /// </summary>
        public Menu(Game1 game)
        {
            this.game = game;
            rootState = "PAUSE";
            menuState = "PAUSE";
            selectedMenuItem = 0;
            previousSelectedItem = 0;

            pauseMenu = new List<MenuItem>();
            // Display order differs from ID order: "palette" (ID 1) is drawn below "option" (ID
            // 2). The OK handler dispatches on ID, so this mismatch is harmless.
            pauseMenu.Add(new MenuItem("resume", 0));
            pauseMenu.Add(new MenuItem("option", 2));
            pauseMenu.Add(new MenuItem("palette", 1));
            pauseMenu.Add(new MenuItem("restart", 3));
            pauseMenu.Add(new MenuItem("quit run", 4));

            optionMenu = new List<MenuItem>();
            // "back" is the only way out of OPTION, since that branch has no NAV_BACK case.
            optionMenu.Add(new MenuItem("back", 5));
            optionMenu.Add(new MenuItem("bgm: on", 6));
			optionMenu.Add(new MenuItem("sfx: on", 30));
            optionMenu.Add(new MenuItem("screenshake: on", 7));
            optionMenu.Add(new MenuItem("restore purchases", 24));

            mainMenu = new List<MenuItem>();
            mainMenu.Add(new MenuItem("start", 11));
            mainMenu.Add(new MenuItem("items", 17));
            mainMenu.Add(new MenuItem("option", 12));
            mainMenu.Add(new MenuItem("palette", 13));
            mainMenu.Add(new MenuItem("credits", 18));
            mainMenu.Add(new MenuItem("reset", 16));
            mainMenu.Add(new MenuItem("remove ads", 25));

            confirmMenu = new List<MenuItem>();
            confirmMenu.Add(new MenuItem("yes", 14));
            confirmMenu.Add(new MenuItem("no", 15));

            startMenu = new List<MenuItem>();
            startMenu.Add(new MenuItem("normal", 26));
            startMenu.Add(new MenuItem("how to play", 29));
        }

        /// <summary>
        /// Handles at most one action per frame. Within a branch the checks form an else-if chain,
        /// so UP wins over DOWN, and DOWN wins over OK, when several are pressed together. Every OK
        /// path ends in trashButtons, so the same press is not read again next frame by the newly
        /// entered screen. elapsed is used only to animate the CLASS and ITEMS carousels.
        /// </summary>
        public void update(float elapsed, Player pl)
        {
            if (menuState == "PAUSE")
            {
                // Refreshed on every PAUSE frame. Any submenu opened from here, such as OPTION,
                // PALETTE, QUIT or RESTART, therefore returns to PAUSE.
                rootState = "PAUSE";

                // The two bounds checks keep the cursor within [0, Count-1]. With five pause rows
                // the cursor moves from 0 to 4, and further presses at either end are ignored
                // silently, with no sound.
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    game.utils.snd.playSnd("menu_move");
                    selectedMenuItem--;
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < pauseMenu.Count - 1)
                {
                    game.utils.snd.playSnd("menu_move");
                    selectedMenuItem++;
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // Resume resets the cursor to 0, so the next pause opens on the top row. It
                    // sets gamestate directly rather than toState, and restarts the background
                    // music that pausing stopped.
                    if (pauseMenu[selectedMenuItem].ID == 0)
                    {
                        selectedMenuItem = 0;
                        game.utils.gamestate = "GAME";
                        game.utils.snd.playSnd("menu_accept");
                        game.utils.snd.resumeBGM();
                    }
                    else if (pauseMenu[selectedMenuItem].ID == 1)
                    {
                        previousSelectedItem = selectedMenuItem;
                        // The palette screen's cursor starts at the active palette index rather
                        // than 0. This keeps it in step with paletteManager.active, which the
                        // PALETTE branch moves alongside it.
                        selectedMenuItem = game.utils.paletteManager.active;
                        menuState = "PALETTE";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (pauseMenu[selectedMenuItem].ID == 2)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "OPTION";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (pauseMenu[selectedMenuItem].ID == 3)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "RESTART";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (pauseMenu[selectedMenuItem].ID == 4)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "QUIT";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    // Runs after every OK in PAUSE, including the ones that only change menuState.
                    game.utils.input.trashButtons();
                }
            }

            else if (menuState == "MAIN")
            {
                // Marks the title screen as the root, so OPTION, PALETTE, ITEMS, START and RESET
                // come back here.
                rootState = "MAIN";

                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < mainMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // gameBeat decides what the middle start row is. When true it is "endless" (ID
                    // 28); otherwise it is a "locked" row (ID 100) that only gives denied
                    // feedback. Both versions have three rows, so the START cursor range is 0 to 2
                    // either way. The list is rebuilt on every entry, so a change to gameBeat
                    // shows up the next time "start" is chosen.
                    if (mainMenu[selectedMenuItem].ID == 11)
                    {
                        if (game.utils.gameBeat)
                        {
                            startMenu.Clear();
                            startMenu.Add(new MenuItem("normal", 26));
                            startMenu.Add(new MenuItem("endless", 28));
                            startMenu.Add(new MenuItem("how to play", 29));
                        }
                        else
                        {
                            startMenu.Clear();
                            startMenu.Add(new MenuItem("normal", 26));
                            startMenu.Add(new MenuItem("locked", 100));
                            startMenu.Add(new MenuItem("how to play", 29));
                        }

                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "START";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 17)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "ITEMS";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 12)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "OPTION";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 13)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = game.utils.paletteManager.active;
                        menuState = "PALETTE";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 18)
                    {
                        // Credits does not change menuState. It requests the "RWTW" state through
                        // toState, so the menu remains on MAIN underneath.
                        game.utils.snd.playSnd("transition");
                        game.utils.toState = "RWTW";
                        game.utils.input.trashButtons();
                    }
                    else if (mainMenu[selectedMenuItem].ID == 16)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "RESET";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 19)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        game.utils.progressManager.unlockAll();
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (mainMenu[selectedMenuItem].ID == 25) //IAP REMOVE ADS
                    {
                        game.utils.snd.playSnd("menu_accept");
                        game.utils.ui.removeAds();
                    }
                    game.utils.input.trashButtons();
                }
                else if (game.utils.input.checkInput("NAV_BACK"))
                {
                    game.utils.snd.playSnd("menu_back");
                    game.utils.input.trashButtons();

                    game.utils.ui.resetMenu("MAIN");
                    game.utils.gamestate = "MAIN";
                }
            }
            else if (menuState == "OPTION")
            {
                // OPTION never writes rootState, so it returns to whichever root opened it, PAUSE
                // or MAIN.
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    game.utils.snd.playSnd("menu_move");
                    selectedMenuItem--;
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < optionMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // Leaving through "back" restores the parent's cursor and calls storage.save.
                    // Setting changes are therefore persisted when the player exits the screen,
                    // not on each toggle.
                    if (optionMenu[selectedMenuItem].ID == 5)
                    {
                        selectedMenuItem = previousSelectedItem;
                        previousSelectedItem = 0;
                        menuState = rootState;
                        game.utils.snd.playSnd("menu_back");
                        game.utils.storage.save();
                    }
                    else if (optionMenu[selectedMenuItem].ID == 6)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        // Flips the music mute from the sound manager's current state, not from
                        // the label text. The label is set here and is also re-synced by the block
                        // at the end of this branch.
                        if (!game.utils.snd.isMute())
                        {
                            game.utils.snd.muteBGM(true);
                            optionMenu[selectedMenuItem].name = "bgm: off";
                        }
                        else
                        {
                            game.utils.snd.muteBGM(false);
                            optionMenu[selectedMenuItem].name = "bgm: on";
                        }
                    }
					else if (optionMenu[selectedMenuItem].ID == 30)
                    {
                        // The accept sound plays only after sfx is unmuted. Turning sfx off is
                        // silent, while turning it back on is confirmed audibly.
                        if (!game.utils.snd.isMuteSFX())
                        {
                            game.utils.snd.muteSFX(true);
                            optionMenu[selectedMenuItem].name = "sfx: off";
                        }
                        else
                        {
                            game.utils.snd.muteSFX(false);
                            optionMenu[selectedMenuItem].name = "sfx: on";
                            game.utils.snd.playSnd("menu_accept");
                        }
                    }
                    else if (optionMenu[selectedMenuItem].ID == 7)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        // Re-enabling screenshake also sets screenshake to 5, the same value this
                        // class uses for denied feedback.
                        if (game.utils.shake)
                        {
                            game.utils.shake = false;
                            optionMenu[selectedMenuItem].name = "screenshake: off";
                        }
                        else
                        {
                            game.utils.shake = true;
                            game.utils.screenshake = 5;
                            optionMenu[selectedMenuItem].name = "screenshake: on";
                        }
                    }
                    else if (optionMenu[selectedMenuItem].ID == 20)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        if (AdManager.activeAd)
                        {
                            AdManager.activeAd = false;
                            optionMenu[selectedMenuItem].name = "ads: off";
                        }
                        else
                        {
                            AdManager.activeAd = true;
                            optionMenu[selectedMenuItem].name = "ads: on";
                        }

                    }
                    else if (optionMenu[selectedMenuItem].ID == 21)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        if (game.utils.immortal)
                        {
                            game.utils.immortal = false;
                            optionMenu[selectedMenuItem].name = "immortal: off";
                        }
                        else
                        {
                            game.utils.immortal = true;
                            optionMenu[selectedMenuItem].name = "immortal: on";
                        }
                    }
                    else if (optionMenu[selectedMenuItem].ID == 22)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        if (game.utils.cooldown)
                        {
                            game.utils.cooldown = false;
                            optionMenu[selectedMenuItem].name = "cooldown: off";
                        }
                        else
                        {
                            game.utils.cooldown = true;
                            optionMenu[selectedMenuItem].name = "cooldown: on";
                        }
                    }
                    else if (optionMenu[selectedMenuItem].ID == 23)
                    {
                        game.utils.snd.playSnd("menu_accept");

                        if (game.utils.start < 5)
                        {
                            game.utils.start++;
                        }
                        else
                        {
                            game.utils.start = 0;
                        }

                        if (game.utils.start < 4){
                            optionMenu[selectedMenuItem].name = "start: biome " + game.utils.start.ToString();
                        }
                        else if (game.utils.start == 4){
                            optionMenu[selectedMenuItem].name = "start: boss";
                        }
                        else if (game.utils.start == 5){
                            optionMenu[selectedMenuItem].name = "start: win";
                        }
                    }
                    else if (optionMenu[selectedMenuItem].ID == 24)
                    {
                        // Hands off to ui.restorePurchases and stays on the options screen.
                        game.utils.snd.playSnd("menu_accept");
                        game.utils.ui.restorePurchases();
                    }
                    game.utils.input.trashButtons();
                }

                // Runs on every OPTION frame whether or not input arrived. The bgm, sfx and
                // screenshake labels at indexes 1, 2 and 3 therefore always match the sound
                // manager and utils.shake, even if those were changed outside this menu.
                if (!game.utils.snd.isMute())
                {
                    optionMenu[1].name = "bgm: on";
                }
                else
                {
                    optionMenu[1].name = "bgm: off";
                }
				
				if (!game.utils.snd.isMuteSFX())
                {
                    optionMenu[2].name = "sfx: on";
                }
                else
                {
                    optionMenu[2].name = "sfx: off";
                }

                if (game.utils.shake)
                {
                    optionMenu[3].name = "screenshake: on";
                }
                else
                {
                    optionMenu[3].name = "screenshake: off";
                }
            }

            else if (menuState == "CLASS")
            {
                // The class carousel uses playerClasses.active as its cursor, not
                // selectedMenuItem. Its update runs before input each frame. setActive is only
                // called with active±1, and only while the result stays within [0,
                // classes.Count-1].
                game.utils.playerClasses.update(elapsed);

                if (game.utils.input.checkInput("NAV_UP") && game.utils.playerClasses.active > 0)
                {
                    game.utils.playerClasses.setActive(game.utils.playerClasses.active - 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && game.utils.playerClasses.active < game.utils.playerClasses.classes.Count - 1)
                {
                    game.utils.playerClasses.setActive(game.utils.playerClasses.active + 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // canPlay gates the start of a run. On success, the chosen class's relative ID
                    // is stored in utils.playerClass and GAME is requested through toState. On
                    // failure the player gets a shake of 5 and the denied sound, and the carousel
                    // stays open.
                    if (game.utils.playerClasses.canPlay())
                    {
                        game.utils.snd.playSnd("transition");

                        game.utils.playerClass = game.utils.playerClasses.classes[game.utils.playerClasses.active].getRelativeID();

                        game.utils.toState = "GAME";
                        game.utils.input.trashButtons();
                    }
                    else
                    {
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("denied");
                    }

                }
                else if (game.utils.input.checkInput("NAV_BACK"))
                {
                    // Backing out always resets gamemode to STANDARD, even if ENDLESS was picked.
                    // It returns to START rather than rootState, with the START cursor restored
                    // from previousSelectedItem.
                    game.utils.gamemode = "STANDARD";
                    selectedMenuItem = previousSelectedItem;
                    previousSelectedItem = 0;
                    menuState = "START";
                    game.utils.snd.playSnd("menu_back");
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "ITEMS")
            {
                // Browse-only carousel driven by itemClasses.active; OK only triggers a shake of
                // 5.
                game.utils.itemClasses.update(elapsed);

                if (game.utils.input.checkInput("NAV_UP") && game.utils.itemClasses.active > 0)
                {
                    game.utils.itemClasses.setActive(game.utils.itemClasses.active - 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && game.utils.itemClasses.active < game.utils.itemClasses.classes.Count - 1)
                {
                    game.utils.itemClasses.setActive(game.utils.itemClasses.active + 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    game.utils.screenshake = 5;
                }
                else if (game.utils.input.checkInput("NAV_BACK"))
                {
                    // Returns to the root screen and restores the parent's cursor. The item
                    // carousel keeps its active index for the next visit.
                    selectedMenuItem = previousSelectedItem;
                    previousSelectedItem = 0;
                    menuState = rootState;
                    game.utils.snd.playSnd("menu_back");
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "PALETTE")
            {
                // The cursor and paletteManager.active move together, and they were made equal on
                // entry, so the bounds check on selectedMenuItem also bounds the palette index.
                // Example: with 3 unlocked palettes and active at 2, DOWN is blocked because 2 < 2
                // is false. The palette is applied as soon as the cursor moves.
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.paletteManager.setPalette(game.utils.paletteManager.active - 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < game.utils.paletteManager.unlockedPalettes.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.paletteManager.setPalette(game.utils.paletteManager.active + 1);
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // OK keeps the currently applied palette, returns to the root and saves.
                    // PALETTE has no NAV_BACK case, so this is the only way out.
                    selectedMenuItem = previousSelectedItem;
                    previousSelectedItem = 0;
                    menuState = rootState;
                    game.utils.snd.playSnd("menu_accept");
                    game.utils.storage.save();
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "QUIT")
            {
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < confirmMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    if (confirmMenu[selectedMenuItem].ID == 14)
                    {
                        selectedMenuItem = 0;
                        game.profileGold += game.utils.coins;
                        game.utils.storage.save();
                        game.utils.toState = "MAIN";
                        game.utils.snd.playSnd("transition");
                        game.utils.snd.stopBGM();
                        game.utils.snd.clearMusicBank();
                    }
                    else if (confirmMenu[selectedMenuItem].ID == 15)
                    {
                        selectedMenuItem = previousSelectedItem;
                        previousSelectedItem = 0;
                        menuState = rootState;
                        game.utils.snd.playSnd("menu_back");
                    }
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "RESTART")
            {
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < confirmMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    if (confirmMenu[selectedMenuItem].ID == 14)
                    {
                        selectedMenuItem = 0;
                        game.profileGold += game.utils.coins;
                        game.utils.storage.save();
                        game.utils.toState = "GAME";
                        game.utils.snd.playSnd("transition");
                        game.utils.snd.stopBGM();
                        game.utils.snd.clearMusicBank();
                    }
                    else if (confirmMenu[selectedMenuItem].ID == 15)
                    {
                        selectedMenuItem = previousSelectedItem;
                        previousSelectedItem = 0;
                        menuState = rootState;
                        game.utils.snd.playSnd("menu_back");
                    }
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "RESET")
            {
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < confirmMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    if (confirmMenu[selectedMenuItem].ID == 14)
                    {
                        selectedMenuItem = previousSelectedItem;
                        previousSelectedItem = 0;
                        menuState = rootState;
                        game.utils.screenshake = 100;
                        game.utils.progressManager.resetProgress();
                        game.utils.snd.playSnd("menu_back");
                    }
                    else if (confirmMenu[selectedMenuItem].ID == 15)
                    {
                        selectedMenuItem = previousSelectedItem;
                        previousSelectedItem = 0;
                        menuState = rootState;
                        game.utils.snd.playSnd("menu_back");
                    }
                    game.utils.input.trashButtons();
                }
            }
            else if (menuState == "START")
            {
                if (game.utils.input.checkInput("NAV_UP") && selectedMenuItem > 0)
                {
                    selectedMenuItem--;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_DOWN") && selectedMenuItem < startMenu.Count - 1)
                {
                    selectedMenuItem++;
                    game.utils.snd.playSnd("menu_move");
                }
                else if (game.utils.input.checkInput("NAV_OK"))
                {
                    // Normal and endless differ only in the gamemode they set. Both go on to the
                    // class carousel and save the START cursor so that backing out of CLASS lands
                    // on the same row.
                    if (startMenu[selectedMenuItem].ID == 26)
                    {
                        game.utils.gamemode = "STANDARD";
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "CLASS";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (startMenu[selectedMenuItem].ID == 27)
                    {
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "CLASS";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (startMenu[selectedMenuItem].ID == 28)
                    {
                        game.utils.gamemode = "ENDLESS";
                        previousSelectedItem = selectedMenuItem;
                        selectedMenuItem = 0;
                        menuState = "CLASS";
                        game.utils.snd.playSnd("menu_accept");
                    }
                    else if (startMenu[selectedMenuItem].ID == 29)
                    {
                        game.utils.gamemode = "TUTORIAL";
                        game.utils.snd.playSnd("transition");

                        game.utils.playerClass = 0;
                        game.utils.toState = "GAME";
                        game.utils.input.trashButtons();
                    }
                    else if (startMenu[selectedMenuItem].ID == 100)
                    {
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("denied");
                    }

                    game.utils.input.trashButtons();
                }
                else if (game.utils.input.checkInput("NAV_BACK"))
                {
                    selectedMenuItem = previousSelectedItem;
                    previousSelectedItem = 0;
                    menuState = rootState;
                    game.utils.snd.playSnd("menu_back");
                    game.utils.input.trashButtons();
                }
            }
        }

        /// <summary>
        /// Every row is centred on x = 90 by subtracting half its measured width. For example, a
        /// 40-pixel label is drawn at x = 70. Rows are spaced 14 pixels apart, so row 2 of the
        /// pause list sits at 100 + 28 = 128. The width is always measured with largeFont, even
        /// when the row is drawn with largeFont_off. The shared Font object f is reused for every
        /// row, so setTxt must come before each measure and draw.
        /// </summary>
        public void draw(SpriteBatch batch, Vector2 root, Font f, Texture2D interfaceSheet)
        {
            if (menuState == "PAUSE")
            {
                foreach (MenuItem e in pauseMenu)
                {
                    int y = 100;
                    // IndexOf scans the list linearly for each row. It finds the right position
                    // because every row is a separate MenuItem instance.
                    int i = pauseMenu.IndexOf(e);

                    f.setTxt(e.name);
                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }                    
                    else
                    { 
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }
            }
            else if (menuState == "MAIN")
            {
                foreach (MenuItem e in mainMenu)
                {
                    // The title list starts higher, at 80, so its seven rows span y = 80 to 164.
                    int y = 80;
                    int i = mainMenu.IndexOf(e);

                    f.setTxt(e.name);
                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }
            }
            else if (menuState == "START")
            {
                foreach (MenuItem e in startMenu)
                {
                    // The start choices sit lower, at 150 to 178 for three rows, without a
                    // heading.
                    int y = 150;
                    int i = startMenu.IndexOf(e);

                    f.setTxt(e.name);
                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }

            }
            else if (menuState == "OPTION")
            {
                // The heading is drawn at y = 86, with the rows starting at 112 below it. The
                // QUIT, RESTART and RESET screens use the same layout.
                f.setTxt("option");
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, 86), game.utils.largeFont);

                foreach (MenuItem e in optionMenu)
                {
                    int y = 112;
                    int i = optionMenu.IndexOf(e);

                    f.setTxt(e.name);

                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }
            }
            else if (menuState == "CLASS")
            {
                // Three-row carousel: the previous class at 174, the active class highlighted at
                // 188, and the next class at 202. A neighbour is drawn only when its index exists,
                // so at either end only two rows appear. This indexes classes[active] without a
                // guard, so the class list must not be empty.
                int top = 174;
                game.utils.playerClasses.draw(batch, f, interfaceSheet);
                if (game.utils.playerClasses.active > 0)
                {
                    f.setTxt(game.utils.playerClasses.classes[game.utils.playerClasses.active - 1].getName());
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top), game.utils.largeFont_off);
                }
                f.setTxt(game.utils.playerClasses.classes[game.utils.playerClasses.active].getName());
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 14), game.utils.largeFont);

                if (game.utils.playerClasses.active < game.utils.playerClasses.classes.Count - 1)
                {
                    f.setTxt(game.utils.playerClasses.classes[game.utils.playerClasses.active + 1].getName());
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 28), game.utils.largeFont_off);
                }
            }
            else if (menuState == "ITEMS")
            {
                // Same three-row carousel layout as CLASS, driven by itemClasses.
                int top = 174;
                game.utils.itemClasses.draw(batch, f, interfaceSheet);
                if (game.utils.itemClasses.active > 0)
                {
                    f.setTxt(game.utils.itemClasses.classes[game.utils.itemClasses.active - 1].getName());
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top), game.utils.largeFont_off);
                }
                f.setTxt(game.utils.itemClasses.classes[game.utils.itemClasses.active].getName());
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 14), game.utils.largeFont);

                if (game.utils.itemClasses.active < game.utils.itemClasses.classes.Count - 1)
                {
                    f.setTxt(game.utils.itemClasses.classes[game.utils.itemClasses.active + 1].getName());
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 28), game.utils.largeFont_off);
                }
            }
            else if (menuState == "PALETTE")
            {
                // Five-row window centred on the active palette. Rows for active-2, active-1,
                // active, active+1 and active+2 are drawn at y = 112, 126, 140, 154 and 168, and
                // only the active row is highlighted. Example: with active = 1 and 3 unlocked
                // palettes, the -2 row is skipped (1 > 1 is false), palettes 0, 1 and 2 are drawn
                // at 126, 140 and 154, and the +2 row is skipped (1 < 1 is false).
                f.setTxt("palette");
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, 86), game.utils.largeFont);

                int top = 112;

                if (game.utils.paletteManager.active > 1)
                {
                    f.setTxt(game.utils.paletteManager.unlockedPalettes[game.utils.paletteManager.active - 2].name);
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top), game.utils.largeFont_off);
                }

                if (game.utils.paletteManager.active > 0)
                {
                    f.setTxt(game.utils.paletteManager.unlockedPalettes[game.utils.paletteManager.active - 1].name);
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 14), game.utils.largeFont_off);
                }

                f.setTxt(game.utils.paletteManager.unlockedPalettes[game.utils.paletteManager.active].name);
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 28), game.utils.largeFont);

                if (game.utils.paletteManager.active < game.utils.paletteManager.unlockedPalettes.Count - 1)
                {
                    f.setTxt(game.utils.paletteManager.unlockedPalettes[game.utils.paletteManager.active + 1].name);
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 42), game.utils.largeFont_off);
                }

                if (game.utils.paletteManager.active < game.utils.paletteManager.unlockedPalettes.Count - 2)
                {

                    f.setTxt(game.utils.paletteManager.unlockedPalettes[game.utils.paletteManager.active + 2].name);
                    f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, top + 56), game.utils.largeFont_off);
                }

            }
            else if (menuState == "QUIT")
            {
                // The three confirm screens draw the same yes/no list and differ only in this
                // heading.
                f.setTxt("? quit ?");
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, 86), game.utils.largeFont);

                foreach (MenuItem e in confirmMenu)
                {
                    int y = 112;
                    int i = confirmMenu.IndexOf(e);

                    f.setTxt(e.name);

                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }
            }
            else if (menuState == "RESTART")
            {
                f.setTxt("? restart ?");
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, 86), game.utils.largeFont);

                foreach (MenuItem e in confirmMenu)
                {
                    int y = 112;
                    int i = confirmMenu.IndexOf(e);

                    f.setTxt(e.name);

                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }
            }
            else if (menuState == "RESET")
            {
                f.setTxt("? reset progress ?");
                f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, 86), game.utils.largeFont);

                foreach (MenuItem e in confirmMenu)
                {
                    int y = 112;
                    int i = confirmMenu.IndexOf(e);

                    f.setTxt(e.name);

                    if (selectedMenuItem == i)
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(90 - f.getTxtMeasure(game.utils.largeFont).X / 2, y + 14 * i), game.utils.largeFont_off);
                    }
                }

            }
        }

        /// <summary>
        /// Returns the raw state string, such as "PAUSE" or "OPTION", for outside code to check
        /// which screen is open.
        /// </summary>
        public string getState()
        {
            return menuState;
        }

        /// <summary>
        /// The meaning depends on the state: it is a row index in list screens, the palette index
        /// in PALETTE, and stale in CLASS and ITEMS, which use their own active index.
        /// </summary>
        public int getSelectedItem()
        {
            return selectedMenuItem;
        }

        /// <summary>
        /// Maps the highlighted start row to a compact code: 0 for normal (26), 1 for endless (28),
        /// 2 for how to play (29), and 3 for anything else, such as locked (100). It reads
        /// startMenu at selectedMenuItem whatever the current state is. The cursor must therefore
        /// be below startMenu.Count (3 after a rebuild, 2 before), or the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int getStartSelectedItemID()
        {

            if (startMenu[selectedMenuItem].ID == 26)
            {
                return 0;
            }
            else if (startMenu[selectedMenuItem].ID == 28)
            {
                return 1;
            }
            else if (startMenu[selectedMenuItem].ID == 29)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Points both the current screen and the return root at root, and zeroes both cursors.
        /// root should be one of the state strings handled in update and draw; any other value
        /// makes both methods do nothing. startMenu is not rebuilt here.
        /// </summary>
        public void reset(string root)
        {
            rootState = root;
            menuState = root;
            selectedMenuItem = 0;
            previousSelectedItem = 0;
        }

        /// <summary>
        /// A single menu row. name is mutable because the option toggles rewrite their labels in
        /// place, while ID stays fixed and is the key the handlers dispatch on.
        /// </summary>
        private class MenuItem
        {
            public string name;
            public int ID;

            public MenuItem(string name, int ID)
            {
                this.name = name;
                this.ID = ID;
            }
        }
    }
}
