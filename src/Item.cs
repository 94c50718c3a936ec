/*
 * Defines the items a player can find on the floor, pick up, carry and use: bombs, feathers,
 * kunai, keys, full heals and potions. Each class is a self-contained Entity with its own copy of
 * the same hop, draw and pickup code. An item sits on a Tile until pickup removes it from that
 * tile and ties it to a Player; drop or setTile puts it back on a tile and starts a hop, which
 * update advances and draw renders above a fixed ground shadow. Potion and full heal act at once
 * when used, feather and key refuse, and bomb and kunai take two calls: a first call sets a player
 * state and inuse, and a later call with confirm=true spends one use. When uses reaches zero the
 * item has its player remove it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// Throwable item. Its uses and power come from item class 13. A super bomb takes them from
    /// that class's attribute set 4, draws an extra overlay and does not stack.
    /// </summary>
    class Bomb:Entity,Pickable,Buyable{
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        /// <summary>
        /// jumpSpeed is added to zoffset on each update. zoffset is the vertical draw offset,
        /// negative while airborne and zero at rest.
        /// </summary>
        private float jumpSpeed,zoffset;
        /// <summary>
        /// Set once the first landing has turned into the smaller second hop. Only ever set to
        /// true, so a later jump from drop or setTile lands without a second hop.
        /// </summary>
        private bool bounced;
        private Player player;
        /// <summary>
        /// While true the item is held by a player, so update stops animating it and draw skips it.
        /// </summary>
        bool picked;
        int uses,power;
        /// <summary>
        /// True between a use() call that put the player in the throw state and the confirming
        /// use(true), a cancel or a drop.
        /// </summary>
        bool inuse;
        int value;
        string name;
        bool super;
        Game1 game;

        public Bomb(Tile parent,Game1 game,bool super=false){
            this.game=game;
            this.parent=parent;
            this.super=super;
            // A null parent is allowed here and leaves pos at zero. draw, trash and pickup all
            // read parent, so such an item needs setTile or drop before any of those run.
            if(parent!=null)pos=parent.getPos();
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            player=null;
            picked=false;
            inuse=false;
            ItemClasses.ItemClass c=game.utils.itemClasses.getClass(13);
            if(!super){
                uses=c.uses;
                power=c.power;
            }
            else{
                // Entry 0 of the attribute set is uses and entry 1 is power, the same layout that
                // setAttributes reads.
                uses=c.getAttributes(4)[0];
                power=c.getAttributes(4)[1];
            }
            value=50;
            name="bomb";
        }
        /// <summary>
        /// Advances the hop by a fixed step on each call, whatever elapsed is. Example: after jump,
        /// jumpSpeed -3 gains 0.12 per call, peaks about 36 units up after 25 calls, and gets
        /// zoffset back to zero or above after about 50 calls.
        /// </summary>
        public void update(float elapsed){
            if(!picked)spr.UpdateFrame(elapsed,true,6,10);
            // The guard holds only during a hop: speed still upward, or not yet landed. After the
            // final landing zoffset is 0 and jumpSpeed is positive, so later calls do nothing.
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    // First landing: a smaller hop starting at speed -1. zoffset is set just below
                    // zero, not to zero, because draw treats zoffset == 0 as at rest. Example:
                    // this hop rises about 3.7 units and lands on its 16th call.
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                // The position is re-read from the parent tile every frame, so the item follows
                // its tile.
                pos=parent.getPos();
                // While hopping the sprite is lifted by zoffset and drawn at the tile row's depth;
                // at rest it uses layer 0.7.
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,12);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,12);
                // The shadow uses the tile position without zoffset, so it stays on the ground
                // while the item rises.
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
                // The super overlay rises with the item and shares the row depth.
                if(super)batch.Draw(game.utils.spriteManager.getTexture("SUPER"),
                    new Vector2(pos.X+13,pos.Y+23+zoffset),
                    null,Color.White,0,Vector2.Zero,1,SpriteEffects.None,parent.getRowDepth());
            }
        }
        public void drawHUD(SpriteBatch batch){
            // Fixed screen slot for the held item. It uses the same trailing frame argument as
            // draw and drawAt, so all three show the same image.
            spr.DrawFrame(batch,new Vector2(119,1),0.9f,Game1.tileSize,Game1.tileSize,255,12);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            // Only takes the item off its tile. A player holding it is not told.
            parent.removeEntity(this);
        }
        public void jump(){
            // Starts a hop. update picks it up because jumpSpeed is now below zero.
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            if(!confirm){
                // The throw targets are computed, but the result is not checked here. Only the
                // player's combat state decides whether the throw can start.
                player.getThrowTargets();
                if(!player.isInCombat()){
                    player.setState("ITEM_THROW");
                    inuse=true;
                    // Success only arms the throw. No use is spent until use(true) arrives.
                    game.utils.snd.playSnd("item_active","REPLACE");
                }
                else{
                    game.utils.snd.playSnd("denied","REPLACE");
                    // Refusal: a denied sound plus screen shake strength 5, the same feedback
                    // every refusing item gives.
                    game.utils.screenshake=5;
                }
            }
            else{
                // Confirm path: clears inuse before spending, so the item is idle again even if
                // this was its last use.
                inuse=false;
                uses--;
                game.utils.snd.playSnd("bomb_throw");
                // The player drops the item only when uses hits exactly zero. Example: 3 uses →
                // two confirms leave 1, the third removes it.
                if(uses==0)player.removeItem();
            }
        }
        /// <summary>
        /// Takes the item off its tile and ties it to the player. It must still be on parent when
        /// this runs.
        /// </summary>
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            // Resets the animation frame and cancels any hop, so the item is at rest if it is
            // dropped later.
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            // Dropping in the middle of a throw ends it, so a bomb on the floor never reports
            // inUse.
            inuse=false;
            t.addEntity(this);
            jump();
        }
        public int getUses(){return uses;}
        /// <summary>
        /// Adds to the count with no upper bound. A negative value lowers it, but only the confirm
        /// path in use checks for zero.
        /// </summary>
        public void addUses(int uses){this.uses+=uses;}
        public int getPower(){return power;}
        /// <summary>
        /// Places the item like drop, including the hop, but leaves picked and inuse as they are.
        /// </summary>
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        public int getValue(){
            return value;
        }
        public string getName(){
            return name;
        }
        /// <summary>
        /// Draws at a caller-given position instead of the tile's, and skips the super overlay and
        /// the hop offset.
        /// </summary>
        public void drawAt(SpriteBatch batch,Vector2 pos){
            spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,12);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(pos.X+8,pos.Y+18),
                game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
        }
        public bool inUse(){
            return inuse;
        }
        public void cancel(){
            // Ends an armed throw without spending a use.
            inuse=false;
        }
        public void setAttributes(int[] atts){
            // Entry 0 is uses and entry 1 is power, the same layout the super constructor path
            // reads from getAttributes. An array shorter than two throws.
            uses=atts[0];
            power=atts[1];
        }
        public bool isStackable(){
            // Only normal bombs stack; super bombs report false.
            if(!super)return true;
            return false;
        }
        public bool isSuper(){return super;}
    }
    /// <summary>
    /// An item that can be carried and valued but never used directly: use always refuses. Uses and
    /// power are fixed at 1 and 2, not read from item class data.
    /// </summary>
    class Feather:Entity,Pickable,Buyable{
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed,zoffset;
        private bool bounced;
        int uses,power;
        Player player;
        bool picked;
        int value;
        string name;
        Game1 game;
        public Feather(Tile parent,Game1 game){
            this.game=game;
            this.parent=parent;
            if(parent!=null)pos=parent.getPos();
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            uses=1;
            power=2;
            player=null;
            picked=false;
            value=120;
            // The name field is not what Buyable.getName returns; that method returns its own
            // shorter literal.
            name="pheonix feather";
        }
        public void update(float elapsed){
            // Same hop and animation code as Bomb, but UpdateFrame gets 8 as its last argument
            // instead of 10.
            if(!picked)spr.UpdateFrame(elapsed,true,6,8);
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                pos=parent.getPos();
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,13);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,13);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
            }
        }
        public void drawHUD(SpriteBatch batch){
            // Drawn one pixel lower in the HUD slot than the other items.
            spr.DrawFrame(batch,new Vector2(119,2),0.9f,Game1.tileSize,Game1.tileSize,255,13);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            parent.removeEntity(this);
        }
        public void jump(){
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            // Refuses in every case and leaves uses and player state as they are.
            game.utils.screenshake=5;
            game.utils.snd.playSnd("denied","REPLACE");
        }
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            t.addEntity(this);
            jump();
        }
        public int getUses(){return uses;}
        public void addUses(int uses){this.uses+=uses;}
        public int getPower(){return power;}
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        /// <summary>
        /// cancel and inUse do nothing here because use never arms anything.
        /// </summary>
        public void cancel(){}
        public bool inUse(){return false;}
        public void setAttributes(int[] atts){
            uses=atts[0];
            power=atts[1];
        }
        /// <summary>
        /// These three members are explicit interface implementations, so they can be reached only
        /// through a Buyable reference, not on a Feather variable.
        /// </summary>
        int Buyable.getValue(){
            return value;
        }
        string Buyable.getName(){
            // Returns a fixed string, not the name field set in the constructor.
            return "p.feather";
        }
        void Buyable.drawAt(SpriteBatch batch,Vector2 pos){
            spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,13);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(pos.X+8,pos.Y+18),
                game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
        }
        /// <summary>
        /// Never stacks, so two feathers take separate places wherever stacking is checked.
        /// </summary>
        public bool isStackable(){return false;}
        public bool isSuper(){return false;}
    }
    /// <summary>
    /// Shooting item with the same two-call use as Bomb. It is gated on having targets rather than
    /// on combat, and reads its data from item class 8.
    /// </summary>
    class Kunai:Entity,Pickable,Buyable{
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed,zoffset;
        private bool bounced;
        Player player;
        int uses,power;
        bool picked;
        bool inuse;
        int value;
        string name;
        bool super;
        Game1 game;
        public Kunai(Tile parent,Game1 game,bool super=false){
            this.game=game;
            this.parent=parent;
            this.super=super;
            if(parent!=null)pos=parent.getPos();
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            player=null;
            picked=false;
            inuse=false;
            // Super kunai, like super bombs and potions, take uses and power from attribute set 4
            // of their class.
            ItemClasses.ItemClass c=game.utils.itemClasses.getClass(8);
            if(!super){
                uses=c.uses;
                power=c.power;
            }
            else{
                uses=c.getAttributes(4)[0];
                power=c.getAttributes(4)[1];
            }
            value=50;
            name="kunai";
        }
        public void update(float elapsed){
            if(!picked)spr.UpdateFrame(elapsed,true,6,10);
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                pos=parent.getPos();
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,5);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,5);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
                if(super)batch.Draw(game.utils.spriteManager.getTexture("SUPER"),
                    new Vector2(pos.X+13,pos.Y+23+zoffset),
                    null,Color.White,0,Vector2.Zero,1,SpriteEffects.None,parent.getRowDepth());
            }
        }
        public void drawHUD(SpriteBatch batch){
            spr.DrawFrame(batch,new Vector2(119,1),0.9f,Game1.tileSize,Game1.tileSize,255,5);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            parent.removeEntity(this);
        }
        public void jump(){
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            if(!confirm){
                // Target search runs first. Its result, read through getTargets, decides the
                // outcome: with no targets the shot is refused and no state changes.
                player.getShootTargets();
                if(player.getTargets().Count>0){
                    // Arms the shot. The matching use(true) spends the use, and cancel or drop
                    // disarms it.
                    player.setState("ITEM_SHOOT");
                    inuse=true;
                    game.utils.snd.playSnd("item_active","REPLACE");
                }
                else{
                    game.utils.snd.playSnd("denied","REPLACE");
                    game.utils.screenshake=5;
                }
            }
            else{
                inuse=false;
                // Spends one use per confirmed shot. The item is removed when the count reaches
                // zero.
                uses--;
                game.utils.snd.playSnd("kunai");
                if(uses==0)player.removeItem();
            }
        }
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            inuse=false;
            t.addEntity(this);
            jump();
        }
        public int getUses(){return uses;}
        public void addUses(int uses){this.uses+=uses;}
        public int getPower(){return power;}
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        public int getValue(){
            return value;
        }
        public string getName(){
            return name;
        }
        public void drawAt(SpriteBatch batch,Vector2 pos){
            spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,5);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),new Vector2(pos.X+8,pos.Y+18),
                game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
        }
        public void cancel(){
            inuse=false;
        }
        public bool inUse(){
            return inuse;
        }
        public void setAttributes(int[] atts){
            uses=atts[0];
            power=atts[1];
        }
        /// <summary>
        /// Normal kunai stack; super kunai do not.
        /// </summary>
        public bool isStackable(){
            if(!super)return true;
            return false;
        }
        public bool isSuper(){return super;}
    }
    /// <summary>
    /// Pickable but not Buyable. Its count and power are fixed at 1, and nothing can change them.
    /// </summary>
    class Key:Entity,Pickable{
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed,zoffset;
        private bool bounced;
        int uses;
        Player player;
        bool picked;
        Game1 game;
        public Key(Tile parent,Game1 game){
            this.game=game;
            this.parent=parent;
            // Unlike the other constructors there is no null check, so a Key needs a tile when it
            // is created.
            pos=parent.getPos();
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            uses=1;
            player=null;
            picked=false;
        }
        public void update(float elapsed){
            if(!picked)spr.UpdateFrame(elapsed,true,6,8);
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                pos=parent.getPos();
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,7);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,7);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
            }
        }
        public void drawHUD(SpriteBatch batch){
            spr.DrawFrame(batch,new Vector2(119,1),0.9f,Game1.tileSize,Game1.tileSize,255,7);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            parent.removeEntity(this);
        }
        public void jump(){
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            // Using a key directly is always refused. The key stays held with no change.
            game.utils.screenshake=5;
            game.utils.snd.playSnd("denied","REPLACE");
        }
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            t.addEntity(this);
            jump();
        }
        /// <summary>
        /// Always reports 1, ignoring the uses field set in the constructor.
        /// </summary>
        public int getUses(){return 1;}
        /// <summary>
        /// Ignores the added amount, so merging keys cannot raise the count.
        /// </summary>
        public void addUses(int uses){}
        public int getPower(){return 1;}
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        public void cancel(){}
        public bool inUse(){return false;}
        /// <summary>
        /// Attribute arrays are ignored; a Key has no class data.
        /// </summary>
        public void setAttributes(int[] atts){}
        public bool isStackable(){return false;}
        public bool isSuper(){return false;}
    }
    /// <summary>
    /// Heal-to-full item. It refuses when life is already at maximum and never uses the confirm
    /// flag.
    /// </summary>
    class FullHP:Entity,Pickable,Buyable{
        Vector2 pos;
        Tile parent;
        AniSprite spr;
        float jumpSpeed,zoffset;
        bool bounced;
        Player player;
        int uses,power;
        bool picked;
        int value;
        string name;
        Game1 game;
        public FullHP(Tile parent,Game1 game){
            this.game=game;
            this.parent=parent;
            if(parent!=null)pos=parent.getPos();
            // The parent null check matches Feather and Potion: a tile-less instance can be drawn
            // only through drawAt until it is placed.
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            player=null;
            picked=false;
            uses=1;
            power=1;
            value=120;
            name="full hp";
        }
        public void update(float elapsed){
            if(!picked)spr.UpdateFrame(elapsed,true,6,10);
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                pos=parent.getPos();
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,15);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,15);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
            }
        }
        public void drawHUD(SpriteBatch batch){
            spr.DrawFrame(batch,new Vector2(119,1),0.9f,Game1.tileSize,Game1.tileSize,255,15);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            parent.removeEntity(this);
        }
        public void jump(){
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            // The maximum check comes first, so a use is never spent on a player who is already at
            // full life.
            if(!player.getLife().isMaxLife()){
                // Passes the maximum itself as the amount to add. Whether the result is capped
                // depends on the life object's addLife.
                player.getLife().addLife(player.getLife().getMax());
                uses--;
                game.utils.snd.playSnd("full_hp");
                // Starts at one use, so a single heal normally removes the item.
                if(uses==0)player.removeItem();
            }
            else{
                // Refusal plays the antidote sound with a screen shake and leaves uses unchanged.
                game.utils.snd.playSnd("antidote");
                game.utils.screenshake=5;
            }
        }
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            t.addEntity(this);
            jump();
        }
        public int getUses(){return uses;}
        public void addUses(int uses){this.uses+=uses;}
        public int getPower(){return power;}
        public int getValue(){
            return value;
        }
        public string getName(){
            return name;
        }
        public void drawAt(SpriteBatch batch,Vector2 pos){
            spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,15);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(pos.X+8,pos.Y+18),
                game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
        }
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        public void cancel(){}
        public bool inUse(){return false;}
        public void setAttributes(int[] atts){
            // Entry 0 sets uses and entry 1 sets power. power is not read by use here, which heals
            // by the life maximum.
            uses=atts[0];
            power=atts[1];
        }
        public bool isStackable(){return false;}
        public bool isSuper(){return false;}
    }
    /// <summary>
    /// Healing item that applies at once with no checks or confirm step. Its uses and power come
    /// from item class 7, with a super variant like Bomb and Kunai.
    /// </summary>
    class Potion:Entity,Pickable,Buyable{
        private Vector2 pos;
        private Tile parent;
        private AniSprite spr;
        private float jumpSpeed,zoffset;
        private bool bounced;
        Player player;
        int uses,power;
        bool picked;
        int value;
        string name;
        bool super;
        Game1 game;
        public Potion(Tile parent,Game1 game,bool super=false){
            this.game=game;
            this.parent=parent;
            this.super=super;
            if(parent!=null)pos=parent.getPos();
            spr=new AniSprite(Vector2.Zero,game.utils.spriteManager.getTexture("ITEMS"));
            bounced=false;
            player=null;
            picked=false;
            // Class 7 defaults give normal potions their counts. Super potions read entries 0 and
            // 1 of attribute set 4 instead.
            ItemClasses.ItemClass c=game.utils.itemClasses.getClass(7);
            if(!super){
                uses=c.uses;
                power=c.power;
            }
            else{
                uses=c.getAttributes(4)[0];
                power=c.getAttributes(4)[1];
            }
            value=80;
            name="potion";
        }
        public void update(float elapsed){
            if(!picked)spr.UpdateFrame(elapsed,true,6,10);
            if(jumpSpeed<0||zoffset!=0){
                jumpSpeed+=0.12f;
                zoffset+=jumpSpeed;
                if(zoffset>=0){
                    if(bounced){
                        zoffset=0;
                        return;
                    }
                    jumpSpeed=-1;
                    zoffset=-0.01f;
                    bounced=true;
                }
            }
        }
        public void draw(SpriteBatch batch){
            if(!picked){
                pos=parent.getPos();
                if(zoffset!=0)spr.DrawFrame(batch,new Vector2(pos.X,pos.Y+zoffset),parent.getRowDepth(),Game1.tileSize,Game1.tileSize,255,4);
                else spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,4);
                batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                    new Vector2(pos.X+8,pos.Y+18),
                    game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
                if(super)batch.Draw(game.utils.spriteManager.getTexture("SUPER"),
                    new Vector2(pos.X+13,pos.Y+23+zoffset),
                    null,Color.White,0,Vector2.Zero,1,SpriteEffects.None,parent.getRowDepth());
            }
        }
        public void drawHUD(SpriteBatch batch){
            spr.DrawFrame(batch,new Vector2(119,1),0.9f,Game1.tileSize,Game1.tileSize,255,4);
        }
        public bool damage(int damage,bool critical,Player pl=null){return false;}
        public Vector2 getPos(){
            throw new NotImplementedException();
        }
        public void trash(){
            parent.removeEntity(this);
        }
        public void jump(){
            jumpSpeed=-3;
        }
        public void use(bool confirm=false){
            // The sound plays and the heal is applied even when the player is already at full
            // life.
            game.utils.snd.playSnd("potion_use","REPLACE");
            // Heals by power per use. Example: power 20 with 3 uses gives three heals of 20, then
            // the item goes.
            player.getLife().addLife(power);
            uses--;
            // Removes the item only when uses hits exactly zero, as in the other items.
            if(uses==0)player.removeItem();
        }
        public void pickup(Player pl){
            parent.removeEntity(this);
            player=pl;
            picked=true;
            spr.setFrame(0);
            jumpSpeed=0;
            zoffset=0;
        }
        public void drop(Tile t){
            parent=t;
            picked=false;
            t.addEntity(this);
            jump();
        }
        public int getUses(){return uses;}
        public void addUses(int uses){this.uses+=uses;}
        public int getPower(){return power;}
        public int getValue(){
            return value;
        }
        public string getName(){
            return name;
        }
        public void drawAt(SpriteBatch batch,Vector2 pos){
            spr.DrawFrame(batch,pos,0.7f,Game1.tileSize,Game1.tileSize,255,4);
            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"),
                new Vector2(pos.X+8,pos.Y+18),
                game.utils.itemShadow,Color.White,0,Vector2.Zero,1,SpriteEffects.None,0.85f);
        }
        public void setTile(Tile t){
            parent=t;
            t.addEntity(this);
            jump();
        }
        public void cancel(){}
        /// <summary>
        /// Always false, because use never enters a pending state.
        /// </summary>
        public bool inUse(){return false;}
        public void setAttributes(int[] atts){
            uses=atts[0];
            power=atts[1];
        }
        /// <summary>
        /// Normal potions stack and super ones do not, the same rule Bomb and Kunai follow.
        /// </summary>
        public bool isStackable(){
            if(!super)return true;
            return false;
        }
        public bool isSuper(){return super;}
    }
}
