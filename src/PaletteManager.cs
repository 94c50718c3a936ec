/*
 * Defines the selectable four-colour palettes and tracks which are unlocked and which one is
 * active. init builds 35 palettes keyed by their own IDs. Those with unlock level 0 (IDs 0–4)
 * start unlocked and are copied into unlockedPalettes, and activePalette is read from the active
 * key. A palette with a higher level registers with the progress manager, and unlocking it calls
 * back into unlockPalette through game.utils.paletteManager, so that reference must point to this
 * initialised instance by then.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace EverCrawl
{
    public class PaletteManager
    {
        /// <summary>
        /// Key into palettes; it is 0 unless set before init.
        /// </summary>
        public int active;
        /// <summary>
        /// The active palette's own colour array, refreshed whenever active changes through init,
        /// setPalette or resetUnlocks.
        /// </summary>
        public Color[] activePalette;
        public Dictionary<int, Palette> palettes;
        /// <summary>
        /// The subset of palettes the player may pick, holding the same Palette objects as
        /// palettes.
        /// </summary>
        public Dictionary<int, Palette> unlockedPalettes;
        private Game1 game;

        public PaletteManager( Game1 game)
        {
            this.game = game;
        }

        public void init()
        {
            palettes = new Dictionary<int, Palette>();
            unlockedPalettes = new Dictionary<int, Palette>();
            
            palettes.Add(0, new Palette(game, 0, "default", new Color(32, 40, 61), new Color(66, 110, 93), new Color(229, 176, 131), new Color(251, 247, 243), 0));
            palettes.Add(1, new Palette(game, 1, "noir", new Color(47, 47, 47), new Color(88, 88, 88), new Color(180, 180, 180), new Color(247, 247, 247), 0));
            palettes.Add(2, new Palette(game, 2, "pastel", new Color(90, 61, 110), new Color(112, 130, 123), new Color(198, 169, 163), new Color(255, 233, 194), 0));
            palettes.Add(3, new Palette(game, 3, "sepia", new Color(81, 38, 11), new Color(139, 95, 75), new Color(229, 176, 131), new Color(251, 247, 243), 0));
            palettes.Add(4, new Palette(game, 4, "gb", new Color(15, 56, 15), new Color(48, 98, 48), new Color(139, 172, 15), new Color(209, 255, 15), 0));
            // From here on unlock levels are above 0, so these palettes start locked and register
            // with the progress manager as they are constructed.
            palettes.Add(5, new Palette(game, 5, "demi", new Color(33, 30, 32), new Color(85, 85, 104), new Color(160, 160, 139), new Color(233, 239, 236), 1));
            palettes.Add(6, new Palette(game, 6, "soft", new Color(15, 42, 63), new Color(78, 73, 96), new Color(153, 117, 119), new Color(246, 214, 189), 2));
            palettes.Add(7, new Palette(game, 7, "wild", new Color(39, 53, 92), new Color(204, 80, 111), new Color(224, 169, 166), new Color(204, 231, 232), 4));

            palettes.Add(8, new Palette(game, 8, "dream", new Color(70, 66, 94), new Color(91, 118, 141), new Color(224, 155, 162), new Color(255, 227, 209), 5));
            palettes.Add(9, new Palette(game, 9, "ashen", new Color(41, 34, 34), new Color(147, 84, 84), new Color(191, 193, 193), new Color(236, 243, 243), 7));
            palettes.Add(10, new Palette(game, 10, "bubblegum", new Color(15, 101, 117), new Color(220, 116, 136), new Color(243, 207, 185), new Color(254, 244, 244), 8));
            palettes.Add(11, new Palette(game, 11, "accent", new Color(0, 0, 0), new Color(82, 76, 76), new Color(255, 255, 255), new Color(247, 73, 73), 10));
            palettes.Add(12, new Palette(game, 12, "mist", new Color(21, 132, 132), new Color(206, 156, 156), new Color(233, 186, 186), new Color(250, 239, 239), 11));
            palettes.Add(13, new Palette(game, 13, "black n blue", new Color(0, 0, 0), new Color(12, 106, 106), new Color(128, 128, 128), new Color(201, 201, 201), 13));
            palettes.Add(14, new Palette(game, 14, "pale", new Color(56, 81, 81), new Color(150, 169, 169), new Color(227, 227, 227), new Color(255, 255, 255), 14));
            palettes.Add(15, new Palette(game, 15, "red", new Color(83, 64, 64), new Color(175, 83, 83), new Color(251, 70, 70), new Color(240, 173, 173), 16));
            palettes.Add(16, new Palette(game, 16, "idk", new Color(18, 89, 89), new Color(175, 109, 109), new Color(70, 182, 182), new Color(255, 255, 255), 17));
            palettes.Add(17, new Palette(game, 17, "smog", new Color(111, 138, 138), new Color(180, 172, 172), new Color(222, 222, 222), new Color(239, 236, 236), 19));
            palettes.Add(18, new Palette(game, 18, "negative", new Color(255, 255, 255), new Color(222, 222, 222), new Color(150, 150, 150), new Color(0, 0, 0), 20));
            palettes.Add(19, new Palette(game, 19, "hell", new Color(255, 22, 22), new Color(214, 31, 31), new Color(148, 13, 13), new Color(51, 5, 5), 22));

            palettes.Add(20, new Palette(game, 20, "gold", new Color(74, 22, 8), new Color(166, 93, 33), new Color(241, 189, 101), new Color(255, 255, 255), 23));
            palettes.Add(21, new Palette(game, 21, "rust", new Color(72, 20, 20), new Color(66, 89, 110), new Color(209, 139, 128), new Color(205, 229, 227), 25));
            palettes.Add(22, new Palette(game, 22, "purple fever", new Color(91, 11, 91), new Color(162, 42, 198), new Color(255, 128, 224), new Color(244, 220, 236), 26));
            palettes.Add(23, new Palette(game, 23, "faint blu", new Color(58, 39, 58), new Color(85, 111, 145), new Color(176, 150, 170), new Color(223, 206, 217), 28));
            palettes.Add(24, new Palette(game, 24, "pink line", new Color(58, 24, 48), new Color(147, 47, 112), new Color(189, 189, 189), new Color(251, 247, 243), 29));
            palettes.Add(25, new Palette(game, 25, "sour", new Color(24, 53, 58), new Color(69, 125, 120), new Color(208, 219, 138), new Color(255, 255, 255), 31));
            palettes.Add(26, new Palette(game, 26, "gb2", new Color(32, 32, 32), new Color(94, 103, 69), new Color(174, 186, 137), new Color(227, 238, 192), 32));
            palettes.Add(27, new Palette(game, 27, "pitch black", new Color(0, 0, 0), new Color(51, 51, 51), new Color(117, 117, 117), new Color(255, 255, 255), 34));
            
            palettes.Add(28, new Palette(game, 28, "marsh", new Color(32, 54, 61), new Color(108, 66, 110), new Color(160, 184, 142), new Color(255, 255, 255), 35));
            palettes.Add(29, new Palette(game, 29, "camo", new Color(16, 45, 24), new Color(108, 77, 55), new Color(146, 192, 124), new Color(255, 255, 255), 37));
            palettes.Add(30, new Palette(game, 30, "poison", new Color(80, 14, 88), new Color(55, 103, 108), new Color(153, 158, 173), new Color(234, 184, 215), 38));
            palettes.Add(31, new Palette(game, 31, "beach", new Color(48, 13, 39), new Color(56, 105, 168), new Color(232, 128, 120), new Color(255, 255, 255), 39));
            palettes.Add(32, new Palette(game, 32, "graveyard", new Color(0, 0, 0), new Color(104, 64, 102), new Color(166, 162, 135), new Color(255, 255, 255), 40));
            palettes.Add(33, new Palette(game, 33, "halloween", new Color(48, 19, 38), new Color(182, 68, 12), new Color(228, 173, 134), new Color(255, 255, 255), 41));
            palettes.Add(34, new Palette(game, 34, "rainforest", new Color(9, 35, 42), new Color(79, 65, 59), new Color(112, 139, 80), new Color(222, 218, 160), 42));

            // Seeds the unlocked set with the palettes whose locked flag is already false, which
            // at this point means those with unlock level 0.
            foreach (var item in palettes)
            {
                if (!item.Value.locked)
                {
                    unlockPalette(item.Key);
                }
            }

            // active must already be a valid key; otherwise the indexer throws
            // KeyNotFoundException.
            activePalette = palettes[active].getPalette();
        }

        /// <summary>
        /// Switches to any palette key without checking whether it is unlocked; a missing key
        /// throws from the indexer.
        /// </summary>
        public void setPalette(int ID)
        {
            active = ID;
            activePalette = palettes[active].getPalette();
        }

        public int getActive()
        {
            return active;
        }

        /// <summary>
        /// Uses Dictionary.Add, so adding an ID that is already in the set throws
        /// ArgumentException. init and resetUnlocks add each palette at most once, after clearing
        /// or creating the set.
        /// </summary>
        public void unlockPalette(int ID)
        {
            unlockedPalettes.Add(ID, palettes[ID]);
        }

        /// <summary>
        /// Returns to palette 0 and rebuilds the unlocked set from the current locked flags. It
        /// does not change those flags itself, so a palette drops out only if relock was called on
        /// it first.
        /// </summary>
        public void resetUnlocks()
        {
            active = 0;
            activePalette = palettes[active].getPalette();
            unlockedPalettes.Clear();
            foreach (var p in palettes)
            {
                if (!p.Value.locked)
                {
                    unlockPalette(p.Key);
                }
            }
        }


        /// <summary>
        /// One palette: its ID, display name and four colours kept in the order passed, plus a lock
        /// state shared with the progress system through Unlockable.
        /// </summary>
        public class Palette : Unlockable
        {
            public int ID;
            public string name;
            private Color[] colors;
            public bool locked;
            private Game1 game;

            public Palette(Game1 game, int ID, string name, Color colorA, Color colorB, Color colorC, Color colorD, int unlockLevel)
            {
                this.ID = ID;
                this.name = name;
                this.game = game;
                this.locked = true;
                colors = new Color[4];
                colors[0] = colorA;
                colors[1] = colorB;
                colors[2] = colorC;
                colors[3] = colorD;
                
                // Same rule as for item classes: level 0 unlocks immediately, while any higher
                // level leaves the palette locked and registers it for that level.
                if (unlockLevel > 0)
                {
                    game.utils.progressManager.addUnlockable(unlockLevel, this);
                }
                else
                {
                    locked = false;
                }
            }

            /// <summary>
            /// Returns the stored array itself, so writing through activePalette changes this
            /// palette's colours.
            /// </summary>
            public Color[] getPalette()
            {
                return colors;
            }


            #region unlockable implementation

            public string getDescription()
            {
                return "select in palette option";
            }

            public int getType()
            {
                // Type code 1, distinct from the 2 used by item classes.
                return 1;
            }

            public string getUnlockName()
            {
                return name + " palette";
            }

            public void relock()
            {
                locked = true;
            }

            /// <summary>
            /// Unlike relock, which only sets the flag, unlock also adds the palette to the
            /// manager's unlocked set. Calling it while that set already holds this ID throws from
            /// Dictionary.Add.
            /// </summary>
            public void unlock()
            {
                locked = false;
                game.utils.paletteManager.unlockPalette(ID);
            }

            public int getRelativeID()
            {
                return ID;
            }
            #endregion
        }
    }
}
