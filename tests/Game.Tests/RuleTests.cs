/*
 * Checks single game rules one at a time. Life and AniSprite are built straight from their
 * constructors; the other rules run through a live Session. The rules covered are progress levels
 * and their rewards, ailments, armor, palette and class locks, touch input, animation cycles,
 * music volume, sound instances and the shop. Private SoundPlayer tables are read by reflection.
 * Expected numbers are worked out from the inputs each test sets, so changing a threshold, price
 * or duration in the game means updating the matching numbers here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using EverCrawl;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Game.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ProgressThresholdsUnlockEachLevelsRewardAndStopAtTheLastLevel()
        {
            using (var s = new Session())
            {
                ProgressManager progress = s.utils.progressManager;
                PaletteManager palettes = s.utils.paletteManager;
                // A fresh profile needs 100 progress to reach the next level.
                Assert.Equal(100, progress.getNextLevelProgress());

                // 179 is one below the next threshold of 180. The current level starts at 100 and
                // the next level is 2; palette 5 is open and palette 6 is still locked.
                progress.setProgress(179);
                Assert.Equal(2, progress.nextLevel);
                Assert.Equal(100, progress.getCurrentLevelProgress());
                Assert.Equal(180, progress.getNextLevelProgress());
                Assert.False(palettes.palettes[5].locked);
                Assert.True(palettes.palettes[6].locked);

                // unlock() returns the next level's reward, palette 6, and adds it to the unlocked
                // set.
                Unlockable next = progress.unlock();
                Assert.Same(palettes.palettes[6], next);
                Assert.Contains(6, palettes.unlockedPalettes.Keys);
            }
            using (var s = new Session())
            {
                // At 34500 there is no further level, reported as -1, and class 6 has been
                // unlocked on the way there.
                s.utils.progressManager.setProgress(34500);
                Assert.Equal(-1, s.utils.progressManager.getNextLevelProgress());
                Assert.False(s.utils.playerClasses.classes[6].locked);
            }
        }

        [Fact]
        public void AilmentsCountDownAndPoisonTakesOnlyItsMarkedHearts()
        {
            using (var s = new Session())
            {
                var life = new Life(6, 6, s.game);
                // Ailment 0 is set with 2. Eleven advances return false and leave life at 6; the
                // twelfth takes life from 6 to 2 and clears the ailment.
                Assert.True(life.setAilment(0, 2));
                for (int turn = 0; turn < 11; turn++)
                    Assert.False(life.advanceAilment());
                Assert.Equal(6, life.getCurrentLife());
                life.advanceAilment();
                Assert.Equal(2, life.getCurrentLife());
                Assert.False(life.hasAilment(0));

                // Ailment 1 can be set twice. It still holds after 14 advances and is gone after
                // the 15th. With nothing active, setAilment(2) is still refused.
                Assert.True(life.setAilment(1));
                Assert.True(life.setAilment(1));
                for (int turn = 0; turn < 14; turn++)
                    life.advanceAilment();
                Assert.True(life.hasAilment(1));
                life.advanceAilment();
                Assert.False(life.hasAilment());
                Assert.False(life.setAilment(2));
            }
        }

        [Fact]
        public void ArmorStopsAPlainHitButNotACriticalOne()
        {
            using (var s = new Session())
            {
                var life = new Life(4, 4, s.game);
                life.addArmor(1);
                // One point of armor absorbs a plain hit of 1: damage returns false and life stays
                // at 4.
                Assert.False(life.damage(1, false));
                Assert.Equal(4, life.getCurrentLife());

                life.addArmor(1);
                // A critical hit gets past the new armor point and costs one heart, 4 to 3. Only
                // the final plain hit of 3 makes damage return true.
                Assert.False(life.damage(1, true));
                Assert.Equal(3, life.getCurrentLife());
                Assert.True(life.damage(3, false));
            }
        }

        [Fact]
        public void OnlyUnlockedPalettesCanBeChosen()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                s.choose(3);
                // Eight steps down would pass index 4 if locked palettes could be chosen; the
                // active palette staying at 4 shows that the choice stops at the unlocked ones.
                for (int i = 0; i < 8; i++)
                    s.navDown();
                s.navOk();
                Assert.Equal(4, s.utils.paletteManager.getActive());
            }
        }

        [Fact]
        public void ALockedClassCanNeitherBeBoughtNorPlayedAndAnUnboughtOneNeedsGold()
        {
            using (var s = new Session())
            {
                s.game.profileGold = 1000;
                s.toMainMenu();
                s.choose(0);
                // With fresh progress, the class one step down is locked. classUnlock spends none
                // of the 1000 gold, and OK neither starts a run nor begins a transition.
                s.navOk();
                s.navDown();
                s.classUnlock();
                s.navOk();
                s.tick(60);
                Assert.Equal(1000, s.game.profileGold);
                Assert.Equal("MAIN_MENU", s.utils.gamestate);
                Assert.Null(s.utils.toState);

                // With progress 900 the class is unlocked, but 199 gold is one short of the 200
                // price paid in MenuTests. So the class stays unbought and OK still does nothing.
                s.game.profileGold = 199;
                s.utils.progressManager.setProgress(900);
                s.classUnlock();
                Assert.False(s.utils.playerClasses.classes[1].bought);
                Assert.Equal(199, s.game.profileGold);
                s.navOk();
                s.tick(60);
                Assert.Null(s.utils.toState);
            }
        }

        [Fact]
        public void ATapOutsideEveryButtonDoesNothingAHeldButtonActsOnceAndADragFollowsTheFinger()
        {
            using (var s = new Session())
            {
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile start = player.getCurrentTile();
                // A tap at (90, 200) hits no button: 30 ticks later the player is on the same tile
                // and the state is still GAME.
                s.tap(90, 200);
                s.tick(30);
                Assert.Same(start, player.getCurrentTile());
                Assert.Equal("GAME", s.utils.gamestate);

                s.pause();
                // After pausing, a button is held for 60 ticks; the up and OK that follow must
                // leave the state at GAME.
                s.hold(45, 293, 60);
                s.navUp();
                s.navOk();
                Assert.Equal("GAME", s.utils.gamestate);

                s.touch(TouchLocationState.Pressed, 90, 246);
                s.tick();
                // A press inside the bar counts as BAR input on the next tick. Moving 5 pixels to
                // the right then counts as a drag east, not west.
                Assert.True(s.utils.input.checkInput("BAR", true));
                s.touch(TouchLocationState.Moved, 95, 246);
                s.tick();
                Assert.True(s.utils.input.checkDrag("BAR", 0, 'E'));
                Assert.False(s.utils.input.checkDrag("BAR", 0, 'W'));
                // Releasing ends the touch, so no finger is left down when the session closes.
                s.touch(TouchLocationState.Released, 95, 246);
                s.tick();
            }
        }

        [Fact]
        public void AnAnimationThatChangesItsFrameCountStillCompletesItsCycles()
        {
            var spr = new AniSprite(Vector2.Zero, null);
            // Ten updates of 0.2 add up to 2.0: six while the frame count is 8, then four at 4
            // frames. getDone must be true even though the count changed midway.
            for (int i = 0; i < 6; i++)
                spr.UpdateFrame(0.2f, true, 8, 10);
            for (int i = 0; i < 4; i++)
                spr.UpdateFrame(0.2f, true, 4, 10);
            Assert.True(spr.getDone());
        }

        [Fact]
        public void MusicDucksAndComesBackAFadeOutStopsItAndAForcedSoundReusesItsStoppedInstance()
        {
            using (var s = new Session())
            {
                s.toMainMenu();
                SoundPlayer snd = s.utils.snd;
                // Music is set to 0.4 and then shifted by 70 percent. After 60 ticks the playing
                // volume is 0.4 × 0.3 = 0.12, while the stored value stays 0.4.
                snd.setBGMVol(0.4f, true);
                snd.triggerBGM("biome_01", true);
                snd.shiftVolPercentage(70);
                s.tick(60);
                Assert.Equal(0.12f, snd.getBGMVol(), 3);
                Assert.Equal(0.4f, snd.getBGMVal(), 3);
                Assert.True(snd.resumeBGM());

                // resetMusicVol brings the playing volume back to the stored 0.4 within 60 ticks.
                snd.resetMusicVol();
                s.tick(60);
                Assert.Equal(0.4f, snd.getBGMVol(), 3);

                // After the fade-out the music can no longer be resumed, yet the stored value is
                // still 0.4.
                snd.musicFadeOut();
                s.tick(90);
                Assert.False(snd.resumeBGM());
                Assert.Equal(0.4f, snd.getBGMVal(), 3);

                snd.triggerBGM("biome_02", true);
                snd.clearMusicBank();
                snd.pauseBGM();

                const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
                var sounds = (Dictionary<string, SoundEffect>)typeof(SoundPlayer).GetField("sounds", field).GetValue(snd);
                var instances = (Dictionary<string, SoundEffectInstance>)typeof(SoundPlayer).GetField("soundInstances", field).GetValue(snd);
                // 882 bytes of 16-bit mono PCM at 44100 Hz make 441 samples, a 10 ms clip. It is
                // put under the key block in the private sounds table.
                sounds["block"] = new SoundEffect(new byte[882], 44100, AudioChannels.Mono);
                for (int i = 0; i < 4; i++)
                {
                    snd.playSnd("block", "FORCE");
                    // Each forced play must end, with every instance stopped within 2 seconds,
                    // before the next one starts. So each later play finds a stopped instance.
                    Assert.True(SpinWait.SpinUntil(() => instances.Values.All(instance => instance.State == SoundState.Stopped), 2000));
                }
                // Four forced plays leave only two instances, block and block0; the stopped ones
                // were reused rather than a new key being added per play.
                Assert.Equal(new[] { "block", "block0" }, instances.Keys);
            }
        }

        [Fact]
        public void TheShopRefusesAPurchaseWithoutGoldAndSellsWithIt()
        {
            using (var s = new Session())
            {
                s.startRun();
                Player player = s.game.dungeon.getPlayer();
                Tile ahead = player.getCurrentTile().getNextTile("N");
                // The tile north of the player becomes a shop, and stepping onto it puts the
                // player in the SHOP state.
                ahead.populate("shop");
                s.moveUp();
                Assert.True(s.until(() => player.getState() == "SHOP"));
                Tile slot = ahead;
                // The watched slot is four tiles north of the shop tile; its entity count is taken
                // before any purchase.
                for (int i = 0; i < 4; i++)
                    slot = slot.getNextTile("N");
                int onSlot = slot.getEntities().Count;

                // With 0 gold, OK buys nothing: gold and the slot's entities stay the same.
                s.navOk();
                s.tick();
                Assert.Equal(0, player.getGold());
                Assert.Equal(onSlot, slot.getEntities().Count);

                // With 500 gold, the same OK spends some of it and adds one entity to the slot.
                player.changeGold(500);
                s.navOk();
                s.tick();
                Assert.True(player.getGold() < 500);
                Assert.Equal(onSlot + 1, slot.getEntities().Count);
            }
        }
    }
}
