/*
 * A chest look-alike that releases a Mimic when struck. damage starts the animation in any state,
 * with or without a player, and when the animation finishes, update puts a new Mimic on the same
 * tile. With a player recorded, the spawn stays in state 2, where draw hides it and update does
 * nothing; without one, it removes itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class MimicSpawn : Entity, Targetable
    {
        Tile parent;
        Vector2 pos;
        Vector2 drawPos;
        int state;
        AniSprite spr;
        int idle;
        int drops;
        Player pl;
        Game1 game;

        public MimicSpawn(Tile t, Game1 game)
        {
            this.game = game;
            state = 0;

            parent = t;
            pos = t.getPos();
            drawPos = new Vector2(pos.X + 2, pos.Y - 4);
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("MIMIC_SPAWN"));
            idle = 0;
            drops = 0;
        }

        public void update(float elapsed)
        {
            if (state == 1)
            {
                spr.UpdateFrame(elapsed, true, 4, 12);

                // The Mimic is created on the spawn's own tile and given a jump as it appears.
                if (spr.getDone())
                {
                    Mimic c = new Mimic(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    game.utils.snd.playSnd("mimic_spawn");

                    // if player is around, go for him
                    if (pl != null)
                        state = 2;
                    else
                        trash();
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            // State 2 keeps the entity on its tile but invisible.
            if (state != 2)
            {
                pos = parent.getPos();
                drawPos.X = pos.X;
                drawPos.Y = pos.Y - 7;

                spr.DrawFrame(batch, drawPos, parent.getRowDepth() + 0.001f, 32, 38);
            }
        }

        /// <summary>
        /// Unlike the chests, there is no state or player check here, so every hit sets state 1 and
        /// overwrites pl, even with null.
        /// </summary>
        public bool damage(int damage, bool critical, Player pl = null)
        {
            game.utils.snd.playSnd("chest_open");
            state = 1;
            this.pl = pl;
            return true;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public Rectangle getTargetPosition()
        {
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }

        public void jump()
        {
        }

        public int getState()
        {
            return state;
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
