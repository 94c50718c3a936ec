/*
 * Moves a fired or thrown object toward a fixed target by constant per-update steps and reports
 * through update when it is done; type selects the animation, how it is drawn and what it does on
 * the way. The constructor turns the direction to the target into speedX and speedY, and setArc
 * can replace them with a speed that reaches the target in a given number of steps while Z lifts
 * and lowers the sprite. Types 3 and 4 damage entities on each new tile they enter through
 * checkhits, and finish acts on the tile where the projectile ended.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace EverCrawl
{
    public class Projectile
    {
        AniSprite spr;
        float speed;
        Vector2 pos;
        Vector2 targetPos;
        int type;
        float speedX;
        float speedY;
        float angle;
        int damage;
        int dirX;
        int dirY;
        float Z;
        float speedZ;
        int zSteps;
        bool arc;
        Tile currentTile;
        Tile prevTile;
        int stepTravelled;
        Game1 game;

        public Projectile(int type, Vector2 pos, Vector2 targetPos, float speed, int damage, Game1 game)
        {
            this.game = game;
            this.type = type;
            this.pos = pos;
            this.targetPos = targetPos;
            this.speed = speed;
            this.damage = damage;
            arc = false;
            // dirX and dirY record which side of the target the projectile starts on, so update
            // can tell it has reached or passed the target without needing exact equality.
            if (targetPos.X > pos.X)
            {
                dirX = 1;
            }
            else if (targetPos.X < pos.X)
            {
                dirX = -1;
            }
            else
            {
                dirX = 0;
            }
            if (targetPos.Y > pos.Y)
            {
                dirY = 1;
            }
            else if (targetPos.Y < pos.Y)
            {
                dirY = -1;
            }
            else
            {
                dirY = 0;
            }

            // angle is pi minus atan2(dx, dy), which makes sin(angle) equal dx/r and -cos(angle)
            // equal dy/r for distance r, so each update moves speed/2 along the straight line to
            // the target; dx 3, dy 4 and speed 10 give speedX 3 and speedY 4. angle is also the
            // draw rotation.
            double valX = targetPos.X - pos.X;
            double valY = targetPos.Y - pos.Y;
            double valRes = Math.Atan2(valX, valY);
            angle = (float)(Math.PI - valRes);
            double x;
            double y;
            x = Math.Sin(angle) * (speed);
            y = -Math.Cos(angle) * (speed);
            speedX = (float)x / 2;
            speedY = (float)y / 2;
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("PROJECTILES"));
            spr.setRow(0);
            spr.setFPS(1);
            spr.setFrameCount(1);
            if(type == 5)
            {
                spr.setFrameCount(6);
                spr.setFPS(10);
            }
            else if(type == 6)
            {
                spr.setFrameCount(3);
                spr.setFPS(6);
            }
            // Type 7 starts 80 pixels above its position and falls in update.
            if(type == 7)
            {
                Z = -80;
                speedZ = 0.01f;
            }
        }

        /// <summary>
        /// Moves one step and returns true once done: type 7 when its fall brings Z to 0 or more,
        /// type 4 when it hits something, and any type other than 7 once both axes have reached or
        /// passed the target, where it snaps exactly onto the target. Steps are not scaled by
        /// elapsed, which only drives the animation.
        /// </summary>
        public bool update(float elapsed)
        {
            pos.X += speedX;
            pos.Y += speedY;
            if (arc)
            {
                // In an arc, speedZ is recomputed from the remaining zSteps with integer division:
                // it stays negative, lifting the sprite, while zSteps is 4 or more, is 0 until
                // zSteps reaches -4, then turns positive to bring it down.
                stepTravelled++;
                Z += speedZ;
                zSteps--;
                speedZ = -(zSteps / 4);
            }
            spr.UpdateFrame(elapsed, true);
            bool reachedX = false;
            bool reachedY = false;
            if (dirX == 1)
            {
                if (pos.X >= targetPos.X) { reachedX = true; }
            }
            else if (dirX == -1)
            {
                if (pos.X <= targetPos.X) { reachedX = true; }
            }
            else
            {
                reachedX = true;
            }
            if (dirY == 1)
            {
                if (pos.Y >= targetPos.Y) { reachedY = true; }
            }
            else if (dirY == -1)
            {
                if (pos.Y <= targetPos.Y) { reachedY = true; }
            }
            else
            {
                reachedY = true;
            }
            // Type 7 skips the reach check: gravity adds 0.08 to speedZ each update until Z is no
            // longer negative.
            if (type == 7)
            {
                if (Z < 0)
                {
                    speedZ += 0.08f;
                    Z += speedZ;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            if (reachedX && reachedY)
            {
                speedX = 0;
                speedY = 0;
                pos.X = targetPos.X;
                pos.Y = targetPos.Y;
                Z = 0;
                return true;
            }
            // Type 2 spins by 0.5 radians per update while in flight.
            if (type == 2)
            {
                angle += 0.5f;
            }
            // Type 3 hits on each new tile it enters, sampled 8 pixels in from its position, and
            // flies on regardless; type 4 can also hit the player and stops at its first hit.
            if (type == 3)
            {
                currentTile = game.dungeon.getTileVector(new Vector2(pos.X + 8, pos.Y + 8));
                if(currentTile != prevTile)
                {
                    prevTile = currentTile;
                    checkhits();
                }
            }
            if(type == 4)
            {
                currentTile = game.dungeon.getTileVector(new Vector2(pos.X + 8, pos.Y + 8));
                if (currentTile != prevTile)
                {
                    prevTile = currentTile;
                    if (checkhits(true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Types 5, 6 and 8 are drawn upright, centered and raised by Z with a shadow left on the
        /// ground; type 7 is drawn from its top-left with a 10 pixel lift plus Z and a shadow;
        /// every other type rotates by angle.
        /// </summary>
        public void draw(SpriteBatch batch)
        {
            if(type == 5 || type == 6 || type == 8)
            {
                spr.DrawFrame(batch, new Vector2(pos.X + 16, pos.Y + 16 + Z), 0, Game1.tileSize, Game1.tileSize, 255, type, 0, new Vector2(16, 16));
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), game.utils.itemShadow, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0.9f);
            }
            else if(type == 7)
            {
                spr.DrawFrame(batch, new Vector2(pos.X, pos.Y - 10 + Z), 0, Game1.tileSize, Game1.tileSize, 255, type, 0, Vector2.Zero);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), game.utils.itemShadow, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0.9f);
            }
            else
            {
                spr.DrawFrame(batch, new Vector2(pos.X + 16, pos.Y + 16), 0, Game1.tileSize, Game1.tileSize, 255, type, angle, new Vector2(16, 16));
            }
        }

        public int getDamage()
        {
            return damage;
        }

        /// <summary>
        /// Damages every Enemy and Crate on currentTile by this projectile's damage and reports
        /// whether anything was hit; the player is only hit when canHitPlayer is set, taking 1
        /// damage, or 0 in the TUTORIAL game mode. A null currentTile hits nothing.
        /// </summary>
        public bool checkhits(bool canHitPlayer = false)
        {
            bool didHit = false;
            if(currentTile != null)
            {
                if (currentTile.getEntities().Count > 0)
                {
                    foreach (Entity e in currentTile.getEntities())
                    {
                        if (e is Enemy || e is Crate)
                        {
                            e.damage(damage, false);
                            didHit = true;
                        }
                        else if (canHitPlayer && e is Player)
                        {
                            if (game.utils.gamemode == "TUTORIAL")
                            {
                                (e as Player).damage(0, false, 0);
                            }
                            else
                            {
                                (e as Player).damage(1, false, 0);
                            }
                            didHit = true;
                        }
                    }
                }
            }
            return didHit;
        }

        /// <summary>
        /// Switches to an arc that reaches the target in about steps updates: speed becomes twice
        /// distance over steps, and the usual halving gives a move of distance/steps per update, so
        /// distance 64 and steps 16 move 4 pixels per update. zSteps starts at half of steps, so
        /// the sprite is highest around the middle of the flight.
        /// </summary>
        public void setArc(int steps)
        {
            speedZ = 0;
            Z = 0;
            zSteps = steps / 2;
            speedZ = -(zSteps / 4);
            arc = true;
            int dist = (int)Vector2.Distance(targetPos, pos);
            speed = (float)dist / steps;
            speed *= 2;
            double valX = targetPos.X - pos.X;
            double valY = targetPos.Y - pos.Y;
            double valRes = Math.Atan2(valX, valY);
            angle = (float)(Math.PI - valRes);
            double x;
            double y;
            x = Math.Sin(angle) * (speed);
            y = -Math.Cos(angle) * (speed);
            speedX = (float)x / 2;
            speedY = (float)y / 2;
        }

        /// <summary>
        /// Looks up the tile under the final position; type 6 leaves a Bomby there carrying its
        /// damage.
        /// </summary>
        public void finish()
        {
            currentTile = game.dungeon.getTileVector(new Vector2(pos.X + 8, pos.Y + 8));
            if(type == 6)
            {
                Bomby bomby = new Bomby(currentTile, game, damage);
                currentTile.addEntity(bomby);
            }
        }
    }
}
