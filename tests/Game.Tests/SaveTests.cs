/*
 * Checks the save.xml file in isolated storage: what one game saves is loaded by a new game, and a
 * cut-off file is refused without touching the settings. The assembly attribute turns off parallel
 * tests, since all tests share that file and each Session takes MonoGame's game thread for the
 * thread it runs on.
 */
using System.IO;
using System.IO.IsolatedStorage;
using EverCrawl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// FileMode.Create truncates any earlier save, so the file holds only this text.
        /// </summary>
        static void writeSave(string text)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            using (var stream = store.OpenFile("save.xml", FileMode.Create))
            using (var writer = new StreamWriter(stream))
                writer.Write(text);
        }

        [Fact]
        public void AFreshGameLoadsWhatAnEarlierOneSaved()
        {
            using (var s = new Session())
            {
                s.game.profileGold = 321;
                // From 900 experience the loaded game works out nextLevel 7, asserted below.
                s.utils.progressManager.setProgress(900);
                s.utils.paletteManager.setPalette(2);
                s.utils.playerClasses.classes[1].bought = true;
                s.utils.playerClasses.classes[1].star = 2;
                s.utils.itemClasses.classes[7].star = 3;
                s.utils.gameBeat = true;
                s.utils.shake = false;
                Assert.True(s.utils.storage.save());
            }
            // freshSave false keeps the file just saved, so this game starts from it.
            using (var s = new Session(freshSave: false))
            {
                Assert.Equal(321, s.game.profileGold);
                Assert.Equal(900, s.utils.progressManager.progress);
                Assert.Equal(7, s.utils.progressManager.nextLevel);
                Assert.Equal(2, s.utils.paletteManager.getActive());
                PlayerClasses.PlayerClass archer = s.utils.playerClasses.classes[1];
                // The class was only set bought with a star, yet it loads unlocked.
                Assert.False(archer.locked);
                Assert.True(archer.bought);
                Assert.Equal(2, archer.star);
                Assert.Equal(3, s.utils.itemClasses.classes[7].star);
                Assert.True(s.utils.gameBeat);
                Assert.False(s.utils.shake);
            }
        }

        [Fact]
        public void MalformedSaveLeavesSettingsAsTheyWereAndSavingStillWorks()
        {
            // A save cut off mid-element, so the game starting below must load from broken data.
            writeSave("<saveData><bgm>true</bgm><sfx>");
            using (var s = new Session(freshSave: false))
            {
                Assert.False(s.utils.snd.isMute());
                // Shake is set off so the asserts show a failed load keeps the current value.
                s.utils.shake = false;
                writeSave("<saveData><bgm>true</bgm><sfx>");

                // The cut-off file makes load report false.
                Assert.False(s.utils.storage.load());
                Assert.False(s.utils.shake);
                Assert.False(s.utils.snd.isMute());
                // Saving still succeeds and overwrites the broken file.
                Assert.True(s.utils.storage.save());
            }
        }
    }
}
