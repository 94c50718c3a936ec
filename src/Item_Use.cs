/*
 * Defines three holdable, buyable consumables that share one pattern. Each lies on a tile with a
 * two-hop landing arc and leaves the tile through pickup. While held, it is drawn in the HUD and
 * spends uses through use. Uses and power come from an item-class table, with super variants
 * reading attribute set 4; super items do not stack and show an extra badge. The elixir clears a
 * skill cooldown, the antidote cures an ailment, and the gauntlet arms on one use call and spends
 * on a confirming call. When uses reaches 0 the holder's item is removed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace EverCrawl
{
    /// <summary>
    /// Held item that resets the player's skill cooldown. It reads item class 12 and has a value of
    /// 30.
    /// </summary>
    class Elixir : Entity, Pickable, Buyable
    {
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed;
        private float zoffset;
        private bool bounced;
        /// <summary>
        /// Holder recorded by pickup; use dereferences it, so use needs a prior pickup.
        /// </summary>
        private Player player;
        private int uses;
        private int power;
        private bool picked;
        /// <summary>
        /// Never set true by the elixir itself; only cancel and drop write it.
        /// </summary>
        private bool inuse;
        private int value;
        private string name;
        private bool super;

        private Game1 game;
        public Elixir(Tile parent, Game1 game, bool super = false)
        {
            this.game = game;
            this.parent = parent;
            this.super = super;
            // A null parent is accepted, leaving pos at zero; update, draw and trash still need a
            // tile later.
            if (parent != null)
            {
                this.pos = parent.getPos();
            }
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
            this.bounced = false;
            this.player = null;
            this.picked = false;
            this.inuse = false;

            ItemClasses.ItemClass c = game.utils.itemClasses.getClass(12);
            if (!super)
            {
                this.uses = c.uses;
                this.power = c.power;
            }
            else
            {
                // Super items take uses from index 0 and power from index 1 of attribute set 4,
                // replacing the class defaults.
                this.uses = c.getAttributes(4)[0];
                this.power = c.getAttributes(4)[1];
            }

            this.value = 30;
            this.name = "elixir";

            
        }
        public void update(float elapsed)
        {
            // The idle animation runs only while the item lies on the floor; a held item keeps the
            // frame set by pickup.
            if (!this.picked)
            {
                this.spr.UpdateFrame(elapsed, true, 6, 10);
            }
            // This is the same two-hop arc as the bomb: it rises from speed -3, lands, hops again
            // from -1 and then rests. Here bounced is cleared by pickup, so every drop gets both
            // hops.
            if (this.jumpSpeed < 0f || this.zoffset != 0f)
            {
                this.jumpSpeed += 0.12f;
                this.zoffset += this.jumpSpeed;


                if (this.zoffset >= 0f)
                {
                    if (this.bounced)
                    {
                        this.zoffset = 0f;
                    }
                    else
                    {
                        this.jumpSpeed = -1f;
                        this.zoffset = -0.01f;
                        this.bounced = true;
                    }
                }
            }
        }
        public void draw(SpriteBatch batch)
        {
            if (!this.picked)
            {
                this.pos = this.parent.getPos();
                if (this.zoffset != 0f)
                {
                    // While airborne the sprite takes its tile row's depth. At rest it uses a
                    // fixed 0.7 instead.
                    this.spr.DrawFrame(batch, new Vector2(this.pos.X, this.pos.Y + this.zoffset), this.parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 11);
                }
                else
                {
                    this.spr.DrawFrame(batch, this.pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 11);
                   
                }
                // The shadow ignores zoffset so it stays on the floor during the hop.
                batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);
                if (this.super)
                {
                    // The super badge follows the hop by adding zoffset and sits at the row's
                    // depth.
                    batch.Draw(this.game.utils.spriteManager.getTexture("SUPER"), new Vector2(pos.X + 13, pos.Y + 23 + this.zoffset), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, this.parent.getRowDepth());
                }
            }
        }

        public void drawHUD(SpriteBatch batch)
        {
            // The HUD slot uses a fixed screen position and a high depth, independent of any tile.
            this.spr.DrawFrame(batch, new Vector2(119, 2), 0.9f, Game1.tileSize, Game1.tileSize, 255, 11);
        }
        

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public Vector2 getPos()
        {
            return this.pos;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        public void jump()
        {
            this.jumpSpeed = -3.0f;
        }


        public void use(bool confirm = false)
        {
            // The item only works when there is a cooldown to clear. Otherwise nothing is spent
            // and the player gets a denied sound and a shake of 5.
            if (this.player.getSkillCooldown() > 0)
            {
                this.player.setSkillCooldown(0);
                this.inuse = false;
                this.uses--;
                this.game.utils.snd.playSnd("elixir");
                // Example: with 2 uses, the first successful use leaves 1 and the second reaches 0
                // and removes the item from the player. The confirm argument is ignored here.
                if (this.uses == 0)
                {
                    this.player.removeItem();
                }
            }
            else
            {
                this.game.utils.snd.playSnd("denied", "REPLACE");
                game.utils.screenshake = 5;
            }
        }

        public void pickup(Player pl)
        {
            // The item leaves the tile but keeps its parent reference, which drop or setTile later
            // replaces.
            this.parent.removeEntity(this);
            this.player = pl;
            this.picked = true;
            // Resets the frame and the whole arc so the item is drawn still in the HUD and bounces
            // fully when dropped again.
            this.spr.setFrame(0);
            this.jumpSpeed = 0f;
            this.zoffset = 0f;
            this.bounced = false;
        }

        public void drop(Tile t)
        {
            // Unlike setTile, drop also clears picked and inuse so the item shows and animates on
            // the floor again.
            this.parent = t;

            this.picked = false;
            this.inuse = false;
            t.addEntity(this);
            this.jump();
        }

        public int getUses()
        {
            return this.uses;
        }

        /// <summary>
        /// Merges a picked-up duplicate into this stack; there is no upper limit here.
        /// </summary>
        public void addUses(int uses)
        {
            this.uses += uses;
        }

        public int getPower()
        {
            return this.power;
        }

        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }


        public int getValue()
        {
            return this.value;
        }
        public string getName()
        {
            return this.name;
        }
        /// <summary>
        /// Draws at any given position with its shadow, without a tile, as needed outside the
        /// level.
        /// </summary>
        public void drawAt(SpriteBatch batch, Vector2 pos)
        {
            this.spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 11);

            //draw shadow
            batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);

        }

        public void cancel()
        {
            this.inuse = false;
        }

        public bool inUse()
        {
            return this.inuse;
        }

        /// <summary>
        /// Overwrites uses from index 0 and power from index 1, the same layout read from attribute
        /// set 4.
        /// </summary>
        public void setAttributes(int[] atts)
        {
            this.uses = atts[0];
            this.power = atts[1];
        }

        /// <summary>
        /// Only plain items stack; a super one stays separate so its attributes are not merged.
        /// </summary>
        public bool isStackable()
        {
            if (!this.super)
            {
                return true;
            }
            return false;
        }
        public bool isSuper()
        {
            return this.super;
        }
    }
    /// <summary>
    /// Held item that cures the player's ailment, otherwise built like the elixir. It reads item
    /// class 11, has a value of 80 and is drawn from sprite row 10.
    /// </summary>
    class Antidote : Entity, Pickable, Buyable
    {
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed;
        private float zoffset;
        private bool bounced;
        private Player player;
        private int uses;
        private int power;
        private bool picked;
        private bool inuse;
        private int value;
        private string name;
        private bool super;

        private Game1 game;
        public Antidote(Tile parent, Game1 game, bool super = false)
        {
            this.game = game;
            this.parent = parent;

            this.super = super;
            if (parent != null)
            {
                this.pos = parent.getPos();
            }
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
            this.bounced = false;
            this.player = null;
            this.picked = false;
            this.inuse = false;
            // The class decides the normal uses and power, and attribute set 4 supplies the super
            // ones.
            ItemClasses.ItemClass c = game.utils.itemClasses.getClass(11);
            if (!super)
            {
                this.uses = c.uses;
                this.power = c.power;
            }
            else
            {
                this.uses = c.getAttributes(4)[0];
                this.power = c.getAttributes(4)[1];
            }
            
            this.value = 80;
            this.name = "antidote";
        }
        public void update(float elapsed)
        {
            if (!this.picked)
            {
                this.spr.UpdateFrame(elapsed, true, 6, 10);
            }
            if (this.jumpSpeed < 0f || this.zoffset != 0f)
            {
                this.jumpSpeed += 0.12f;
                this.zoffset += this.jumpSpeed;


                if (this.zoffset >= 0f)
                {
                    if (this.bounced)
                    {
                        this.zoffset = 0f;
                    }
                    else
                    {
                        this.jumpSpeed = -1f;
                        this.zoffset = -0.01f;
                        this.bounced = true;
                    }
                }
            }
        }
        public void draw(SpriteBatch batch)
        {
            if (!this.picked)
            {
                this.pos = this.parent.getPos();
                if (this.zoffset != 0f)
                {
                    this.spr.DrawFrame(batch, new Vector2(this.pos.X, this.pos.Y + this.zoffset), this.parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 10);
                }
                else
                {
                    // The resting depth is the same fixed 0.7 as the other items, not the row
                    // depth used mid-air.
                    this.spr.DrawFrame(batch, this.pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 10);
                }
                batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);
                if (this.super)
                {
                    batch.Draw(this.game.utils.spriteManager.getTexture("SUPER"), new Vector2(pos.X + 13, pos.Y + 23 + this.zoffset), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, this.parent.getRowDepth());
                }
            }
        }
        public void drawHUD(SpriteBatch batch)
        {
            this.spr.DrawFrame(batch, new Vector2(119, 2), 0.9f, Game1.tileSize, Game1.tileSize, 255, 10);
        }
        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public Vector2 getPos()
        {
            return this.pos;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        public void jump()
        {
            this.jumpSpeed = -3.0f;
        }


        public void use(bool confirm = false)
        {
            // The item is spent only when an ailment is present. Without one nothing changes
            // except a denied sound and a shake of 5.
            if (this.player.getLife().hasAilment())
            {
                this.player.getLife().removeAilment();
                this.inuse = false;
                this.uses--;
                this.game.utils.snd.playSnd("antidote");
                // Reaching exactly 0 uses removes the held item from the player.
                if (this.uses == 0)
                {
                    this.player.removeItem();
                }
            }
            else
            {
                this.game.utils.snd.playSnd("denied", "REPLACE");
                game.utils.screenshake = 5;
            }
        }

        public void pickup(Player pl)
        {
            this.parent.removeEntity(this);
            // Stores the holder that use later checks for an ailment.
            this.player = pl;
            this.picked = true;
            this.spr.setFrame(0);
            this.jumpSpeed = 0f;
            this.zoffset = 0f;
            this.bounced = false;
        }

        /// <summary>
        /// Adds the item to the new tile and starts the hop. It also clears inuse so a
        /// half-finished use does not survive the drop.
        /// </summary>
        public void drop(Tile t)
        {
            this.parent = t;

            this.picked = false;
            this.inuse = false;
            t.addEntity(this);
            this.jump();
        }

        public int getUses()
        {
            return this.uses;
        }

        public void addUses(int uses)
        {
            // Adds to the stack count without any cap.
            this.uses += uses;
        }

        public int getPower()
        {
            return this.power;
        }

        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }
        public int getValue()
        {
            return this.value;
        }

        public string getName()
        {
            return this.name;
        }
        public void drawAt(SpriteBatch batch, Vector2 pos)
        {
            this.spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 10);

            //draw shadow
            batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);

        }

        public void cancel()
        {
            this.inuse = false;
        }

        public bool inUse()
        {
            return this.inuse;
        }

        public void setAttributes(int[] atts)
        {
            this.uses = atts[0];
            this.power = atts[1];
        }

        /// <summary>
        /// Plain antidotes stack; super ones never do.
        /// </summary>
        public bool isStackable()
        {
            if (!this.super)
            {
                return true;
            }
            return false;
        }
        public bool isSuper()
        {
            return this.super;
        }
    }
    /// <summary>
    /// Held item that needs a second, confirming use call before a charge is spent. It reads item
    /// class 10, has a value of 50 and uses sprite row 9.
    /// </summary>
    class Gauntlet : Entity, Pickable, Buyable
    {
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed;
        private float zoffset;
        private bool bounced;
        private Player player;
        private int uses;
        private int power;
        private bool picked;
        private bool inuse;
        private int value;
        private string name;
        private bool super;

        private Game1 game;
        public Gauntlet(Tile parent, Game1 game, bool super = false)
        {
            this.game = game;
            this.super = super;
            this.parent = parent;
            if (parent != null)
            {
                this.pos = parent.getPos();
            }
            this.spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ITEMS"));
            this.bounced = false;
            this.player = null;
            this.picked = false;
            this.inuse = false;
            // Same table lookup as the other items, with attribute set 4 for the super variant.
            ItemClasses.ItemClass c = game.utils.itemClasses.getClass(10);
            if (!super)
            {
                this.uses = c.uses;
                this.power = c.power;
            }
            else
            {
                this.uses = c.getAttributes(4)[0];
                this.power = c.getAttributes(4)[1];
            }

            this.value = 50;
            this.name = "gauntlet";
        }
        public void update(float elapsed)
        {
            if (!this.picked)
            {
                this.spr.UpdateFrame(elapsed, true, 6, 10);
            }
            if (this.jumpSpeed < 0f || this.zoffset != 0f)
            {
                this.jumpSpeed += 0.12f;
                this.zoffset += this.jumpSpeed;


                if (this.zoffset >= 0f)
                {
                    if (this.bounced)
                    {
                        this.zoffset = 0f;
                    }
                    else
                    {
                        this.jumpSpeed = -1f;
                        this.zoffset = -0.01f;
                        this.bounced = true;
                    }
                }
            }
        }
        public void draw(SpriteBatch batch)
        {
            if (!this.picked)
            {
                this.pos = this.parent.getPos();
                if (this.zoffset != 0f)
                {
                    this.spr.DrawFrame(batch, new Vector2(this.pos.X, this.pos.Y + this.zoffset), this.parent.getRowDepth(), Game1.tileSize, Game1.tileSize, 255, 9);
                }
                else
                {
                    this.spr.DrawFrame(batch, this.pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 9);
                }
                batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);
                if (this.super)
                {
                    batch.Draw(this.game.utils.spriteManager.getTexture("SUPER"), new Vector2(pos.X + 13, pos.Y + 23 + this.zoffset), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, this.parent.getRowDepth());
                }
            }
        }
        public void drawHUD(SpriteBatch batch)
        {
            this.spr.DrawFrame(batch, new Vector2(119, 2), 0.9f, Game1.tileSize, Game1.tileSize, 255, 9);
        }
        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }
        public Vector2 getPos()
        {
            return this.pos;
        }

        public void trash()
        {
            this.parent.removeEntity(this);
        }

        public void jump()
        {
            this.jumpSpeed = -3.0f;
        }
        
        
        public void use(bool confirm=false)
        {
            // The first call only arms the gauntlet: inUse then reports true and an activation
            // sound plays. Nothing is spent yet.
            if (!confirm)
            {
                this.inuse = true;
                this.game.utils.snd.playSnd("item_active", "REPLACE");
            }
            else
            {
                // A confirming call disarms and spends one charge. Example: 1 use left, so
                // use(true) reaches 0 and the player's item is removed.
                this.inuse = false;

                this.uses--;
                if (this.uses == 0)
                {
                    this.player.removeItem();
                }
            }
        }
      
        public void pickup(Player pl)
        {
            this.parent.removeEntity(this);
            this.player = pl;
            this.picked = true;
            this.spr.setFrame(0);
            this.jumpSpeed = 0f;
            this.zoffset = 0f;
            this.bounced = false;
        }

        public void drop(Tile t)
        {
            this.parent = t;

            this.picked = false;
            this.inuse = false;
            t.addEntity(this);
            this.jump();
        }

        public int getUses()
        {
            return this.uses;
        }
        
        public void addUses(int uses)
        {
            this.uses += uses;
        }

        public int getPower()
        {
            return this.power;
        }

        public void setTile(Tile t)
        {
            this.parent = t;
            t.addEntity(this);
            this.jump();
        }

        public int getValue()
        {
            return this.value;
        }
        public string getName()
        {
            return this.name;
        }
        public void drawAt(SpriteBatch batch, Vector2 pos)
        {
            this.spr.DrawFrame(batch, pos, 0.7f, Game1.tileSize, Game1.tileSize, 255, 9);

            //draw shadow
            batch.Draw(this.game.utils.spriteManager.getTexture("GENERIC"), new Vector2(pos.X + 8, pos.Y + 18), this.game.utils.itemShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.85f);

        }

        /// <summary>
        /// Disarms without spending a charge, undoing a use(false).
        /// </summary>
        public void cancel()
        {
            this.inuse = false;
        }

        public bool inUse()
        {
            return this.inuse;
        }

        /// <summary>
        /// The array layout matches the attribute sets: index 0 is uses, index 1 is power.
        /// </summary>
        public void setAttributes(int[] atts)
        {
            this.uses = atts[0];
            this.power = atts[1];
        }

        public bool isStackable()
        {
            if (!this.super)
            {
                return true;
            }
            return false;
        }
        public bool isSuper()
        {
            return this.super;
        }
    }
}
