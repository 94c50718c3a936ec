/*
 * Draws a dart trap on its tile and, when trigger is called, fires a Projectile toward the tile
 * just past the trap, along a direction chosen at construction. Tutorial mode always uses
 * direction 2. Otherwise the direction is random in 0..2, and about one trap in six uses sprite
 * column 3 instead. After triggering, update advances the dart every frame until Projectile.update
 * returns true; the dart is then dropped and done is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// An object that on contact shoots a projectile from one of its vertical sides.
    /// </summary>
    partial class DartTrap : Entity
    {
        Tile parent;
        Vector2 pos;
        Texture2D spr;

        Vector2 spawnPos;
        Vector2 targetPos;
        bool triggered;
        bool done;
        bool attacked;
        /// <summary>
        /// 0 fires from the west end tile, 1 from the east and 2 from the north. Random.Next(0, 3)
        /// only yields these three values.
        /// </summary>
        int dir;
        /// <summary>
        /// Column in the sprite sheet, taken as source x = spriteType * 32; for example, 3 selects
        /// x 96.
        /// </summary>
        int spriteType;

        Projectile dart;

        Game1 game;

        public DartTrap(Tile parent, Game1 game)
        {
            this.game = game;
            this.parent = parent;
            pos = parent.getPos();
            spr = game.utils.spriteManager.getTexture("DART_TRAP");
            if (game.utils.gamemode == "TUTORIAL")
            {
                dir = 2;
                spriteType = dir;
            }
            else
            {
                dir = game.utils.rand.Next(0, 3);
                spriteType = dir;
                if (game.utils.rand.Next(0, 6) == 0)
                {
                    spriteType = 3;
                }
            }
            triggered = false;
            attacked = false;
        }

        public void update(float elapsed)
        {
            // dart only exists after trigger, and the done check stops update from touching it
            // once it has been cleared.
            if (triggered && !done)
            {
                if (dart.update(elapsed))
                {
                    dart = null;
                    done = true;
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            pos = parent.getPos();
            // Row y 0 of the sheet holds the idle frame and row y 32 the triggered frame, in the
            // same column.
            if (!triggered)
            {
            batch.Draw(spr, pos, new Rectangle(spriteType * 32, 0, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            }
            else if (triggered)
            {
            batch.Draw(spr, pos, new Rectangle(spriteType * 32, 32, 32, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            }

            if (dart != null)
            {
                dart.draw(batch);
            }
        }

        public bool getDone()
        {
            return done;
        }

        public void trigger()
        {
            triggered = true;
            game.utils.snd.playSnd("dart_trigger");

            // The target is one 32 px step past the trap, on the side away from the spawn. For
            // example, dir 0 spawns at the west end tile and aims at pos.X + 32.
            if (dir == 0)
            {
                spawnPos = parent.getEndTile("W").getPos();
                targetPos = new Vector2(pos.X+32, pos.Y);
            }
            else if (dir == 1)
            {
                spawnPos = parent.getEndTile("E").getPos();
                targetPos = new Vector2(pos.X - 32, pos.Y);
            }
            else if (dir == 2)
            {
                spawnPos = parent.getEndTile("N").getPos();
                targetPos = new Vector2(pos.X, pos.Y + 32);
            }

            dart = new Projectile(4, spawnPos, targetPos, 6.0f, 1, game);
        }

        public bool isTriggered()
        {
            return triggered;
        }

        /// <summary>
        /// Does nothing here; only the projectile created in trigger acts on the player.
        /// </summary>
        public void checkAttack(Entity e)
        {
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        public void jump()
        {
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
