/*
 * A plant that faces east or west, spits poison at the tile it faces, and bursts when damaged. On
 * its first update it places a FlowerTrigger on the facing tile and keeps a reference to it. The
 * trigger's triggered flag is not set in this class, while its ready flag is set here; together
 * they drive the spit animation in update. damage always destroys the flower: it plays break
 * effects, damages the hitting player, drops loot and covers every neighbouring tile with poison
 * dust, hurting the first player found there only when no player was passed in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    class Flower : Entity, Targetable
    {
        /// <summary>
        /// Tile the flower grows on; facing, loot and the splash pattern are all measured from it.
        /// </summary>
        Tile parent;
        /// <summary>
        /// Optional fixed loot that replaces the random roll in drop.
        /// </summary>
        Entity dropEntity;
        AniSprite spr;
        Vector2 pos;
        Vector2 drawPos;
        /// <summary>
        /// Guards the spit effect so it appears only once per animation cycle.
        /// </summary>
        bool sprayed;
        /// <summary>
        /// Damage box on the facing tile; it stays null until an update finds a tile to place it
        /// on.
        /// </summary>
        FlowerTrigger trigger;
        /// <summary>
        /// Facing: None faces east and FlipHorizontally faces west. It decides both where the
        /// trigger goes and how the sprite is drawn.
        /// </summary>
        SpriteEffects flip;
        Game1 game;

        public Flower(Tile t, Game1 game, Entity dropEntity = null, int fixedDir = 0)
        {
            this.game = game;
            parent = t;
            pos = t.getPos();
            drawPos = new Vector2(pos.X + 2, pos.Y - 4);
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("FLOWER"));
            flip = SpriteEffects.None;
            sprayed = false;

            // fixedDir 0 picks a random facing with even odds, 1 forces west, and any other value
            // keeps east.
            if (fixedDir == 0)
            {
                if (game.utils.rand.Next(0, 2) == 0)
                    flip = SpriteEffects.FlipHorizontally;
            }
            else if (fixedDir == 1)
                flip = SpriteEffects.FlipHorizontally;

            if (dropEntity != null)
                this.dropEntity = dropEntity;
        }

        public void update(float elapsed)
        {
            // make flower trigger (where flower spit will hit)
            if (trigger == null)
            {
                // The trigger is made on the first update, not in the constructor. A flower facing
                // the board's edge has no tile to spit on, so it gets no trigger.
                Tile target = null;
                
                // where to put
                if (flip == SpriteEffects.None)
                    target = parent.getNextTile("E");
                else
                    target = parent.getNextTile("W");
                // Returning here leaves trigger null, so every later update tries the lookup
                // again.
                if (target == null)
                    return;

                // add damage box
                trigger = new FlowerTrigger(target, game, this);
                // The trigger lives on the target tile's entity list, not on the flower's tile.
                target.addEntity(trigger);
            }
            
            // acticvate 
            if (trigger.triggered && !trigger.ready)
            {
                // The spit animation advances only between the trigger firing and this code
                // rearming it.
                spr.UpdateFrame(elapsed, false, 8, 10);

                // Frame 3 is when dust appears over the trigger's tile. Because of the else, the
                // done check is skipped on the update that spits.
                if (spr.getFrame() == 3 && !sprayed)
                {
                    // spit only once
                    game.utils.effectManager.addEffect("POISON_DUST", trigger.getPos(), 0);
                    sprayed = true;
                }
                else if (spr.getDone())
                {
                    // ready again
                    trigger.ready = true;
                    // Rearming sets ready, clears sprayed and rewinds to frame 0, so the next
                    // firing replays the whole cycle.
                    sprayed = false;
                    spr.setFrame(0);
                }
            }
        }

        public void draw(SpriteBatch batch)
        {
            // Mirroring shifts the sprite 2 pixels the other way, so the flipped image stays
            // centred over the tile.
            pos = parent.getPos();
            if (flip == SpriteEffects.FlipHorizontally)
                drawPos.X = pos.X - 2;
            else
                drawPos.X = pos.X + 2;
            drawPos.Y = pos.Y - 4;
            spr.DrawFrame(batch, drawPos, parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 0, 0, Vector2.Zero, Color.White, flip);
            // The shadow uses the shared actorShadow source rectangle from the GENERIC sheet at a
            // fixed depth of 0.9.
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 3, pos.Y + 16), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.9f);
        }

        /// <summary>
        /// Any hit destroys the flower and returns true, with or without a player. A given hitter
        /// is damaged first and the loot auto-picks toward them. Then poison dust goes on each
        /// existing neighbour in the order N, S, W, E, SE, NE, SW, NW. playerHit limits each burst
        /// to damaging at most one player, so a player standing next to the flower is hurt only
        /// when nobody was passed in.
        /// </summary>
        public bool damage(int damage, bool critical, Player pl = null)
        {
            game.utils.screenshake = 5;
            game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 14, drawPos.Y - 14), parent.getRowDepth() - 0.001f);
            game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 14, drawPos.Y - 14), parent.getRowDepth() - 0.001f);
            game.utils.snd.playSnd("crate_break");
            bool playerHit = false;

            if (pl != null)
            {
                playerHit = true;
                pl.damage(0, false, 0, 2);
                drop(pl);
            }
            else
                drop(null);
            
            // spit on other tiles around
            Tile t = parent.getNextTile("N");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    // pl is reused for the player found on this tile; once someone is hit, the
                    // remaining tiles only get the effect.
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("S");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("W");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("E");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("SE");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("NE");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("SW");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }
            t = parent.getNextTile("NW");
            if (t != null)
            {
                game.utils.effectManager.addEffect("POISON_DUST", t.getPos(), 0);

                if (!playerHit)
                {
                    if ((pl = t.playerCheck()) != null)
                    {
                        pl.damage(0, false, 0, 2);
                        playerHit = true;
                    }
                }
            }

            // The flower leaves its tile after the burst; the trigger entity on the facing tile is
            // not touched here.
            trash();

            return true;
        }

        /// <summary>
        /// Loot on destruction: the fixed dropEntity if set, otherwise a roll from 0 to 8 with nine
        /// equally likely results. Coin, health and armor auto-pick only when a player is given,
        /// while potion, weapons and antidote just jump out. Unlike the chests, nothing here checks
        /// life, armor, biome or locked item classes.
        /// </summary>
        protected void drop(Player pl)
        {
            if (dropEntity != null)
            {
                parent.addEntity(dropEntity);
                dropEntity.jump();
            }
            else
            {
                int drop = game.utils.rand.Next(0, 9);

                if (drop == 0)
                {
                    Coin c = new Coin(parent, 5, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                        c.autoPick(pl);
                }
                else if (drop == 1)
                {
                    Health c = new Health(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                        c.autoPick(pl);
                }
                else if (drop == 2)
                {
                    Armor c = new Armor(parent, game);
                    parent.addEntity(c);
                    c.jump();
                    if (pl != null)
                        c.autoPick(pl);
                }
                else if (drop == 3)
                {
                    Potion c = new Potion(parent, game, false);
                    parent.addEntity(c);
                    c.jump();
                }
                else if (drop == 4)
                {
                    // Roll 4 releases an enemy instead of loot: a Goblin in biome 0, a Slime in
                    // biome 1, and nothing in any other biome.
                    if (parent.getBiome() == 0)
                    {
                        Goblin c = new Goblin(parent, game);
                        parent.addEntity(c);
                        c.jump();
                    }
                    else if (parent.getBiome() == 1)
                    {
                        Slime c = new Slime(parent, game);
                        parent.addEntity(c);
                        c.jump();
                    }
                }
                else if (drop == 5)
                {
                    Kunai t = new Kunai(parent, game, false);
                    parent.addEntity(t);
                    t.jump();
                }
                else if (drop == 6)
                {
                    Hatchet t = new Hatchet(parent, game, false);
                    parent.addEntity(t);
                    t.jump();
                }
                else if (drop == 7)
                {
                    Gauntlet t = new Gauntlet(parent, game, false);
                    parent.addEntity(t);
                    t.jump();
                }
                else if (drop == 8)
                {
                    Antidote a = new Antidote(parent, game, false);
                    parent.addEntity(a);
                    a.jump();
                }
            }
        }

        public Vector2 getPos()
        {
            return pos;
        }

        /// <summary>
        /// Tile-sized hit box at pos, which draw keeps in step with the tile.
        /// </summary>
        public Rectangle getTargetPosition()
        {
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }

        /// <summary>
        /// Empty, because the flower never hops.
        /// </summary>
        public void jump()
        {
        }

        public void trash()
        {
            parent.removeEntity(this);
        }

        /// <summary>
        /// Rebinds the flower to t and registers it there; the existing trigger stays on the tile
        /// where it was placed.
        /// </summary>
        public void setTile(Tile t)
        {
            parent = t;
            t.addEntity(this);
            jump();
        }
    }
}
