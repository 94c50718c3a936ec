/*
 * Tracks a creature's health as an ordered list of slots, each worth two half-points, plus
 * per-slot armor and poison marks and three turn-based ailment counters. It draws the health
 * either as a player HUD or as a small bar centred over the creature. damage and addLife change
 * health one half-point at a time at the end of the list. setAilment, advanceAilment and
 * checkAilments run the counters; when the poison counter runs out, every slot still marked
 * poisoned is removed. When isPlayer is set, each change also queues a HUD effect through
 * game.utils.effectManager at x = 8 + index*12, beside the slot positions drawHUD uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace EverCrawl
{
    public class Life
    {
        /// <summary>
        /// Ailment codes are 0 for poison, 1 for blind and this value for confuse; setAilment,
        /// hasAilment and removeAilment compare against these same codes.
        /// </summary>
        public const int CONFUSED = 3;

        /// <summary>
        /// Capacity in half-points, not slots: max 5 means two full slots and one half slot. setMax
        /// changes it without touching existing slots.
        /// </summary>
        int max;
        /// <summary>
        /// Only the last slot can be half-filled, because addLife only appends or fills the last
        /// slot and damage only trims the last slot.
        /// </summary>
        List<HP> healthPoints;

        /// <summary>
        /// Recomputed on every draw call as the left edge of the bar.
        /// </summary>
        Vector2 drawPos;
        /// <summary>
        /// Gates every HUD effect call, so non-player lives change health without effects.
        /// </summary>
        bool isPlayer;
        // Ailments
        int poisonAilment;
        /// <summary>
        /// Turn counters in which zero means inactive; poison is also tied to the slots marked with
        /// ailment 0.
        /// </summary>
        int blindAilment;
        int confuseAilment;
        /// <summary>
        /// When set, damage changes no slots; it only runs checkAilments and returns false.
        /// </summary>
        bool immortal;
        Game1 game;

        // Creates a life bar of size 'max', and fills it with 'startHP' half points
        public Life(int max, int startHP, Game1 game, bool isPlayer = false, bool immortal = false)
        {
            // game must be assigned before addLife runs, because for a player addLife queues HUD
            // effects through it; the starting fill is also capped at max.
            this.game = game;
            this.max = max;
            healthPoints = new List<HP>();
            this.poisonAilment = 0;
            this.blindAilment = 0;
            this.confuseAilment = 0;
            this.isPlayer = isPlayer;
            this.immortal = immortal;
            addLife(startHP);
        }

        /// <summary>
        /// Draws each slot at x = 9 + index*12 on layer 0.6, picking the sprite by priority:
        /// armored, then poisoned, then full, then half. A poisoned slot therefore shows the same
        /// sprite whether full or half. Outlines for the whole max are drawn behind on layer 0.61,
        /// followed by the icon and remaining turn count of each active ailment.
        /// </summary>
        public void drawHUD(SpriteBatch batch, Texture2D sheet, Font f)
        {
            foreach (HP h in healthPoints)
            {
                // HP does not override equality, so IndexOf matches by reference and yields this
                // slot's position.
                int index = healthPoints.IndexOf(h);
                if (h.getArmored())
                {
                    batch.Draw(sheet, new Vector2(9 + index * 12, 4), new Rectangle(11, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                }
                else if (h.getAilment() == 0)
                {
                    batch.Draw(sheet, new Vector2(9 + index * 12, 4), new Rectangle(33, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                }
                else if (h.isfull())
                {
                    batch.Draw(sheet, new Vector2(9 + index * 12, 4), new Rectangle(0, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                }
                else
                {
                    batch.Draw(sheet, new Vector2(9 + index * 12, 4), new Rectangle(77, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                }
            }
            // If it's even
            if (max % 2 == 0)
            {
                // An even max needs only whole outlines; for example, max 6 draws slots 0 to 2.
                for(int i = 0; i < max/2; i++)
                {
                    batch.Draw(sheet, new Vector2(9 + i * 12, 4), new Rectangle(22, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.61f);
                }
            }
            // If it's odd (max is the odd value)
            else
            {
                // An odd max ends in one extra half-slot outline. Example: max 5 draws two full
                // outlines and the half outline at slot 2; max 1 draws only the half outline, at
                // slot 0.
                int n = max / 2;
                for (int i = 0; i < n; i++)
                {
                    batch.Draw(sheet, new Vector2(9 + i * 12, 4), new Rectangle(22, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.61f);
                }
                batch.Draw(sheet, new Vector2(9 + n * 12, 4), new Rectangle(66, 128, 11, 13), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.61f);
            }
            // All three ailment icons use the same position (0,32). Each count is centred on x 9
            // by subtracting half its measured width and drawn at scale 0.5.
            if (poisonAilment > 0)
            {
                batch.Draw(sheet, new Vector2(0, 32), new Rectangle(360, 372, 17, 25), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                f.setTxt(poisonAilment.ToString());
                f.Draw(batch, new Vector2(9 - f.getTxtMeasure(game.utils.standardFont).X /2, 48), game.utils.standardFont, 0.5f);
            }
            if (blindAilment > 0)
            {
                batch.Draw(sheet, new Vector2(0, 32), new Rectangle(377, 372, 17, 25), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                f.setTxt(blindAilment.ToString());
                f.Draw(batch, new Vector2(9 - f.getTxtMeasure(game.utils.standardFont).X / 2, 48), game.utils.standardFont, 0.5f);
            }
            if (confuseAilment > 0)
            {
                batch.Draw(sheet, new Vector2(0, 32), new Rectangle(411, 372, 17, 25), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.6f);
                f.setTxt(confuseAilment.ToString());
                f.Draw(batch, new Vector2(9 - f.getTxtMeasure(game.utils.standardFont).X / 2, 48), game.utils.standardFont, 0.5f);
            }
        }

        /* Function for drawing life bar */
        public void draw(SpriteBatch batch, Vector2 center, float depth)
        {
            // Each slot is 9 px wide, so a 4-slot bar is 36 px wide and starts 18 px left of
            // center. Poison marks are not shown in this bar.
            int distX = healthPoints.Count * 9;
            // Calculate new center with the width of the lifebar
            drawPos = new Vector2(center.X - (distX/2), center.Y);
            foreach (HP h in healthPoints)
            {
                int index = healthPoints.IndexOf(h);
                if (h.getArmored())
                {
                    batch.Draw(game.utils.spriteManager.getTexture("LIFE"), new Vector2(drawPos.X + (index * 9), drawPos.Y), new Rectangle(9, 0, 9, 8), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, depth);
                }
                else if(h.isfull())
                {
                    batch.Draw(game.utils.spriteManager.getTexture("LIFE"), new Vector2(drawPos.X + (index * 9), drawPos.Y), new Rectangle(0, 0, 9, 8), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, depth);
                }
                else
                {
                    batch.Draw(game.utils.spriteManager.getTexture("LIFE"), new Vector2(drawPos.X + (index * 9), drawPos.Y), new Rectangle(18, 0, 9, 8), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, depth);
                }
            }
        }

        /// <summary>
        /// Removes up to 'damage' half-points from the end and returns true if no slots remain,
        /// either on entry or during the loop. A non-critical point that meets an armored last slot
        /// only strips its armor; a critical point strips the armor and still does damage. Example
        /// with two full slots, the last armored, and damage 3 (not critical): the first point
        /// strips armor, the second halves the last slot, the third removes it, leaving 2
        /// half-points.
        /// </summary>
        public bool damage(int damage, bool critical)
        {
            if (!immortal)
            {
                // If HP pool is already 0
                if (healthPoints.Count <= 0)
                {
                    checkAilments();
                    return true;
                }
                // Set when a full slot is halved and more points follow, so the next iteration,
                // which removes that same slot, shows the whole-slot HP_LOSS effect instead of
                // only the left half.
                bool rightOnlyDone = false;
                for (int i = 0; i < damage; i++)
                {
                    // Read again on every iteration because removals change which slot is last.
                    HP curHP = healthPoints[healthPoints.Count - 1];
                    // If armor is not critted, and hits an armor, armor is removed, but no damage is done
                    if (curHP.getArmored() && !critical)
                    {
                        curHP.setArmored(false);
                        if (isPlayer)
                        {
                            int idx = healthPoints.IndexOf(curHP);
                            game.utils.effectManager.addEffectHUD("ARMOR_LOSS", new Vector2(8 +(idx*12),4), 0.5f);
                        }
                    }
                    // If armor is crit or it doesn't hit an armor
                    else
                    {
                        // If the hp is a crit over an armor
                        if (critical && curHP.getArmored())
                        {
                            curHP.setArmored(false);
                        }
                        // If it is a half life
                        if (!healthPoints[healthPoints.Count - 1].isfull())
                        {
                            if (isPlayer)
                            {
                                int idx = healthPoints.IndexOf(curHP);
                                if (rightOnlyDone)
                                {
                                    game.utils.effectManager.addEffectHUD("HP_LOSS", new Vector2(8 + (idx * 12), 4), 0.5f);
                                    rightOnlyDone = false;
                                }
                                else
                                {
                                    game.utils.effectManager.addEffectHUD("HP_LOSS_LEFT", new Vector2(8 + (idx * 12), 4), 0.5f);
                                }
                            }
                            healthPoints.Remove(curHP);
                        }
                        // If it is a full life
                        else
                        {
                            healthPoints[healthPoints.Count - 1].setHalf();
                            if (isPlayer)
                            {
                                // If halving happens on the final point, only the right half is
                                // shown lost.
                                if (i != damage - 1)
                                {
                                    rightOnlyDone = true;
                                }
                                else
                                {
                                    int idx = healthPoints.IndexOf(curHP);
                                    game.utils.effectManager.addEffectHUD("HP_LOSS_RIGHT", new Vector2(8 + (idx * 12), 4), 0.5f);
                                }
                            }
                        }
                    }
                    // Stops as soon as the list is empty; any remaining points are dropped.
                    if (healthPoints.Count <= 0)
                    {
                        checkAilments();
                        return true;
                    }
                }
            }
            checkAilments();
            return false;
        }
        /* Ailments */
        public void setRandomArmored()
        {
            // Only unarmored slots with no ailment qualify; if none qualify, nothing changes.
            List<HP> validHPs = new List<HP>();
            foreach (HP h in healthPoints)
            {
                if (!h.getArmored() && h.getAilment() == -1)
                {
                    validHPs.Add(h);
                }
            }
            if (validHPs.Count > 0)
            {
                int i = game.utils.rand.Next(0, validHPs.Count);
                validHPs[i].setArmored(true);
                if (isPlayer)
                {
                    int idx = healthPoints.IndexOf(validHPs[i]);
                    game.utils.effectManager.addEffectHUD("ARMOR_GAIN", new Vector2(8 + (idx * 12), 4), 0.5f);
                }
            }
        }
        /// <summary>
        /// Advances every active counter by one tick and returns true if no slots remain. When
        /// poison reaches zero, every slot still marked poisoned is removed wherever it sits in the
        /// list. Example: 3 slots, 2 of them marked, poison at 1 leaves a single slot.
        /// </summary>
        public bool advanceAilment()
        {
            if (poisonAilment > 0)
            {
                poisonAilment--;
                if (poisonAilment == 0)
                {
                    // Marked slots are gathered first because removing from healthPoints inside a
                    // foreach over it would throw.
                    List<HP> validHPs = new List<HP>();
                    foreach (HP h in healthPoints)
                    {
                        if (h.getAilment() == 0)
                        {
                            validHPs.Add(h);
                        }
                    }
                    foreach (HP h in validHPs)
                    {
                        healthPoints.Remove(h);
                        // Set once per removed slot, always to the same value.
                        game.utils.screenshake = 5;
                    }
                }
            }
            if (blindAilment > 0)
            {
                blindAilment--;
            }
            if (confuseAilment > 0)
            {
                confuseAilment--;
            }
            // If this life is done
            if (healthPoints.Count <= 0)
            {
                return true;
            }
            // If there's still hp
            return false;
        }
        /// <summary>
        /// Returns whether anything was applied. Poison marks up to ailmentCount distinct random
        /// slots that are unarmored and carry no ailment. Its counter starts at 10 and gains 2 for
        /// each further mark: a fresh poison marking 3 slots ends at 14. With no eligible slot,
        /// poison is not applied and the result is false. Blind and confuse ignore ailmentCount;
        /// they start at 10 and gain 5 when reapplied. Any other code returns false.
        /// </summary>
        public bool setAilment(int ailment, int ailmentCount = 1)
        {
            bool hit = false;
            // Poison
            if (ailment == 0)
            {
                List<HP> validHPs = new List<HP>();
                foreach (HP h in healthPoints)
                {
                    if (!h.getArmored() && h.getAilment() == -1)
                    {
                        validHPs.Add(h);
                    }
                }
                for (int i = 0; i < ailmentCount; i++)
                {
                    if (validHPs.Count > 0)
                    {
                        int j = game.utils.rand.Next(0, validHPs.Count);
                        validHPs[j].setAilment(ailment);
                        if (ailment == 0)
                        {
                            if (poisonAilment == 0)
                            {
                                poisonAilment = 10;
                            }
                            else
                            {
                                poisonAilment += 2;
                            }
                        }
                        // Dropping the picked slot keeps one slot from being marked twice; once
                        // the list is empty, later passes do nothing.
                        validHPs.Remove(validHPs[j]);
                        hit = true;
                    }
                }
            }
            // Blind
            else if (ailment == 1)
            {
                if (blindAilment == 0)
                {
                    blindAilment = 10;
                }
                else
                {
                    blindAilment += 5;
                }
                hit = true;
            }
            // Confuse
            else if (ailment == CONFUSED)
            {
                if (confuseAilment == 0)
                {
                    confuseAilment = 10;
                }
                else
                {
                    confuseAilment += 5;
                }
                hit = true;
            }
            return hit;
        }
        /// <summary>
        /// True if any of the three counters is still running.
        /// </summary>
        public bool hasAilment()
        {
            if(poisonAilment > 0
                || blindAilment > 0
                || confuseAilment > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks one ailment code; an unknown code returns false.
        /// </summary>
        public bool hasAilment(int ailment)
        {
            if(ailment == 0)
            {
                if(poisonAilment > 0)
                {
                    return true;
                }
            }
            else if(ailment == 1)
            {
                if(blindAilment > 0)
                {
                    return true;
                }
            }
            else if(ailment == CONFUSED)
            {
                if (confuseAilment > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clears all three counters and unmarks poisoned slots, with the same effect as
        /// removeAllAilments.
        /// </summary>
        public void removeAilment()
        {
            poisonAilment = 0;
            foreach (HP h in healthPoints)
            {
                if (h.getAilment() == 0)
                {
                    h.removeAilment();
                }
            }
            blindAilment = 0;
            confuseAilment = 0;
        }
        /// <summary>
        /// Clears only the given ailment. For poison it also unmarks the slots, so a later
        /// advanceAilment will not remove them.
        /// </summary>
        public void removeAilment(int ailment)
        {
            // Poison
            if (ailment == 0)
            {
                poisonAilment = 0;
                foreach (HP h in healthPoints)
                {
                    if(h.getAilment() == 0)
                    {
                        h.removeAilment();
                    }
                }
            }
            // Blind
            else if (ailment == 1)
            {
                blindAilment = 0;
            }
            // Confuse
            else if (ailment == CONFUSED)
            {
                confuseAilment = 0;
            }
        }
        public void removeAllAilments()
        {
            poisonAilment = 0;
            foreach (HP h in healthPoints)
            {
                if (h.getAilment() == 0)
                {
                    h.removeAilment();
                }
            }
            blindAilment = 0;
            confuseAilment = 0;
        }
        /// <summary>
        /// Resets the poison counter once no slot still carries the poison mark, for example after
        /// damage has removed every marked slot. An empty list also resets it. Blind and confuse
        /// are left unchanged.
        /// </summary>
        public void checkAilments()
        {
            if (poisonAilment > 0)
            {
                bool allDamaged = true;
                foreach(HP h in healthPoints)
                {
                    if(h.getAilment() == 0)
                    {
                        allDamaged = false;
                        break;
                    }
                }
                if (allDamaged)
                {
                    poisonAilment = 0;
                }
            }
        }

        /* Get and Set */
        public void addArmor(int amount)
        {
             // Each of the 'amount' passes arms the rightmost slot that is unarmored and has no
             // ailment, so armor fills the bar from its end backward. A pass that finds no such
             // slot does nothing.
             for (int i = 0; i < amount; i++)
             {
                  for (int j = healthPoints.Count - 1; j > -1; j--)
                  {
                       if (!healthPoints[j].getArmored() && healthPoints[j].getAilment() == -1)
                       {
                            healthPoints[j].setArmored(true);
                            if (!isPlayer) // If this life object is an enemy, we are already done
                            {
                                 break;
                            }
                            int idx = healthPoints.IndexOf(healthPoints[j]);
                            game.utils.effectManager.addEffectHUD("ARMOR_GAIN", new Vector2(8 + (idx * 12), 4), 0.5f);
                            break;
                       }
                  }
             }
        }
        /// <summary>
        /// Adds up to 'amount' half-points by filling the half-filled last slot or appending a new
        /// half slot, and stops once current life equals max. Example with max 6 and current 3:
        /// addLife(4) fills slot 1 (4), appends slot 2 (5), fills it (6), then stops with one point
        /// unused.
        /// </summary>
        public void addLife(int amount)
        {
            // Set when a new slot is appended with more points to come, so filling it on the next
            // pass shows the whole-slot HP_GAIN effect.
            bool rightOnlyDone = false;
            for(int i = 0; i < amount; i++)
            {
                // If current HP is max
                if(getCurrentLife() == max)
                {
                    break;
                }
                // If behind has something
                if (healthPoints.Count > 0)
                {
                    // If the behind isn't full
                    if (!healthPoints[healthPoints.Count - 1].isfull())
                    {
                        healthPoints[healthPoints.Count - 1].setFull();
                        if (isPlayer)
                        {
                            int idx = healthPoints.IndexOf(healthPoints[healthPoints.Count - 1]);
                            if (rightOnlyDone)
                            {
                                game.utils.effectManager.addEffectHUD("HP_GAIN", new Vector2(8 + (idx * 12), 4), 0.5f);
                            }
                            else if (!healthPoints[healthPoints.Count - 1].getArmored())
                            {
                                game.utils.effectManager.addEffectHUD("HP_GAIN_RIGHT", new Vector2(8 + (idx * 12), 4), 0.5f);
                            }
                        }
                    }
                    // If the behind is full
                    else
                    {
                        HP newHP = new HP();
                        healthPoints.Add(newHP);
                        if (isPlayer)
                        {
                            if (i != amount - 1)
                            {
                                rightOnlyDone = true;
                            }
                            else
                            {
                                int idx = healthPoints.IndexOf(newHP);
                                game.utils.effectManager.addEffectHUD("HP_GAIN_LEFT", new Vector2(8 + (idx * 12), 4), 0.5f);
                            }
                        }
                    }
                }
                // If nothing before has anything
                else
                {
                    HP newHP = new HP();
                    healthPoints.Add(newHP);
                    // The first slot of an empty list gets an effect only when it is the final
                    // point added.
                    if(isPlayer && i == amount - 1)
                    {
                        int idx = healthPoints.IndexOf(newHP);
                        game.utils.effectManager.addEffectHUD("HP_GAIN_LEFT", new Vector2(8 + (idx * 12), 4), 0.5f);
                    }
                }
            }
        }
        public int getMax()
        {
            return max;
        }
        public void setMax(int max)
        {
            this.max = max;
        }
        // returns true if current life is full
        public bool isMaxLife()
        {
            // Life counts as full only when it equals max exactly.
            if(getCurrentLife() == max)
            {
                return true;
            }
            return false;
        }
        // returns true if current armor is MAX
        public bool isMaxArmor()
        {
            // Returns true only if every slot is armored, and also for an empty list.
            foreach (HP h in healthPoints)
            {
                if (!h.getArmored())
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Uses the same empty-list test that damage and advanceAilment use for their true result.
        /// </summary>
        public bool isDead()
        {
            if (healthPoints.Count == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Counts half-points, relying on only the last slot being half-filled. Example: 3 slots
        /// with the last half-filled gives 3*2-1 = 5.
        /// </summary>
        public int getCurrentLife()
        {
            if(healthPoints.Count > 0)
            {
                if (healthPoints[healthPoints.Count - 1].isfull())
                {
                    return healthPoints.Count * 2;
                }
                else
                {
                    return (healthPoints.Count * 2) - 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// One slot of two half-points. It starts half-filled, unarmored, and with ailment -1
        /// meaning none; ailment 0 marks it poisoned.
        /// </summary>
        class HP
        {
            private bool armored;
            private int ailment;
            private bool half;

            public HP()
            {
                this.half = true;
                this.ailment = -1;
            }
            public void setArmored(bool armored)
            {
                this.armored = armored;
            }
            public bool getArmored()
            {
                return armored;
            }
            public void setAilment(int ailment)
            {
                this.ailment = ailment;
            }
            public int getAilment()
            {
                return ailment;
            }
            public void removeAilment()
            {
                this.ailment = -1;
            }
            public bool isfull()
            {
                return !half;
            }
            public void setFull()
            {
                this.half = false;
            }
            public void setHalf()
            {
                this.half = true;
            }
        }
    }
}
