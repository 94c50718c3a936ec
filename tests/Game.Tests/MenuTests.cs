/*
 * Walks the main menu with Session's navigation calls and checks what each screen changes:
 * options, palettes, item and class upgrades, credits, game mode and reset. Some tests close their
 * Session and open a second one with freshSave: false, so those assertions check what the first
 * session saved rather than live state. Gold and progress are set directly on the game before the
 * menu opens, so each purchase can be read off as a change in gold.
 */
using EverCrawl;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
    // Main menu entries: 0 start, 1 items, 2 option, 3 palette, 4 credits, 5 reset, 6 remove ads.
    public class MenuTests
    {
        [Fact]
        public void OptionsToggleMusicSoundAndShakeAndSaveTheChoice()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                // Each down-then-OK pair toggles one setting in turn: music, then sound effects,
                // then screen shake, as the three asserts below expect.
                s.choose(2);
                s.navDown();
                s.navOk();
                s.navDown();
                s.navOk();
                s.navDown();
                s.navOk();
                Assert.True(s.utils.snd.isMute());
                Assert.True(s.utils.snd.isMuteSFX());
                Assert.False(s.utils.shake);
                // Moves the cursor back to the top entry and confirms it before the session
                // closes.
                s.navUp();
                s.navUp();
                s.navUp();
                s.navOk();
            }
            // A second session reads the existing save and must find all three settings as the
            // first session left them.
            using (var s = new Session(freshSave: false))
            {
                Assert.True(s.utils.snd.isMute());
                Assert.True(s.utils.snd.isMuteSFX());
                Assert.False(s.utils.shake);
            }
        }

        [Fact]
        public void ChoosingAPaletteRecoloursTheFrameAndIsSaved()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                s.choose(3);
                s.navDown();
                s.navOk();
                // The colorizer effect is private to Game1, so it is fetched by reflection to
                // check that the chosen palette reached the shader.
                Effect colorizer = (Effect)typeof(Game1).GetField("colorizer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.game);
                // The expected values are byte channels scaled to 0..1 floats, as the effect
                // parameters hold them.
                Assert.Equal(47 / 255f, colorizer.Parameters["colorA_r"].GetValueSingle());
                Assert.Equal(247 / 255f, colorizer.Parameters["colorD_b"].GetValueSingle());
            }
            using (var s = new Session(freshSave: false))
            {
                // After the reload, the active palette is the one named noir, which shows the
                // choice was saved.
                Assert.Equal("noir", s.utils.paletteManager.palettes[s.utils.paletteManager.active].name);
            }
        }

        [Fact]
        public void UpgradingAnItemSpendsGoldAndIsRefusedWithoutEnough()
        {
            using (var s = new Session())
            {
                s.game.profileGold = 300;
                s.toMainMenu();
                s.choose(1);
                // Seven steps down from the first item land on index 7, the potion; this is
                // checked before any gold is spent.
                for (int i = 0; i < 7; i++)
                    s.navDown();
                Assert.Equal("potion", s.utils.itemClasses.classes[s.utils.itemClasses.active].name);

                // Starting from 300 gold, the upgrade costs 200, leaving 100 and one star. The
                // second attempt, with only 100 left, changes neither the gold nor the star.
                s.classUnlock();
                Assert.Equal(100, s.game.profileGold);
                Assert.Equal(1, s.utils.itemClasses.classes[7].star);

                s.classUnlock();
                Assert.Equal(100, s.game.profileGold);
                Assert.Equal(1, s.utils.itemClasses.classes[7].star);
            }
        }

        [Fact]
        public void CreditsScreenReturnsToTheMenuOnATap()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                s.choose(4);
                // The test waits for toState to be null as well, so the tap is made only after the
                // move to the credits screen has finished.
                Assert.True(s.until(() => s.utils.gamestate == "RWTW" && s.utils.toState == null));
                s.tap(90, 160);
                Assert.True(s.until(() => s.utils.gamestate == "MAIN_MENU" && s.utils.toState == null));
            }
        }

        [Fact]
        public void BuyingAndUpgradingAClassSpendsGoldAndTheRunStartsWithIt()
        {
            using (var s = new Session())
            {
                // 400 gold covers the archer's purchase and one upgrade, at 200 each. Progress 900
                // leaves the archer unlocked, as the locked-class test in RuleTests also relies
                // on.
                s.game.profileGold = 400;
                s.utils.progressManager.setProgress(900);
                s.toMainMenu();
                s.choose(0);
                s.navOk();
                s.navDown();
                PlayerClasses.PlayerClass archer = s.utils.playerClasses.classes[1];

                // The first classUnlock buys the archer (400 to 200) and the second upgrades it to
                // one star (200 to 0).
                s.classUnlock();
                Assert.True(archer.bought);
                Assert.Equal(200, s.game.profileGold);
                s.classUnlock();
                Assert.Equal(1, archer.star);
                Assert.Equal(0, s.game.profileGold);

                s.navOk();
                // Confirming starts a run, and the player in the new dungeon must carry the archer
                // class.
                Assert.True(s.until(() => s.utils.gamestate == "GAME" && s.utils.toState == null));
                Assert.Equal(PlayerClasses.ARCHER, s.game.dungeon.getPlayer().getClass());
            }
        }

        [Fact]
        public void EndlessIsLockedUntilTheGameIsBeaten()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                s.choose(0);
                // Picks the mode entry below the first. Without gameBeat, the two OKs leave the
                // game on the main menu in STANDARD mode, even 60 ticks later.
                s.navDown();
                s.navOk();
                s.navOk();
                s.tick(60);
                Assert.Equal("MAIN_MENU", s.utils.gamestate);
                Assert.Equal("STANDARD", s.utils.gamemode);

                s.navBack();
                // Setting gameBeat marks the game as beaten without playing it; the same menu path
                // then starts an ENDLESS run.
                s.utils.gameBeat = true;
                s.navOk();
                s.navDown();
                s.navOk();
                s.navOk();
                Assert.True(s.until(() => s.utils.gamestate == "GAME" && s.utils.toState == null));
                Assert.Equal("ENDLESS", s.utils.gamemode);
            }
        }

        [Fact]
        public void ResetClearsProgressGoldAndUnlocksOnlyWhenConfirmed()
        {
            using (var s = new Session())
            {
                s.game.profileGold = 500;
                s.utils.progressManager.setProgress(900);
                s.toMainMenu();
                s.choose(5);
                s.navDown();
                // Picking the entry one step down does not reset: gold 500 and progress 900
                // survive.
                s.navOk();
                Assert.Equal(500, s.game.profileGold);
                Assert.Equal(900, s.utils.progressManager.progress);

                // Two OKs confirm the reset. Gold and progress drop to 0, the archer (class 1) is
                // locked again and five palettes remain unlocked.
                s.navOk();
                s.navOk();
                Assert.Equal(0, s.game.profileGold);
                Assert.Equal(0, s.utils.progressManager.progress);
                Assert.True(s.utils.playerClasses.classes[1].locked);
                Assert.Equal(5, s.utils.paletteManager.unlockedPalettes.Count);
            }
            // Reopening the save shows the reset was written to it, not only applied in memory.
            using (var s = new Session(freshSave: false))
            {
                Assert.Equal(0, s.utils.progressManager.progress);
            }
        }
    }
}
