/*
 * Saves and restores the player's settings and progress as XML in a file named save.xml in
 * per-user isolated storage. save gathers the sound mute flags, screen shake, gold, progress,
 * palette, class and item progress, the game-beaten flag and the ad state into a saveData struct
 * and serializes it. load reads the struct back and pushes each value into the game and its
 * managers. load reports failure with a false result instead of an exception.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

using System.Xml.Serialization;


namespace EverCrawl
{
    public class StorageHandler
    {
        private Game1 game;
        /// <summary>
        /// Built once in the constructor for saveData and reused by both save and load.
        /// </summary>
        private XmlSerializer serializer;

        public StorageHandler(Game1 game)
        {
            this.game = game;
            serializer = new XmlSerializer(typeof(saveData));
        }

        /**
        * Saves the data
        **/
        public bool save()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain();
            // FileMode.Create makes a new file or empties an existing one. Exceptions from opening
            // or serializing are not caught in save and reach its caller.
            IsolatedStorageFileStream isoStream = isoStore.OpenFile("save.xml", FileMode.Create);

            if (isoStream != null)
            {
                // Create a saveData structure to save
                saveData data;
                // saveData is a struct local, so C# requires every one of its fields to be
                // assigned before it is serialized. A field added to saveData must also be
                // assigned here, or this will not compile.
                data.bgm = game.utils.snd.isMute();
                data.sfx = game.utils.snd.isMuteSFX();
                data.screenshake = game.utils.shake;
                data.gold = game.profileGold;
                data.progress = game.utils.progressManager.progress;
                data.palette = game.utils.paletteManager.getActive();
                data.classProgress = game.utils.playerClasses.saveClassProgress();
                data.itemProgress = game.utils.itemClasses.saveClassProgress();
                data.gameBeat = game.utils.gameBeat;

                // The ad state is stored as -1 while ads are active and as 1 once they are
                // removed; load treats only 1 as removed.
                if (AdManager.activeAd)
                {
                    data.adsRemoved = -1;
                } else
                {
                    data.adsRemoved = 1;
                }
                
                // Write to stream
                isoStream.Seek(0, SeekOrigin.Begin);
                serializer.Serialize(isoStream, data);

                // Truncate the rest of the file
                isoStream.SetLength(isoStream.Position);

                isoStream.Dispose();
                return true;
            }

            return false;
            
        }


        /**
        * Loads the data
        **/
        public bool load()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForDomain();

            try
            {

                IsolatedStorageFileStream isoStream; 
                // FileMode.Open throws when save.xml does not exist yet. The catch turns that into
                // a false result, with no game value changed.
                isoStream = isoStore.OpenFile("save.xml", FileMode.Open);
                if (isoStream != null)
                {
                    // Read the data; the file is closed even when it is malformed, so later saves
                    // can still open it.
                    saveData data;
                    using (isoStream)
                        data = (saveData)serializer.Deserialize(isoStream);

                    // Retrieve save settings for game
                    game.utils.snd.muteBGM(data.bgm);
                    // If any of these calls throws, the values set before it stay applied and load
                    // returns false.
                    game.utils.snd.muteSFX(data.sfx);
                    game.utils.shake = data.screenshake;
                    game.utils.paletteManager.setPalette(data.palette);
                    game.utils.progressManager.setProgress(data.progress);
                    game.profileGold = data.gold;
                    game.utils.playerClasses.loadClassProgress(data.classProgress);
                    game.utils.itemClasses.loadClassProgress(data.itemProgress);
                    game.utils.gameBeat = data.gameBeat;

                    // Any stored value other than 1, such as -1 or 0, switches ads back on.
                    if (data.adsRemoved == 1)
                    {
                        AdManager.activeAd = false;
                    } else
                    {
                        AdManager.activeAd = true;
                    }
                    

                    return true;
                }

            } catch (Exception)
            {
                return false;
            }

            return false;
        }

        // Struct for storable data
        [System.Serializable]
        public struct saveData
        {
            public bool bgm;
            public bool sfx;
            public bool screenshake;
            public bool gameBeat;
            public int progress;
            public int gold;
            public int palette;
            /// <summary>
            /// classProgress and itemProgress hold the strings produced by saveClassProgress and
            /// later passed back to loadClassProgress; this struct does not interpret them.
            /// </summary>
            public string classProgress;
            public string itemProgress;
            public int adsRemoved;

        }
    }
}
