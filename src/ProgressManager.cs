/*
 * Tracks progress as a running total against fixed level thresholds and unlocks one registered
 * Unlockable per level reached. The constructor builds thresholds for levels 1 to 41, unlockables
 * register under a level through addUnlockable, and nextLevel points at the first level not yet
 * reached. unlock, resetProgress and unlockAll move nextLevel and lock state together and then
 * save.
 */
using System.Collections.Generic;

namespace EverCrawl
{
    public class ProgressManager
    {
        private Dictionary<int, Unlockable> unlockables;
        private Dictionary<int, int> levels;
        public int progress;
        public int nextLevel;
        private Game1 game;

        public ProgressManager(Game1 game)
        {
            this.game = game;
            unlockables = new Dictionary<int, Unlockable>();
            levels = new Dictionary<int, int>();
            progress = 0;
            nextLevel = 1;
            // Level i's threshold is the previous one plus 40 times i, starting at 100: level 2 is
            // 180, level 3 is 300, and level 41 is 34500.
            int levelCap = 41;
            int addition = 40;
            levels.Add(1, 100);
            for (int i = 2; i < levelCap + 1; i++)
            {
                levels.Add(i, levels[i - 1] + (addition * i));
            }
        }

        public void addUnlockable(int level, Unlockable unlockable)
        {
            unlockables.Add(level, unlockable);
        }

        /// <summary>
        /// Unlocks whatever is registered at nextLevel and advances past it; a level with nothing
        /// registered makes the dictionary lookup throw.
        /// </summary>
        public Unlockable unlock()
        {
            unlockables[nextLevel].unlock();
            nextLevel += 1;
            game.utils.storage.save();
            return unlockables[nextLevel - 1];
        }

        public int getCurrentLevelProgress()
        {
            if (nextLevel == 1) { return 0; }
            return levels[nextLevel - 1];
        }

        public int getNextLevelProgress()
        {
            if (levels.ContainsKey(nextLevel))
            {
                return levels[nextLevel];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Unlocks the item of each level whose threshold is at or below progress; every level
        /// matched needs a registered unlockable.
        /// </summary>
        public void setProgress(int progress)
        {
            this.progress = progress;
            foreach (KeyValuePair<int, int> kvp in levels)
            {
                if (kvp.Value <= progress)
                {
                    unlockables[kvp.Key].unlock();
                    nextLevel = kvp.Key + 1;
                }
            }
        }

        public void resetProgress()
        {
            progress = 0;
            nextLevel = 1;
            game.utils.snd.playSnd("reset_progress");
            foreach (KeyValuePair<int, Unlockable> kvp in unlockables)
            {
                unlockables[kvp.Key].relock();
            }
            game.utils.paletteManager.resetUnlocks();
            game.utils.playerClasses.resetBought();
            game.profileGold = 0;
            game.utils.gameBeat = false;
            game.utils.storage.save();
        }

        public void unlockAll()
        {
            resetProgress();
            foreach (KeyValuePair<int, Unlockable> kvp in unlockables)
            {
                unlockables[kvp.Key].unlock();
            }
            game.profileGold = 5000;
            // Places nextLevel one past the cap, so getNextLevelProgress returns -1.
            nextLevel = levels.Count + 1;
            progress = levels[levels.Count];
            game.utils.gameBeat = true;
            game.utils.storage.save();
        }
    }
}
