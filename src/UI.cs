/*
 * Draws the in-run HUD, the pause and main menus, the tutorial overlay and the end-of-run tally,
 * and runs their per-frame logic from the string held in game.utils.gamestate. Update and draw
 * read and write the same fields, so every counter Update advances is what draw shows on the next
 * frame. During play, Update counts deadDelay or winDelay down and then switches to DEAD or WIN
 * and starts a fade. After the fade, scorestate steps through rows, enemies, coins, total and
 * experience, then waits on restart and exit buttons. load must run before Update or draw, and
 * setPlayer must come before any in-game frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace EverCrawl
{
    public class UI
    {
        /// <summary>
        /// interfaceSheet is one atlas; each draw call below takes a hard-coded source rectangle
        /// from it.
        /// </summary>
        private Texture2D interfaceSheet, fadeTex, logo;
        /// <summary>
        /// All of these sprites are created in load, so they stay null until load has run.
        /// </summary>
        private AniSprite fade, barAnim, borders, unlockSpr, unlockSprItem, combatAlert;
        /// <summary>
        /// One Font object serves every text draw, so each Draw must follow its own setTxt; the
        /// last setTxt wins.
        /// </summary>
        private Font f;
        /// <summary>
        /// Assigned only through setPlayer. draw reads it without a null check in every state
        /// except the main screens.
        /// </summary>
        private Player player;
        /// <summary>
        /// Its frame is the start menu's selected item ID, and Update chooses the animation
        /// arguments from that same ID.
        /// </summary>
        private AniSprite startMenuAni;

        /// <summary>
        /// Drawn and animated only while crownPos is not Vector2.Zero.
        /// </summary>
        private AniSprite winCrown;
        /// <summary>
        /// crownPos of Vector2.Zero means no crown. graveStonePos starts at the player's draw
        /// position on death and slides to (66,154).
        /// </summary>
        private Vector2 crownPos, graveStonePos;
        /// <summary>
        /// Per-frame gravestone step, half a unit vector aimed at (66,154), set when the run
        /// switches to DEAD.
        /// </summary>
        private float graveXSpeed, graveYSpeed;

        /// <summary>
        /// The *Current values are what the tally screen shows; each climbs by one per frame toward
        /// its game.utils total. totalActual is rows + 2 × enemies + coins, so 10 rows, 3 enemies
        /// and 5 coins give 21.
        /// </summary>
        private int rowsCurrent, coinsCurrent, enemiesCurrent, totalActual, totalCurrent;
        /// <summary>
        /// scorestate 0 means no tally, 1 to 4 count rows, enemies, coins and total, 5 hands out
        /// experience, and 6 waits on buttons. scorehold counts pause frames after a line finishes,
        /// up to scoreholdTarget.
        /// </summary>
        private int scorestate, scorehold, scoreholdTarget;

        /// <summary>
        /// Frame countdowns: deadDelay runs from the player's death to the DEAD state, winDelay
        /// from setWinCrown to the WIN state. Zero means idle.
        /// </summary>
        private int deadDelay, winDelay;

        /// <summary>
        /// baseXP and requiredXP are the progressManager thresholds of the current and next level.
        /// currentProgress is how much of this run's targetProgress has been moved into
        /// progressManager.progress.
        /// </summary>
        private int baseXP, requiredXP, currentProgress, targetProgress;

        /// <summary>
        /// Gold shown in the HUD, stepped by one per frame toward the player's gold so that changes
        /// roll up.
        /// </summary>
        private int dispGold;

        /// <summary>
        /// Set when the run ends. Cleared by reset and adRevive, which send Update back to the play
        /// branch.
        /// </summary>
        private bool fading;

        /// <summary>
        /// Sub-steps of scorestate 5: 0 fills the bar, 1 plays the level-up animation, 2 waits
        /// progressingdelay frames, 3 shows the unlock, 4 reads the next thresholds.
        /// progressingdelay starts at 50 and is put back to 50 after each use.
        /// </summary>
        private int progressingstate, progressingdelay;
        /// <summary>
        /// Non-null only in progressingstate 3, where draw reads its type, name and description.
        /// </summary>
        private Unlockable unlock;

        /// <summary>
        /// True once getNextLevelProgress returns -1. It skips the experience steps and makes draw
        /// use the full-bar graphic.
        /// </summary>
        private bool maxed;

        /// <summary>
        /// While true, Update plays combatAlert once and then releases the holds.
        /// </summary>
        private bool isCombatAlert;

        /// <summary>
        /// Cycles 0 to 119 in MAIN. draw shows "tap anywhere" while it is below 60, giving 60
        /// frames on and 60 off.
        /// </summary>
        private int tapanywhereflash;

        private Menu menu;

        /// <summary>
        /// Chooses the three-button end screen (restart, exit, ad revive) over the two-button one
        /// in scorestate 6.
        /// </summary>
        private bool adReviveChance;

        /// <summary>
        /// Any non-empty text shows the notice overlay on the pause and main menus. The value
        /// "working.." cannot be dismissed by a tap.
        /// </summary>
        public string IAPMessage;

        /// <summary>
        /// Non-null while a tutorial overlay is open; it then takes over Update's play branch.
        /// </summary>
        private TutorialMessage tut;

        private Game1 game;

        /// <summary>
        /// Only the Menu is built here; every sprite and texture waits for load.
        /// </summary>
        public UI(Game1 game)
        {
            this.game = game;
            tapanywhereflash = 0;
            f = new Font();
            // f starts with three digits of text, though every draw sets its own text before
            // drawing.
            f.setTxt("000");
            scorestate = 0;
            scorehold = 0;
            scoreholdTarget = 60;
            rowsCurrent = 0;
            coinsCurrent = 0;
            enemiesCurrent = 0;
            totalActual = 0;
            totalCurrent = 0;
            currentProgress = 0;
            targetProgress = 0;
            baseXP = 0;
            requiredXP = 0;
            dispGold = 0;
            winDelay = 0;
            progressingstate = 0;
            // 50 frames of pause between the level-up bar animation and the unlock panel.
            progressingdelay = 50;
            maxed = false;
            isCombatAlert = false;
            menu = new Menu(game);
            adReviveChance = false;
            IAPMessage = "";
        }

        /// <summary>
        /// Must run before the first Update or draw, since both use the sprites built here without
        /// checks.
        /// </summary>
        public void load(ContentManager Content)
        {
            interfaceSheet = Content.Load<Texture2D>("Graphics/Interface/ui_sheet");
            fadeTex = Content.Load<Texture2D>("Graphics/Interface/death_fade");
            fade = new AniSprite(Vector2.Zero, fadeTex);
            logo = Content.Load<Texture2D>("Graphics/logo");
            barAnim = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Interface/bar_anim"));
            borders = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Interface/borders"));
            unlockSpr = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Actors/characters"));
            unlockSprItem = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Objects/items"));
            combatAlert = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Interface/combat_alert"));
            winCrown = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Objects/crown"));
            startMenuAni = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Interface/start_menu"));
            // The crown animation has 6 frames. Update loops it while crownPos is set, and
            // setWinCrown picks a starting frame.
            winCrown.setFrameCount(6);
        }

        /// <summary>
        /// Called once per frame. Frame counters such as deadDelay, scorehold and tapanywhereflash
        /// count frames, not elapsed time, so their durations depend on the frame rate.
        /// </summary>
        public void Update(float elapsed)
        {
            // The alert plays without looping. When getDone reports the end, it is reset for the
            // next fight, and the player's hold is released, plus the adversary's when it is an
            // Enemy.
            if (isCombatAlert)
            {
                combatAlert.UpdateFrame(elapsed, false, 8, 13);
                if (combatAlert.getDone())
                {
                    combatAlert.Reset();
                    isCombatAlert = false;
                    player.hold = false;
                    if (game.dungeon.getAdversary() is Enemy)
                        ((Enemy)game.dungeon.getAdversary()).hold = false;
                }
            }

            // On the pause and main menus an open notice takes input in place of the menu. A tap
            // clears it unless it still reads "working..", which stays until removeAds or
            // restorePurchases writes the result.
            if (game.utils.gamestate == "PAUSED" || game.utils.gamestate == "MAIN_MENU")
            {
                if (IAPMessage != "")
                {
                    borders.UpdateFrame(elapsed, true, 4, 12);
                    if (game.utils.input.checkInput("ANYWHERE") && IAPMessage != "working..")
                    {
                        IAPMessage = "";
                    }
                } 
				else
				{
                    menu.update(elapsed, player);
                    // The start menu animation is stepped with different arguments for item 0,
                    // item 3 and the rest. draw shows the frame of the selected item.
                    if (menu.getState() == "START")
                    {
                        if (menu.getStartSelectedItemID() == 0)
                        {
                            startMenuAni.UpdateFrame(elapsed, true, 6, 8);
                        }
                        else if (menu.getStartSelectedItemID() == 3)
                        {
                            startMenuAni.UpdateFrame(elapsed, true, 4, 10);
                        }
                        else
                        {
                            startMenuAni.UpdateFrame(elapsed, true, 16, 10);
                        }
                    }
                }
            }

            if (game.utils.gamestate == "MAIN")
            {
                // The counter wraps from 120 back to 0 in the same frame, so its values run 0 to
                // 119.
                if (tapanywhereflash < 120)
                {
                    tapanywhereflash++;
                    if (tapanywhereflash == 120)
                        tapanywhereflash = 0;
                }
            }

            // The crown animates in any state while a position is set; draw shows it only in WIN
            // and GAME.
            if (crownPos != Vector2.Zero)
            {
                winCrown.UpdateFrame(elapsed, true, 6, 10);
            }

            if (player != null)
            {
                // During the spin skill, a swipe on the SPINNER input starts the spinner once. The
                // !getActive test keeps it from being restarted while it runs.
                if (player.getState() == "SKILL_SPIN" && !player.spin.getActive())
                {
                    if (game.utils.input.checkSwipe("SPINNER", 30))
                        player.spin.activate();
                }
            }

            // Runs during play and after the run ends. Which branch runs depends on fading and
            // scorestate, and player must be set for the later steps.
            if (game.utils.gamestate == "GAME" || game.utils.gamestate == "WIN" || game.utils.gamestate == "DEAD")
            {
                // Fade phase. For DEAD the gravestone moves every frame until it lands inside the
                // window 65 to 67 by 153 to 155, then snaps to (66,154) and stops. The tally
                // starts only once both the fade is done and the stone has landed. A stone that
                // lands first keeps passing the window check with zero speed until the fade ends.
                if (fading && scorestate == 0)
                {
                    fade.UpdateFrame(elapsed, false, 4, 2);
                    if (game.utils.gamestate == "DEAD")
                    {
                        graveStonePos.X += graveXSpeed;
                        graveStonePos.Y += graveYSpeed;
                        // The step is half a unit along a straight line to (66,154), so one
                        // position falls within 0.5 of the target and lands inside both open
                        // windows; the stone cannot jump past them.
                        if (graveStonePos.X > 65 && graveStonePos.X < 67)
                        if (graveStonePos.Y > 153 && graveStonePos.Y < 155)
                        {
                            graveXSpeed = 0;
                            graveYSpeed = 0;
                            graveStonePos.X = 66;
                            graveStonePos.Y = 154;
                            if (fade.getDone())
                            {
                                scorestate = 1;
                                // Starting the death music here, inside the landing check, ties it
                                // to the moment the tally appears.
                                game.utils.snd.triggerBGM("Death", true);
                            }
                        }
                    }
                    else
                    {
                        // WIN has no gravestone, so only the fade decides when the tally starts.
                        if (fade.getDone())
                            scorestate = 1;
                    }
                } 
				else if (scorestate > 0)
				{
                    // A tap during states 1-4 skips straight to the final values and to the
                    // experience step. The experience is what the total adds to totalCurrent, as
                    // in state 3; in state 4 that was already set.
                    if (scorestate < 5 && game.utils.input.checkInput("ANYWHERE"))
                    {
                        // Setting every shown value to its final number keeps the skipped lines
                        // consistent with a tally that ran in full.
                        rowsCurrent = game.utils.rows;
                        enemiesCurrent = game.utils.enemies;
                        coinsCurrent = game.utils.coins;
                        totalActual = game.utils.rows + game.utils.enemies * 2 + game.utils.coins;
                        if (scorestate < 4)
                            targetProgress = totalActual - totalCurrent;
                        totalCurrent = totalActual;
                        scorestate = 5;
                    }
                    // Rows count up one per frame with a beep. Once equal, scorehold rises from 0
                    // to 60 and the step moves on the next frame: 10 rows take 10 counting frames
                    // plus 61 hold frames.
                    if (scorestate == 1)
                    {
                        if (rowsCurrent != game.utils.rows)
                        {
                            rowsCurrent++;
                            game.utils.snd.playSnd("beep", 0.5f, 0f, 0f, "REPLACE", false);
                        } 
						else
						{
                            if (scorehold == scoreholdTarget)
                            {
                                scorestate++;
                                scorehold = 0;
                            } 
							else
							{
                                scorehold++;
                            }
                        }
                    } 
					else if (scorestate == 2)
                    {
                        // Same counting and hold as rows, for enemies. draw shows this value
                        // prefixed "2x" because enemies count double in the total.
                        if (enemiesCurrent != game.utils.enemies)
                        {
                            enemiesCurrent++;
                            game.utils.snd.playSnd("beep", 0.5f, 0f, 0f, "REPLACE", false);
                        } 
						else
						{
                            if (scorehold == scoreholdTarget)
                            {
                                scorestate++;
                                scorehold = 0;
                            } 
							else
							{
                                scorehold++;
                            }
                        }
                    } 
					else if (scorestate == 3)
                    {
                        // Same as rows, for coins. At the end of the hold the total and the
                        // experience target are fixed before the total starts counting.
                        if (coinsCurrent != game.utils.coins)
                        {
                            coinsCurrent++;
                            game.utils.snd.playSnd("beep", 0.5f, 0f, 0f, "REPLACE", false);
                        } 
						else
						{
                            if (scorehold == scoreholdTarget)
                            {
                                scorestate++;
								// targetProgress is only what the total adds beyond totalCurrent.
								// adRevive does not clear totalCurrent, so after a revive only the
								// newly earned part becomes experience. Example: a first tally of
								// 21, then a total of 30 after the revive, gives 9.
								totalActual = game.utils.rows + game.utils.enemies * 2 + game.utils.coins;
								targetProgress = totalActual ;
                                targetProgress -= totalCurrent;
                                scorehold = 0;
                            } 
							else
							{
                                scorehold++;
                            }
                        }
                    }
                    else if (scorestate == 4)
                    {
                        // The total counts up from totalCurrent, so after a revive it resumes from
                        // the earlier tally rather than from 0.
                        if (totalCurrent != totalActual)
                        {
                            totalCurrent++;
                            game.utils.snd.playSnd("beep", 0.5f, 0f, 0f, "REPLACE", false);
                        } 
						else
						{
                            if (scorehold == scoreholdTarget)
                            {
                                scorestate++;
                                scorehold = 0;
                            } 
							else
							{
                                scorehold++;
                            }
                        }
                    }
                    else if (scorestate == 5)
                    {
                        // Experience is given only when a higher level exists and the run is not a
                        // tutorial; otherwise the else branch below pays gold and moves on.
                        if (!maxed && game.utils.gamemode != "TUTORIAL")
                        {
                            if (progressingstate == 0)
                            {
                                // Each frame moves one point from the run into
                                // progressManager.progress. A tap moves the rest at once but
                                // clamps at requiredXP. Example: progress 90, requiredXP 100, 25
                                // to give: the tap adds 10, currentProgress becomes 10, and the
                                // level-up sequence starts with 15 still owed.
                                if (currentProgress != targetProgress)
                                {
                                    if (game.utils.input.checkInput("ANYWHERE"))
                                    {
                                        if (game.utils.progressManager.progress + (targetProgress - currentProgress) < requiredXP)
                                        {
                                            game.utils.progressManager.progress += (targetProgress - currentProgress);
                                            currentProgress = targetProgress;
                                        }
                                        else
                                        {
                                            currentProgress += (requiredXP - game.utils.progressManager.progress);
                                            game.utils.progressManager.progress = requiredXP;
                                        }
                                    }
                                    else
                                    {
                                        currentProgress++;
                                        game.utils.progressManager.progress++;
                                        game.utils.snd.playSnd("progress", "PASSIVE");
                                    }
                                    // Reaching the threshold exactly starts the level-up sequence.
                                    // The leftover amount is handed out after state 4 reads the
                                    // next thresholds.
                                    if (game.utils.progressManager.progress == requiredXP)
                                    {
                                        progressingstate = 1;
                                        game.utils.snd.playSnd("progress_unlock");
                                        game.utils.screenshake = 5;
                                    }
                                }
                                else
                                {
                                    // Reached once all experience is handed out. The run's coins
                                    // are added to the saved gold here, and adRevive takes them
                                    // back if the player revives.
                                    if (game.utils.gamemode != "TUTORIAL")
                                    {
                                        game.profileGold += game.utils.coins;
                                        game.utils.storage.save();
                                    }
                                    // The ad revive is offered only after a death, only once per
                                    // run through player.adRevived, and only when a rewarded ad is
                                    // loaded.
                                    if (!player.adRevived && AdManager.isRewardedLoaded() && game.utils.gamestate == "DEAD")
                                    {
                                        adReviveChance = true;
                                    }
                                    scorestate++;
                                }
                            }
                            else if (progressingstate == 1)
                            {
                                // The bar animation plays once, then is reset so the next level-up
                                // can play it again.
                                barAnim.UpdateFrame(elapsed, false, 7, 10);
                                if (barAnim.getDone())
                                {
                                    barAnim.Reset();
                                    progressingstate = 2;
                                }
                            }
                            else if (progressingstate == 2)
                            {
                                // After the delay, exactly one unlock is taken from
                                // progressManager per level reached, and progressingdelay is
                                // refilled for the next level-up.
                                if (progressingdelay > 0)
                                {
                                    progressingdelay--;
                                }
                                else
                                {
                                    progressingstate = 3;
                                    progressingdelay = 50;
                                    unlock = game.utils.progressManager.unlock();
                                }
                            }
                            else if (progressingstate == 3)
                            {
                                // The unlock panel stays up and animated until a tap. Clearing
                                // unlock on the tap keeps draw from reading it outside state 3.
                                borders.UpdateFrame(elapsed, true, 4, 12);
                                unlockSpr.UpdateFrame(elapsed, true, 4, 8);
                                unlockSprItem.UpdateFrame(elapsed, true, 6, 8);
                                if (game.utils.input.checkInput("ANYWHERE"))
                                {
                                    progressingstate = 4;
                                    unlock = null;
                                }
                            }
                            else if (progressingstate == 4)
                            {
                                // With new thresholds, state 0 resumes handing out any leftover
                                // experience. If the top level was reached, maxed sends the next
                                // frame to the else branch that pays gold.
                                requiredXP = game.utils.progressManager.getNextLevelProgress();
                                baseXP = game.utils.progressManager.getCurrentLevelProgress();
                                if (requiredXP == -1)
                                {
                                    maxed = true;
                                }
                                progressingstate = 0;   
                            }
                        }
                        else
                        {
                            // Maxed or tutorial: gold is paid and saved outside tutorials. A
                            // tutorial never gets the revive offer.
                            if (game.utils.gamemode != "TUTORIAL")
                            {
                                game.profileGold += game.utils.coins;
                                game.utils.storage.save();
                                if (!player.adRevived && AdManager.isRewardedLoaded() && game.utils.gamestate == "DEAD")
                                {
                                    adReviveChance = true;
                                }
                            }
                            else
                            {
                                adReviveChance = false;
                            }
                            scorestate++;
                        }
                    }
                    else if (scorestate == 6)
                    {
                        // The rewarded ad runs outside this loop. Its reward shows up later as
                        // AdManager.rewardedAward, which is polled every frame here and cleared
                        // after one adRevive so it is used only once.
                        if (adReviveChance)
                        {
                            if (AdManager.rewardedAward)
                            {
                                adRevive();
                                AdManager.rewardedAward = false;
                            }
                            // Restart and exit request the next state through game.utils.toState
                            // after trashButtons. The B-suffixed inputs match the three-button
                            // layout that draw shows.
                            if (game.utils.input.checkInput("RESTARTB"))
                            {
                                game.utils.input.trashButtons();
                                game.utils.toState = "GAME";
                            }
                            if (game.utils.input.checkInput("EXITB"))
                            {
                                game.utils.input.trashButtons();
                                game.utils.toState = "MAIN";
                            }
                            if (game.utils.input.checkInput("ADRES"))
                            {
                                // This only starts the ad; the revive happens on a later frame
                                // through rewardedAward.
                                AdManager.showRewardedAd();
                            }
                        }
                        else
                        {
                            // Two-button layout, used when no ad revive is on offer.
                            if (game.utils.input.checkInput("RESTART"))
                            {
                                game.utils.input.trashButtons();
                                game.utils.toState = "GAME";
                            }
                            if (game.utils.input.checkInput("EXIT"))
                            {
                                game.utils.input.trashButtons();
                                game.utils.toState = "MAIN";
                            }
                        }
                    }
                } 
				else if (player != null)
				{
					// Normal play, with no fade and no tally. An open tutorial takes the whole
					// frame, so the gold roll-up and the end-of-run countdowns pause while it is
					// open.
					if (tut != null)
					{
						borders.UpdateFrame(elapsed, true, 4, 12);
						tut.Update(elapsed);
						// Undoes what openTutorial did: music resumes and the player's hold is
						// released once the overlay reports closed.
						if (tut.isClosed())
						{
							tut = null;
							game.utils.snd.resumeBGM();
							player.hold = false; 
						}
					}
					else
					{
						// Steps dispGold one per frame toward the player's gold in either
						// direction, so picking up 5 gold rolls the counter over 5 frames.
						if (dispGold < player.getGold())
						{
							dispGold++;
						} 
						else if (dispGold > player.getGold())
						{
							dispGold--;
						} 

						// The countdown is armed only while deadDelay is 0, so a player who stays
						// DEAD does not restart it. Once it reaches 0 the state has changed and
						// fading sends later frames to another branch.
						if (player.getState() == "DEAD" && deadDelay == 0)
						{
							deadDelay = 100;
						}
						// The 100-frame countdown only runs while gamestate is GAME; pausing stops
						// it.
						if (deadDelay != 0 &&game.utils.gamestate == "GAME")
						{
							deadDelay--;
							if (deadDelay == 0)
							{
								game.utils.gamestate = "DEAD";
								// The thresholds are read here so that the tally's bar and the
								// maxed check use the level the player was on when the run ended.
								requiredXP = game.utils.progressManager.getNextLevelProgress();
								baseXP = game.utils.progressManager.getCurrentLevelProgress();
								if (requiredXP == -1)
								{
									maxed = true;
								}
								fading = true;
								// The stone starts where the player was drawn, and the player is
								// hidden so only the stone is seen moving.
								graveStonePos = player.getDrawPos();
								player.hide();

								//calculate path
								double a = 66 - graveStonePos.X;
								double b = 154 - graveStonePos.Y;
								// atan2(a, b) with a = dx and b = dy gives sin c = dx/r and cos c
								// = dy/r, so sin(π − c) and −cos(π − c) are the unit vector toward
								// (66,154). Example: a stone at (66,54) gives c = 0 and a step of
								// (0, 0.5), reaching the target in 200 frames.
								double c = Math.Atan2(a, b);
								float fAng = (float)((Math.PI) - c);

								double vx = Math.Sin(fAng) * 1;
								double vy = -Math.Cos(fAng) * 1;
								graveXSpeed = (float)vx / 2;
								graveYSpeed = (float)vy / 2;
							}
						}
						// setWinCrown arms the 60-frame countdown. At 0 the run is marked beaten
						// and saved, then the same fade and threshold setup as for a death runs,
						// without a gravestone.
						if (winDelay != 0 && game.utils.gamestate == "GAME")
						{
							winDelay--;
							if (winDelay == 0)
							{
								game.utils.gameBeat = true;
								game.utils.storage.save();
								requiredXP = game.utils.progressManager.getNextLevelProgress();
								baseXP = game.utils.progressManager.getCurrentLevelProgress();
								if (requiredXP == -1)
								{
									maxed = true;
								}
								fading = true;
								game.utils.gamestate = "WIN";
							}

						}
					}
				}
			}
		}

        /// <summary>
        /// Draws per state with SpriteBatch; the last argument of each Draw is the layer depth. The
        /// if/else chains mean one button set at most is drawn per frame.
        /// </summary>
        public void draw (SpriteBatch batch)
        {
            // The top bar and the bottom panel frame every in-run screen, including pause and the
            // end-of-run tally.
            if (game.utils.gamestate != "MAIN" && game.utils.gamestate != "MAIN_MENU" && game.utils.gamestate != "RWTW" && game.utils.gamestate != "RWTW_START")
            {
                batch.Draw(interfaceSheet, new Vector2(0, 0), new Rectangle(0, 0, 180, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                batch.Draw(interfaceSheet, new Vector2(0, 224), new Rectangle(0, 32, 180, 96), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

				// The tutorial's two border strips sit 157 pixels apart, the lower one flipped,
				// around the panel that TutorialMessage.draw fills.
				if (tut != null)
				{
					borders.DrawFrame(batch, new Vector2(0, 45), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.None);
					borders.DrawFrame(batch, new Vector2(0, 45 + 157), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.FlipVertically);
					tut.draw(batch, interfaceSheet, f);
				}

                if (isCombatAlert)
                {
                    combatAlert.DrawFrame(batch, new Vector2(40, 40), 0f, 100, 83);
                }

                // The HUD counters show only before the tally starts; the tally panel takes their
                // place afterward.
                if (scorestate == 0)
                {
                    if (player.getItem() != null)
                    {
                        player.getItem().drawHUD(batch);
                        // A use count is shown only when above 1, so single-use items carry no
                        // number.
                        if (player.getItem().getUses() > 1)
                        {
                            f.setTxt("" + player.getItem().getUses());
                            f.Draw(batch, new Vector2(122 - 5, 18), game.utils.standardFont, 0.9f);
                        }
                        if (player.getItem().inUse())
                        {
                            batch.Draw(interfaceSheet, new Vector2(124, 4), new Rectangle(0, 364, 22, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.9f);
                        }
                        if (player.getItem().isSuper())
                        {
                            batch.Draw(interfaceSheet, new Vector2(125, 5), new Rectangle(22, 364, 20, 20), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
                        }
                    }

                    // Three-digit counter with grey leading zeros in standardFont_off. Each digit
                    // takes 6 pixels, so the value starts at 18, 24 or 30 by length: gold 7 draws
                    // "7" at x 30 and "00" at x 18.
                    f.setTxt("" + dispGold);
                    if (dispGold > 99)
                    {
                        f.Draw(batch, new Vector2(18, 18), game.utils.standardFont, 0.9f);
                    }
                    else if (dispGold > 9)
                    {
                        f.Draw(batch, new Vector2(24, 18), game.utils.standardFont, 0.9f); 
                        f.setTxt("0");
                        f.Draw(batch, new Vector2(18, 18), game.utils.standardFont_off, 0.9f);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(30, 18), game.utils.standardFont, 0.9f);
                        f.setTxt("00");
                        f.Draw(batch, new Vector2(18, 18), game.utils.standardFont_off, 0.9f);
                    }

                    // Same three-digit layout as the gold counter, based at x 49.
                    f.setTxt("" + game.utils.enemies);
                    if (game.utils.enemies > 99)
                    {
                        f.Draw(batch, new Vector2(49, 18), game.utils.standardFont, 0.9f);
                    }
                    else if (game.utils.enemies > 9)
                    {
                        f.Draw(batch, new Vector2(55, 18), game.utils.standardFont, 0.9f);
                        f.setTxt("0");
                        f.Draw(batch, new Vector2(49, 18), game.utils.standardFont_off, 0.9f);
                    }
                    else
                    {
                        f.Draw(batch, new Vector2(61, 18), game.utils.standardFont, 0.9f);
                        f.setTxt("00");
                        f.Draw(batch, new Vector2(49, 18), game.utils.standardFont_off, 0.9f);
                    }

                    // The life display draws itself with the shared sheet and font, so it may
                    // change the text in f.
                    player.getLife().drawHUD(batch, interfaceSheet, f);
                }
            }

            if (game.utils.gamestate == "PAUSED")
            {
                // The pause panel covers the middle of the screen. Below it the three navigation
                // buttons each show the pressed frame, 33 or 42 pixels lower in the sheet, while
                // their input is held.
                batch.Draw(interfaceSheet, new Vector2(0, 32), new Rectangle(360, 0, 180, 192), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                //gamepad//
                if (game.utils.input.checkInput("NAV_UP", true))
                    batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                else
                    batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                
                if (game.utils.input.checkInput("NAV_DOWN", true))
                    batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                else
                    batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                
                if (game.utils.input.checkInput("NAV_OK", true))
                    batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 234, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                else
                    batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 192, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                // Notice overlay: the top line in largeFont and the message in standardFont, each
                // centred by subtracting half its measured width from 90, the middle of the
                // 180-pixel screen.
                if (IAPMessage != "")
                {
                    batch.Draw(interfaceSheet, new Vector2(0, 75), new Rectangle(180, 250, 180, 75), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    borders.DrawFrame(batch, new Vector2(0, 65), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.None);
                    borders.DrawFrame(batch, new Vector2(0, 140), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.FlipVertically);
                    f.setTxt("!!  notice  !!");
                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 79), game.utils.largeFont, 0.05f);
                    f.setTxt(IAPMessage);
                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 100), game.utils.standardFont, 0.05f);
                    f.setTxt("tap anywhere");
                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 130), game.utils.standardFont, 0.05f);
                }

                // The menu draws after the notice, so the notice's layer depths decide what shows
                // on top.
                menu.draw(batch, Vector2.Zero, f, interfaceSheet);
            }
 
            else if (game.utils.gamestate != "RWTW_START" && game.utils.gamestate != "RWTW")
            {
                // The title screen has only the logo and a blinking prompt, with its underline
                // drawn at the same y.
                if (game.utils.gamestate == "MAIN")
                {
                    if (tapanywhereflash < 60)
                    {
                        f.setTxt("tap anywhere");
                        f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 290), game.utils.standardFont, 0.05f);
                        batch.Draw(interfaceSheet, new Vector2(0, 290), new Rectangle(0, 441, 180, 8), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    }
                    
                    batch.Draw(logo, new Vector2(0, 7), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);

               }
                else if (game.utils.gamestate == "MAIN_MENU")
                {
                    batch.Draw(logo, new Vector2(0, 7), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    batch.Draw(interfaceSheet, new Vector2(0, 224), new Rectangle(0, 32, 180, 96), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    if (game.utils.input.checkInput("NAV_UP", true))
                        batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                    if (game.utils.input.checkInput("NAV_DOWN", true))
                        batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                    if (game.utils.input.checkInput("NAV_OK", true))
                        batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 234, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 192, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                    // Four-digit gold counter based at x 153 with grey leading zeros: 42 draws
                    // "42" at x 165 and "00" at x 153. Values above 999 start at 153 and use all
                    // four slots.
                    if (menu.getState() == "CLASS")
                    {
                        batch.Draw(interfaceSheet, new Vector2(48, 66), new Rectangle(0, 291, 84, 59), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        batch.Draw(interfaceSheet, new Vector2(4, 204), new Rectangle(88, 346, 29, 18), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        batch.Draw(interfaceSheet, new Vector2(144, 215), new Rectangle(117, 356, 7, 8), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        f.setTxt("" + game.profileGold);
                        if (game.profileGold > 999)
                        {
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont, 0.9f);
                        }
                        else if (game.profileGold > 99)
                        {
                            f.Draw(batch, new Vector2(159, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("0");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                        else if (game.profileGold > 9)
                        {
                            f.Draw(batch, new Vector2(165, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("00");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                        else
                        {
                            f.Draw(batch, new Vector2(171, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("000");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                    }
                    else if (menu.getState() == "START")
                    {
                        batch.Draw(interfaceSheet, new Vector2(4, 204), new Rectangle(88, 346, 29, 18), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        startMenuAni.DrawFrame(batch, new Vector2(32, 60), 0.5f, 116, 69, 255, menu.getStartSelectedItemID());
                    }
                    else if (menu.getState() == "ITEMS")
                    {
                        batch.Draw(interfaceSheet, new Vector2(48, 71), new Rectangle(0, 291, 84, 59), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        batch.Draw(interfaceSheet, new Vector2(4, 204), new Rectangle(88, 346, 29, 18), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        batch.Draw(interfaceSheet, new Vector2(144, 215), new Rectangle(117, 356, 7, 8), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

                        f.setTxt("" + game.profileGold);
                        if (game.profileGold > 999)
                        {
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont, 0.9f);
                        }
                        else if (game.profileGold > 99)
                        {
                            f.Draw(batch, new Vector2(159, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("0");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                        else if (game.profileGold > 9)
                        {
                            f.Draw(batch, new Vector2(165, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("00");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                        else
                        {
                            f.Draw(batch, new Vector2(171, 215), game.utils.standardFont, 0.9f);
                            f.setTxt("000");
                            f.Draw(batch, new Vector2(153, 215), game.utils.standardFont_off, 0.9f);
                        }
                    }
                    else if (menu.getState() == "MAIN" || menu.getState() == "OPTION")
					{
                        // The small corner graphic shows only on the MAIN page, while the notice
                        // overlay can show on MAIN and OPTION.
                        if (menu.getState() == "MAIN")
						{
                            batch.Draw(interfaceSheet, new Vector2(4, 204), new Rectangle(88, 346, 29, 18), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                        }

                        if (IAPMessage != "")
                        {
                            batch.Draw(interfaceSheet, new Vector2(0, 75), new Rectangle(180, 250, 180, 75), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                            borders.DrawFrame(batch, new Vector2(0, 65), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.None);
                            borders.DrawFrame(batch, new Vector2(0, 140), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.FlipVertically);
                            f.setTxt("!!  notice  !!");
                            f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 79), game.utils.largeFont, 0.05f);
                            f.setTxt(IAPMessage);
                            f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 100), game.utils.standardFont, 0.05f);
                            f.setTxt("tap anywhere");
                            f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 130), game.utils.standardFont, 0.05f);
                        }
                    }
                    // The menu draws on every MAIN_MENU page after the page's own art.
                    menu.draw(batch, Vector2.Zero, f, interfaceSheet);

                }
                else if (player.isInCombat())
                {
                    // While a skill minigame runs, its own widget replaces the attack and pickup
                    // buttons; the skill button below is still drawn.
                    if (player.getState() == "SKILL_SPIN")
                    {
                        player.spin.draw(batch);
                    }
                    else if (player.getState() == "SKILL_BAR")
                    {  
                        player.bar.draw(batch);
                    }
                    else
                    {
                        //ACTION
                        if (game.utils.input.checkInput("ATTACK", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(69, 268), new Rectangle(126, 183, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(69, 268), new Rectangle(126, 141, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }

                        // The pickup button appears only while player.pick is set.
                        if (player.pick != null)
                        {
                            if (game.utils.input.checkInput("PICKUP", true))
                            {
                                batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(42, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            }
                            else
                            {
                                batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(0, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            }
                        }
                    }

                    //SKILL
                    if (game.utils.input.checkInput("SKILL", true) || player.getSkillCooldown() > 0)
                    {
                        // The skill button column is chosen by class index × 42. Row 419 is the
                        // greyed art, used while the button is held or the skill is cooling down.
                        batch.Draw(interfaceSheet, new Vector2(19, 236), new Rectangle(player.getClass() * 42, 419, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    }
                    else
                    {
                        batch.Draw(interfaceSheet, new Vector2(19, 236), new Rectangle(player.getClass() * 42, 397, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    }

                    if (player.getSkillCooldown() > 0)
                    {
                        // The remaining cooldown is printed over the skill button.
                        f.setTxt("" + player.getSkillCooldown());
                        f.Draw(batch, new Vector2(22, 236 + 12), game.utils.standardFont, 0.05f);
                    }
                }
                else if (player.getState() == "SHOP")
                {
                    // In a shop the movement pad is replaced by the same three navigation buttons
                    // as the menus.
                    if (game.utils.input.checkInput("NAV_UP", true))
                        batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(24, 236), new Rectangle(360, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                    if (game.utils.input.checkInput("NAV_DOWN", true))
                        batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 225, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(24, 277), new Rectangle(402, 192, 42, 33), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                    if (game.utils.input.checkInput("NAV_OK", true))
                        batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 234, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    else
                        batch.Draw(interfaceSheet, new Vector2(101, 253), new Rectangle(444, 192, 55, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                }
                else if (scorestate > 0)
                {
                    // During the tally no buttons are drawn until scorestate passes 5, the point
                    // where Update starts reading them.
                    if (scorestate > 5)
                    {
                        if (adReviveChance)
                        {
                            // The three-button layout at x 19, 69 and 119 matches the RESTARTB,
                            // EXITB and ADRES inputs read in scorestate 6.
                            if (game.utils.input.checkInput("RESTARTB", true))
                                batch.Draw(interfaceSheet, new Vector2(19, 252), new Rectangle(180, 191, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            else
                                batch.Draw(interfaceSheet, new Vector2(19, 252), new Rectangle(180, 149, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                            if (game.utils.input.checkInput("EXITB", true))
                                batch.Draw(interfaceSheet, new Vector2(69, 252), new Rectangle(222, 191, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            else
                                batch.Draw(interfaceSheet, new Vector2(69, 252), new Rectangle(222, 149, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                            if (game.utils.input.checkInput("ADRES", true))
                                batch.Draw(interfaceSheet, new Vector2(119, 252), new Rectangle(264, 191, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            else
                                batch.Draw(interfaceSheet, new Vector2(119, 252), new Rectangle(264, 149, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                        }
                        else
                        {
                            // The two-button layout is centred at x 34 and 104 and matches the
                            // RESTART and EXIT inputs.
                            if (game.utils.input.checkInput("RESTART", true))
                                batch.Draw(interfaceSheet, new Vector2(34, 252), new Rectangle(180, 191, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            else
                                batch.Draw(interfaceSheet, new Vector2(34, 252), new Rectangle(180, 149, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);

                            if (game.utils.input.checkInput("EXIT", true))
                                batch.Draw(interfaceSheet, new Vector2(104, 252), new Rectangle(222, 191, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                            else
                                batch.Draw(interfaceSheet, new Vector2(104, 252), new Rectangle(222, 149, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                    }
                }
                else
                {
                    // Exploration: the skill minigame, when running, replaces the three movement
                    // buttons.
                    if (player.getState() == "SKILL_SPIN")
                    {
                        player.spin.draw(batch);
                    }
                    else if (player.getState() == "SKILL_BAR")
                    {
                        player.bar.draw(batch);
                    }
                    else
                    {
                        //LEFT
                        if (game.utils.input.checkInput("MOVELEFT", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(19, 268), new Rectangle(0, 183, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(19, 268), new Rectangle(0, 141, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }

                        //UP
                        if (game.utils.input.checkInput("MOVEUP", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(69, 268), new Rectangle(42, 183, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(69, 268), new Rectangle(42, 141, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }

                        //RIGHT
                        if (game.utils.input.checkInput("MOVERIGHT", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 268), new Rectangle(84, 183, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 268), new Rectangle(84, 141, 42, 42), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                    }
                    //SKILL
                    if (game.utils.input.checkInput("SKILL", true) || player.getSkillCooldown() > 0)
                    {
                        batch.Draw(interfaceSheet, new Vector2(19, 236), new Rectangle(player.getClass() * 42, 419, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    }
                    else
                    {
                        batch.Draw(interfaceSheet, new Vector2(19, 236), new Rectangle(player.getClass() * 42, 397, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                    }

                    if (player.getSkillCooldown() > 0)
                    {
                        f.setTxt("" + player.getSkillCooldown());
                        f.Draw(batch, new Vector2(22, 236 + 12), game.utils.standardFont, 0.05f);
                    }

                    // A pickup takes priority over a shop on the same button slot; the shop art
                    // sits 84 pixels further right in the sheet.
                    if (player.pick != null)
                    {
                        if (game.utils.input.checkInput("PICKUP", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(42, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(0, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                    }
                    else if (player.shop != null)
                    {
                        if (game.utils.input.checkInput("PICKUP", true))
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(126, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                        else
                        {
                            batch.Draw(interfaceSheet, new Vector2(119, 236), new Rectangle(84, 269, 42, 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                        }
                    }
                }
            }

            // Overlay after a run: the tiled fade, then the gravestone on death, then the tally
            // panel once scorestate starts.
            if (game.utils.gamestate == "DEAD" || game.utils.gamestate == "WIN")
            {
                if (fading)
                {
                    fade.DrawFrameTiles(batch, Vector2.Zero, 0.5f, 30, 32, 6, 7);
                    if (game.utils.gamestate == "DEAD")
                    {
                        batch.Draw(game.utils.spriteManager.getTexture("GRAVE"), graveStonePos, new Rectangle(0, 0, 48, 48), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.4f);
                    }
                }

                if (scorestate > 0)
                {
                    // Each tally line appears once scorestate has passed its step, so lines show
                    // in the same order Update counts them.
                    batch.Draw(interfaceSheet, new Vector2(0, 0), new Rectangle(180, 0, 180, 132), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.4f);
                    if (game.utils.gamestate == "DEAD")
                    {
                        batch.Draw(interfaceSheet, new Vector2(40, 10), new Rectangle(0, 449, 101, 24), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.39f);
                    }
                    else if (game.utils.gamestate == "WIN")
                    {
                        batch.Draw(interfaceSheet, new Vector2(40, 10), new Rectangle(101, 449, 101, 24), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.39f);
                    }

                    f.setTxt("steps");
                    f.Draw(batch, new Vector2(12, 50), game.utils.standardFont, 0.3f);
                    // Values are right-aligned at x 169 by subtracting their measured width.
                    f.setTxt("" + rowsCurrent);
                    f.Draw(batch, new Vector2(169 - f.getTxtMeasure(game.utils.standardFont).X, 50), game.utils.standardFont, 0.3f);

                    if (scorestate > 1)
                    {
                        f.setTxt("enemies");
                        f.Draw(batch, new Vector2(12, 59), game.utils.standardFont, 0.3f);
                        // Shown as "2x" and the enemy count, matching the double weight of enemies
                        // in totalActual.
                        f.setTxt("2x" + enemiesCurrent);
                        f.Draw(batch, new Vector2(169 - f.getTxtMeasure(game.utils.standardFont).X, 59), game.utils.standardFont, 0.3f);
                    }

                    if (scorestate > 2)
                    {
                        f.setTxt("coins");
                        f.Draw(batch, new Vector2(12, 68), game.utils.standardFont, 0.3f);
                        f.setTxt("" + coinsCurrent);
                        f.Draw(batch, new Vector2(169 - f.getTxtMeasure(game.utils.standardFont).X, 68), game.utils.standardFont, 0.3f);
                    }

                    if (scorestate > 3)
                    {
                        f.setTxt("total");
                        f.Draw(batch, new Vector2(12, 80), game.utils.standardFont, 0.3f);
                        f.setTxt("" + totalCurrent);
                        f.Draw(batch, new Vector2(169 - f.getTxtMeasure(game.utils.standardFont).X, 80), game.utils.standardFont, 0.3f);
                    }

                    if (scorestate > 4)
                    {
                        if (!maxed)
                        {
                            batch.Draw(interfaceSheet, new Vector2(12, 103), new Rectangle(180, 132, 156, 17), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.3f);
                            // The fill width is the progress share between the two thresholds
                            // times 152 pixels. Example: baseXP 50, requiredXP 100, progress 75
                            // gives 0.5 × 152 = 76 pixels, stretched from a 1-pixel-wide strip.
                            int prog = (int)((float)(game.utils.progressManager.progress - baseXP) / (requiredXP - baseXP) * 152);
                            batch.Draw(interfaceSheet, new Rectangle(14, 113, prog, 5), new Rectangle(336, 142, 1, 5), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.31f);
                            // The level-up animation shows in sub-step 1 and the unlock panel in
                            // sub-step 3, the only sub-step in which unlock is set.
                            if (progressingstate == 1)
                            {
                                barAnim.DrawFrame(batch, new Vector2(8, 107), 0, 164, 17);
                            }
                            else if (progressingstate == 3)
                            {
                                batch.Draw(interfaceSheet, new Vector2(0, 55), new Rectangle(180, 250, 180, 147), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
                                borders.DrawFrame(batch, new Vector2(0, 45), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.None);
                                borders.DrawFrame(batch, new Vector2(0, 45 + 157), 0.05f, 180, 10, 255, 0, 0f, Vector2.Zero, Color.White, SpriteEffects.FlipVertically);
                                f.setTxt("!!  item get  !!");
                                f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 59), game.utils.largeFont, 0.05f);

                                // Type 0 draws a character frame picked by getRelativeID, type 1
                                // shows text only, and type 2 casts the unlock to ItemClass for
                                // its item sprite index.
                                if (unlock.getType() == 0)
                                {
                                    batch.Draw(interfaceSheet, new Vector2(48, 77), new Rectangle(0, 291, 84, 59), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                                    unlockSpr.DrawFrame(batch, new Vector2(66, 80), 0.05f, 48, 48, 255, unlock.getRelativeID());
                                    f.setTxt(unlock.getUnlockName());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 144), game.utils.largeFont, 0.05f);
                                    f.setTxt(unlock.getDescription());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 164), game.utils.standardFont, 0.05f);
                                }
                                else if (unlock.getType() == 1)
                                {
                                    f.setTxt(unlock.getUnlockName());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 114), game.utils.largeFont, 0.05f);
                                    f.setTxt(unlock.getDescription());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 134), game.utils.standardFont, 0.05f);
                                }
                                else if (unlock.getType() == 2)
                                {
                                    batch.Draw(interfaceSheet, new Vector2(48, 77), new Rectangle(0, 291, 84, 59), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                                    unlockSprItem.DrawFrame(batch, new Vector2(72, 96), 0.05f, 32, 32, 255, ((ItemClasses.ItemClass)unlock).sprite);
                                    f.setTxt(unlock.getUnlockName());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 144), game.utils.largeFont, 0.05f);
                                    f.setTxt(unlock.getDescription());
                                    f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 164), game.utils.standardFont, 0.05f);
                                }
                                f.setTxt("tap anywhere");
                                f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.standardFont).X / 2), 190), game.utils.standardFont, 0.05f);
                            }
                        }
                        else
                        {
                            // At the top level a fixed bar graphic replaces the fill.
                            batch.Draw(interfaceSheet, new Vector2(12, 103), new Rectangle(180, 233, 156, 17), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.3f);   
                        }
                    }
                }
            }

            // The crown stays drawn while the run is won or still in play, and reset clears its
            // position.
            if (crownPos != Vector2.Zero)
            {
                if (game.utils.gamestate == "WIN" || game.utils.gamestate == "GAME")
                {
                    winCrown.DrawFrame(batch, crownPos, 0.4f);
                }
            }
        }

        /// <summary>
        /// Must be called before Update reaches the end-of-run steps and before draw in any in-run
        /// state, since both read player directly.
        /// </summary>
        public void setPlayer(Player pl)
        {
            player = pl;
        }

        /// <summary>
        /// Shows the crown at the given spot and frame and arms the 60-frame countdown that Update
        /// turns into the WIN state.
        /// </summary>
        public void setWinCrown (Vector2 crownPos, int frame)
        {
            winCrown.setFrame(frame);
            this.crownPos = crownPos;
            winDelay = 60;
        }

        public void resetMenu(string root)
        {
            menu.reset(root);
        }

        /// <summary>
        /// Clears the tally, fade, crown and experience state for a new run. baseXP, requiredXP and
        /// totalActual are read again when the next run ends, and deadDelay and winDelay return to
        /// 0 through their own countdowns.
        /// </summary>
        public void reset()
        {
            scorestate = 0;
            fading = false;
            fade.Reset();

            rowsCurrent = 0;
            enemiesCurrent = 0;
            coinsCurrent = 0;
            totalCurrent = 0;
            dispGold = 0;

            currentProgress = 0;
            targetProgress = 0;

            progressingstate = 0;

			crownPos = Vector2.Zero;

            adReviveChance = false;
            maxed = false;
        }

        /// <summary>
        /// Update plays the alert and releases the player's hold when it ends.
        /// </summary>
        public void setCombatAlert()
        {
            isCombatAlert = true;
            game.utils.snd.playSnd("combat_start");
        }

        /// <summary>
        /// A revive puts the run back in GAME with the player shown and held for 100 frames. It
        /// also resets the tally and saves. adRevived stops a second revive offer in the same run.
        /// </summary>
        public void adRevive()
        {
            // Showing the player undoes the hide done when the death countdown ended.
            player.setState("ADRES");
            player.show();
            player.adRevived = true;
            player.wait(100);
            adReviveChance = false;
            game.utils.gamestate = "GAME";
            fading = false;
            fade.Reset();
            // Stops the death music that started when the tally appeared.
            game.utils.snd.stopBGM();
            game.utils.snd.clearMusicBank();
            // Gold from this run was already added when the tally finished. It is taken back here
            // because the next tally adds game.utils.coins again.
            game.profileGold -= game.utils.coins;
            adReviveChance = false;
            // scorestate 0 with fading off returns Update to the play branch. totalCurrent is
            // kept, so the next tally grants experience only for the increase.
            scorestate = 0;
            currentProgress = 0;
            game.utils.storage.save();
        }

        /// <summary>
        /// async void: the caller continues at once. "working.." blocks dismissal in Update until
        /// the purchase result replaces it. Ads are turned off only when the result equals the
        /// exact success text, and any result is shown as the notice.
        /// </summary>
        public async void removeAds()
        {
            IAPMessage = "working..";
            string result = await IAPManager.MakePurchase("ec_remove_ads");
            if (result == "purchase successful!")
            {
                AdManager.activeAd = false;
                game.utils.storage.save();
            }
            IAPMessage = result;
        }

        /// <summary>
        /// Same flow as removeAds, with its own success text for a restore.
        /// </summary>
        public async void restorePurchases()
        {
            IAPMessage = "working..";
            string result = await IAPManager.restorePurchases("ec_remove_ads");
            if (result == "purchase restored\nthanks!")
            {
                AdManager.activeAd = false;
                game.utils.storage.save();
            }
            IAPMessage = result;
        }

		/// <summary>
		/// Opens the overlay, plays its sound, pauses the music and holds the player. Update
		/// resumes the music and releases the hold when the overlay closes.
		/// </summary>
		public void openTutorial(string title, string message, string type)
		{
			tut = new TutorialMessage(game, title, message, type);
			game.utils.snd.playSnd("rwtw");
			game.utils.snd.pauseBGM();
			player.hold = true;
			player.wait(1);
		}
			
		public bool isOpenTutorial()
		{
			if (tut != null) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// Hold-to-close tutorial panel. Holding anywhere for 60 frames closes it, letting go
		/// drains the counter one per frame, and draw shows the hold as a growing bar.
		/// </summary>
		private class TutorialMessage
		{
			private string title;
			private string message;
			private string type; //ANYWHERE/END
			private bool closed;
			private int holdclose;
			private Game1 game;

			/// <summary>
			/// Type must be "ANYWHERE" or "END" for Update to ever close it.
			/// </summary>
			public TutorialMessage (Game1 game, string title, string message, string type)
			{
				this.title = title;
				this.message = message;
				this.type = type;
				this.closed = false;
				this.holdclose = 0;
				this.game = game;
			}

			public void Update (float elapsed)
			{
				if (type == "ANYWHERE")
				{
					// The counter rises only while the input is held, and trashButtons follows the
					// close so the same press is not used again.
					if (game.utils.input.checkInput("ANYWHERE", true))
					{
						holdclose++;
						if (holdclose >= 60)
						{
							closed = true;
							game.utils.input.trashButtons();
						}
					}
					else
					{
						if (holdclose > 0)
						{
							holdclose--;
						}
					}
				} 
				else if (type == "END")
				{
					// Same hold-to-close as ANYWHERE, and closing also requests the MAIN state.
					if (game.utils.input.checkInput("ANYWHERE", true))
					{
						holdclose++;
						if (holdclose >= 60)
						{
							closed = true;
							game.utils.input.trashButtons();
							game.utils.toState = "MAIN";
						}
					}
					else
					{
						if (holdclose > 0)
						{
						holdclose--;
						}
					}
				}
			}

			public bool isClosed()
			{
				return closed;
			}

			public void draw(SpriteBatch batch, Texture2D interfaceSheet, Font f)
			{
				// The panel sits 10 pixels below the border strip that UI.draw places at y 45.
				batch.Draw(interfaceSheet, new Vector2(0, 45 + 10), new Rectangle(180, 250, 180, 147), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.1f);
				f.setTxt(title);
				f.Draw(batch, new Vector2(90 - (f.getTxtMeasure(game.utils.largeFont).X / 2), 45 + 14), game.utils.largeFont, 0.05f);
				f.setTxt(message);
				// The message is centred on x 90 one line at a time by DrawMultilineCentered.
				f.DrawMultilineCentered(batch, new Vector2(90, 45 + 43), game.utils.standardFont, 0.05f);
				// The hold bar grows 2 pixels per held frame, reaching 120 pixels at the 60-frame
				// close.
				batch.Draw(interfaceSheet, new Rectangle(30, 45 +27, holdclose * 2, 3), new Rectangle(0, 186, 1, 3), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.03f);
			}
		}
    }
}
