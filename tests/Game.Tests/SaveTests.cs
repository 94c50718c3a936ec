using System.IO;
using System.IO.IsolatedStorage;
using EverCrawl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class SaveTests
    {
        static void writeSave(string text)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            using (var stream = store.OpenFile("save.xml", FileMode.Create))
            using (var writer = new StreamWriter(stream))
                writer.Write(text);
        }

        [Fact]
        public void MalformedSaveLeavesSettingsAsTheyWere()
        {
            writeSave("<saveData><bgm>true</bgm><sfx>");
            using (var game = new Game1())
            {
                game.utils.shake = false;

                Assert.False(game.utils.storage.load());
                Assert.False(game.utils.shake);
                Assert.False(game.utils.snd.isMute());
            }
        }
    }
}
