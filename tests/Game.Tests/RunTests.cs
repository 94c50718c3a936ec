/*
 * Plays whole runs of a real Game1 through Session, which steps it at a fixed 1/60 s per frame and
 * feeds it taps in game coordinates, then checks the state kept in utils, the dungeon and the UI.
 * Every scene is reached the way a player reaches it, walking the menus with the nav buttons.
 * Waits go through Session.until, which ticks frames until a condition holds, so that screen
 * transitions (toState) finish before anything is asserted.
 */
using System;
using System.Linq;
using System.Reflection;
using EverCrawl;
using Xunit;

namespace Game.Tests
{
    public class RunTests
    {
        [Fact]
        public void HowToPlayStartsTheTutorialWithItsScriptedRows()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                // Start opens the mode list; two steps down reach the entry that the asserts below
                // show starts TUTORIAL mode.
                s.choose(0);
                s.navDown();
                s.navDown();
                s.navOk();
                // toState null means the fade into the run has ended; by default until gives up
                // after 1200 frames, 20 s of game time.
                Assert.True(s.until(() => s.utils.gamestate == "GAME" && s.utils.toState == null));
                Assert.Equal("TUTORIAL", s.utils.gamemode);
                Assert.True(s.utils.ui.isOpenTutorial());

                // A finger held at the screen centre for 60 frames, one second of game time, after
                // which the tutorial overlay must be gone.
                s.hold(90, 160, 60);
                Assert.False(s.utils.ui.isOpenTutorial());
                s.moveUp();
                Player player = s.game.dungeon.getPlayer();
                // The step up must end (state back to IDLE) before the rows are read, or the
                // newest scripted row may not exist yet.
                Assert.True(s.until(() => player.getState() == "IDLE"));
                // The test takes the last row as the top one: walls on tiles 0 and 4, with tile 2
                // between them left open.
                Dungeon.Row top = s.game.dungeon.getRows().Last();
                Assert.IsType<Wall>(top.getTiles()[0].getEntities().Single());
                Assert.Empty(top.getTiles()[2].getEntities());
                Assert.IsType<Wall>(top.getTiles()[4].getEntities().Single());
            }
        }

        [Fact]
        public void PlayerMovesMeetsAnEnemyFightsItToDeathAndPicksUpItsDrop()
        {
            using (var s = new Session())
            {
                // Seed 3 replaces Session's seed 0 before the run is built, so the dungeon, the
                // fight and its drop follow from it.
                s.utils.rand = new Random(3);
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile left = player.getCurrentTile().getNextTile("NW");
                // The skeleton is put on the tile north-west of the player; one tick lets the game
                // see it before the player moves.
                Entity skeleton = left.createEntity("skeleton");
                left.addEntity(skeleton);
                s.tick();

                s.moveUp();
                Assert.True(s.until(() => player.isInCombat()));
                Assert.Same(skeleton, s.game.dungeon.getAdversary());
                // The attack button is tapped over and over, as a player does, until the fight ends.
                for (int taps = 0; taps < 300 && player.isInCombat(); taps++)
                    s.moveUp();

                Assert.False(player.isDead());
                Assert.DoesNotContain(skeleton, left.getEntities());
                // The run's kill count is 1, from this skeleton alone.
                Assert.Equal(1, s.utils.enemies);
                // With seed 3 the drop picked up brings the run's gold from 0 to 5; until waits
                // because the pickup takes frames.
                Assert.True(s.until(() => player.getGold() == 5));
            }
        }

        [Fact]
        public void PauseResumesRestartsAndQuitsBankingTheRunsCoins()
        {
            using (var s = new Session())
            {
                s.startRun();
                s.game.dungeon.getPlayer().changeGold(7);
                s.pause();
                Assert.Equal("PAUSED", s.utils.gamestate);
                // OK on the first pause entry resumes the run.
                s.navOk();
                Assert.Equal("GAME", s.utils.gamestate);

                s.pause();
                // Three steps down and two OKs, the second confirming, restart the run: its 7
                // coins go to the profile and the new run starts at 0.
                for (int i = 0; i < 3; i++)
                    s.navDown();
                s.navOk();
                s.navOk();
                Assert.True(s.until(() => s.utils.gamestate == "GAME" && s.utils.toState == null));
                Assert.Equal(7, s.game.profileGold);
                Assert.Equal(0, s.utils.coins);

                s.game.dungeon.getPlayer().changeGold(3);
                s.pause();
                // Four steps down choose the entry that quits to MAIN; 7 banked before plus 3 from
                // this run makes 10.
                for (int i = 0; i < 4; i++)
                    s.navDown();
                s.navOk();
                s.navOk();
                Assert.True(s.until(() => s.utils.gamestate == "MAIN" && s.utils.toState == null));
                Assert.Equal(10, s.game.profileGold);
            }
        }

        [Fact]
        public void DeathTallyAddsExperienceUnlocksTheNextRewardAndARewardedAdRevives()
        {
            using (var s = new Session())
            {
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                player.changeGold(120);
                // 99 damage kills the player.
                player.damage(99);
                Assert.True(s.until(() => s.utils.gamestate == "DEAD"));
                // Up to 3000 frames for the tally: at 100 experience nextLevel reaches 2 and
                // palette 5 is unlocked.
                Assert.True(s.until(() => s.utils.progressManager.nextLevel == 2, 3000));
                Assert.Equal(100, s.utils.progressManager.progress);
                Assert.False(s.utils.paletteManager.palettes[5].locked);
                // A tap at the centre ends the tally: the run's 120 gold is banked and progress
                // goes on to 120.
                s.tap(90, 160);
                Assert.True(s.until(() => s.game.profileGold == 120));
                Assert.Equal(120, s.utils.progressManager.progress);

                // This tap chooses the rewarded-ad revive; after it the player is alive, flagged
                // adRevived and the profile's gold reads 0.
                s.tap(140, 273);
                Assert.True(s.until(() => s.utils.gamestate == "GAME"));
                Assert.True(player.adRevived);
                Assert.True(s.until(() => player.getState() == "IDLE", 600));
                Assert.False(player.isDead());
                Assert.Equal(0, s.game.profileGold);

                // Dying again and skipping the tally adds only what the run gained since.
                player.changeGold(30);
                player.damage(99);
                // scorestate is private to UI, so reflection reads it; at 1 a tap skips the rest
                // of the tally.
                var scorestate = typeof(UI).GetField("scorestate", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(s.until(() => (int)scorestate.GetValue(s.utils.ui) == 1, 3000));
                s.tap(90, 160);
                // 120 plus the 30 gained since makes 150 gold banked, and progress 120 becomes
                // 150.
                Assert.True(s.until(() => s.game.profileGold == 150, 3000));
                Assert.Equal(150, s.utils.progressManager.progress);
            }
        }

        [Fact]
        public void TakingTheCrownBeatsTheGameAndTheBeatenGameIsSaved()
        {
            using (var s = new Session())
            {
                // The game's own "start: win" setting opens the run at the winning area that
                // follows the boss.
                s.utils.start = 5;
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                // Each step waits for the player to be IDLE, so no tap is lost mid-move, then
                // moves up; at most 20 steps.
                for (int step = 0; step < 20 && !s.utils.gameBeat; step++)
                {
                    s.until(() => player.getState() == "IDLE" || s.utils.gameBeat);
                    s.moveUp();
                }
                Assert.True(s.until(() => s.utils.gamestate == "WIN"));
                // The win screen is tapped until a transition starts (toState set), at most 1000
                // times.
                for (int i = 0; i < 1000 && s.utils.toState == null; i++)
                    s.tap(125, 273);
                Assert.True(s.until(() => s.utils.gamestate == "MAIN" && s.utils.toState == null));
            }
            // freshSave false keeps save.xml, so the new game loads the beaten game written on
            // leaving the win screen.
            using (var s = new Session(freshSave: false))
            {
                Assert.True(s.utils.gameBeat);
            }
        }
    }
}
