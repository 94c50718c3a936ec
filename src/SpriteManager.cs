/*
 * Loads the game's textures once from the content pipeline and keeps each in a public field.
 * getTexture hands them out by string key, and getSprite hands out one shared animated sprite.
 * load must run before any lookup, because every field starts null and an earlier getTexture or
 * getSprite call simply returns null. update advances that shared animation and has to be called
 * each frame after load. Objects that fetch textures in their constructors, such as the tutorial
 * trigger, must therefore be created only after load has finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework.Input.Touch;

namespace EverCrawl
{
    /// <summary>
    /// The fields are public, so code can read them directly as well as through getTexture. Both
    /// paths give the same object, because getTexture only returns the field.
    /// </summary>
    public class SpriteManager
    {
        /// <summary>
        /// Each texture field stays null until load assigns it. getTexture returns the field as it
        /// is at call time, so a lookup made before load yields null rather than throwing.
        /// </summary>
        public Texture2D spikeTrap;
        public Texture2D pit;
        public Texture2D water;
        public Texture2D sharkfin;
        public Texture2D dartTrap;
        public Texture2D slipTrap;
        public Texture2D sparkTrap;
        public Texture2D sparkTrap_effect;
        public Texture2D flower;
        public Texture2D characters;
        public Texture2D characters_flash;
        public Texture2D characters_locked;
        public Texture2D enemies;
        public Texture2D enemies_flash;
        public Texture2D items;
        public Texture2D items_locked;
        public Texture2D life;
        /// <summary>
        /// generic is loaded from the Graphics/Generic/shadow asset and is handed out under the key
        /// GENERIC, so its field name, asset name and key do not line up.
        /// </summary>
        public Texture2D generic;
        public Texture2D super;
        public Texture2D grave;
        public Texture2D res;
        public Texture2D crosshair;
        public Texture2D projectiles;
        public Texture2D crate;
        public Texture2D mushroom;
        public Texture2D crystal;
        public Texture2D vase;
        public Texture2D chest;
        public Texture2D lockedchest;
        public Texture2D mimicspawn;
        public Texture2D wizard_ball;
        public Texture2D wizard_ray;
        public Texture2D plant_attack;
        public Texture2D wall;
        public Texture2D wallsides;
        public Texture2D shop;
        public Texture2D poof;
        public Texture2D shroomhead;

        /// <summary>
        /// These interface textures come from Graphics/Interface, except tutorial, which is loaded
        /// from Graphics/Objects.
        /// </summary>
        public Texture2D tutorial;
        public Texture2D bar;
        public Texture2D spinner;
        public Texture2D spinner_numbers;
        public Texture2D swipedown;
        /// <summary>
        /// hazard is an AniSprite, not a texture, so getTexture never returns it. It is built in
        /// load, handed out by getSprite and advanced by update, and every caller shares the single
        /// instance.
        /// </summary>
        public AniSprite hazard;

        /// <summary>
        /// The boss textures come from Graphics/Bosses and are looked up with keys that start with
        /// BOSS.
        /// </summary>
        public Texture2D boss;
        public Texture2D boss_shadow;
        public Texture2D boss_flash;
        public Texture2D boss_shield;
        public Texture2D boss_trap;

        public Texture2D crown;
        public Texture2D endroom;
        public Texture2D carpet;
        public Texture2D candle;
        public Texture2D flame;
        public Texture2D screen_flash;
        public Texture2D alertIcon;

        private Game1 game;

        public SpriteManager(Game1 game)
        {
            this.game = game;
        }

        /// <summary>
        /// Loads each asset by its path under the content root and assigns it to its field. A path
        /// that does not match built content makes ContentManager.Load throw, and nothing here
        /// catches that, so the fields after the failing line stay null. ContentManager caches
        /// assets by name, so calling load again gives back the same texture objects rather than
        /// new ones.
        /// </summary>
        public void load(ContentManager Content )
        {
            spikeTrap = Content.Load<Texture2D>("Graphics/Objects/spike_trap");
            water = Content.Load<Texture2D>("Graphics/Objects/water");
            pit = Content.Load<Texture2D>("Graphics/Objects/pitt");
            sharkfin = Content.Load<Texture2D>("Graphics/Objects/sharkfin");
            dartTrap = Content.Load<Texture2D>("Graphics/Objects/dart_trap");
            slipTrap = Content.Load<Texture2D>("Graphics/Objects/slippy");
            sparkTrap = Content.Load<Texture2D>("Graphics/Objects/spark_trap");
            sparkTrap_effect = Content.Load<Texture2D>("Graphics/Effects/spark_effect");
            flower = Content.Load<Texture2D>("Graphics/Objects/flower");
            characters = Content.Load<Texture2D>("Graphics/Actors/characters");
            characters_flash = Content.Load<Texture2D>("Graphics/Actors/characters_flash");
            characters_locked = Content.Load<Texture2D>("Graphics/Actors/characters_locked");
            enemies = Content.Load<Texture2D>("Graphics/Actors/enemies");
            enemies_flash = Content.Load<Texture2D>("Graphics/Actors/enemies_flash");
            items = Content.Load<Texture2D>("Graphics/Objects/items");
            items_locked = Content.Load<Texture2D>("Graphics/Objects/items_locked");
            life = Content.Load<Texture2D>("Graphics/Interface/life");
            generic = Content.Load<Texture2D>("Graphics/Generic/shadow");
            super = Content.Load<Texture2D>("Graphics/Generic/super");
            grave = Content.Load<Texture2D>("Graphics/Actors/grave");
            res = Content.Load<Texture2D>("Graphics/Effects/res");
            crosshair = Content.Load<Texture2D>("Graphics/Generic/crosshair");
            projectiles = Content.Load<Texture2D>("Graphics/Objects/projectiles");
            crate = Content.Load<Texture2D>("Graphics/Objects/crate");
            mushroom = Content.Load<Texture2D>("Graphics/Objects/mushroom");
            crystal = Content.Load<Texture2D>("Graphics/Objects/crystal");
            vase = Content.Load<Texture2D>("Graphics/Objects/vase");
            chest = Content.Load<Texture2D>("Graphics/Objects/chest");
            lockedchest = Content.Load<Texture2D>("Graphics/Objects/lockedchest");
            mimicspawn = Content.Load<Texture2D>("Graphics/Objects/mimic_spawn");
            wizard_ball = Content.Load<Texture2D>("Graphics/Actors/wizard_ball");
            wizard_ray = Content.Load<Texture2D>("Graphics/Actors/wizard_ray");
            plant_attack = Content.Load<Texture2D>("Graphics/Actors/plant_attack");
            shop = Content.Load<Texture2D>("Graphics/Shops/shop");
            poof = Content.Load<Texture2D>("Graphics/Effects/poof");
            shroomhead = Content.Load<Texture2D>("Graphics/Objects/shroom_head");

            tutorial = Content.Load<Texture2D>("Graphics/Objects/tutorial");
            bar = Content.Load<Texture2D>("Graphics/Interface/bar");
            spinner = Content.Load<Texture2D>("Graphics/Interface/spinner");
            spinner_numbers = Content.Load<Texture2D>("Graphics/Interface/spinner_numbers");
            swipedown = Content.Load<Texture2D>("Graphics/Interface/swipedown");

            wall = Content.Load<Texture2D>("Graphics/Environment/walls");
            wallsides = Content.Load<Texture2D>("Graphics/Environment/wallsides");

            // The tile_alert texture is not stored in a field of its own; it exists only inside
            // hazard, so getTexture has no key for it.
            hazard = new AniSprite(Vector2.Zero, Content.Load<Texture2D>("Graphics/Generic/tile_alert"));

            boss = Content.Load<Texture2D>("Graphics/Bosses/boss");
            boss_shadow = Content.Load<Texture2D>("Graphics/Bosses/boss_shadow");
            boss_flash = Content.Load<Texture2D>("Graphics/Bosses/boss_flash");
            boss_shield = Content.Load<Texture2D>("Graphics/Bosses/boss_shield");
            boss_trap = Content.Load<Texture2D>("Graphics/Bosses/boss_trap");

            crown = Content.Load<Texture2D>("Graphics/Objects/crown");
            endroom = Content.Load<Texture2D>("Graphics/Environment/endroom");
            carpet = Content.Load<Texture2D>("Graphics/Environment/carpet");
            candle = Content.Load<Texture2D>("Graphics/Environment/candle");
            flame = Content.Load<Texture2D>("Graphics/Environment/flame");
            screen_flash = Content.Load<Texture2D>("Graphics/Effects/flash_screen");
            alertIcon = Content.Load<Texture2D>("Graphics/Effects/alerticon");

        }
        /// <summary>
        /// Advances the shared hazard animation by elapsed. Because getSprite gives every caller
        /// the same AniSprite, this one call keeps all users of it on the same frame. Running it
        /// before load throws a NullReferenceException, since hazard is still null.
        /// </summary>
        public void update(float elapsed)
        {
            hazard.UpdateFrame(elapsed, true, 2, 8);
        }
        /// <summary>
        /// Maps an exact, case-sensitive key to a texture by testing the keys in turn and returning
        /// on the first match. Keys are upper case with underscores and do not always follow the
        /// field name: for example, LOCKED_CHEST returns lockedchest and SWIPE_DOWN returns
        /// swipedown. Adding a texture needs three changes: the field, a line in load, and a branch
        /// here.
        /// </summary>
        public Texture2D getTexture(string id) {
            // The comparisons run in order, so a key costs one string comparison for each key
            // above it. TUTORIAL, the last key, is compared against every other key first.
            if (id == "SPIKE_TRAP")
            {
                return spikeTrap;
            }
            if (id == "DART_TRAP")
            {
                return dartTrap;
            }
            if (id == "SLIP_TRAP")
            {
                return slipTrap;
            }
            if (id == "SPARK_TRAP")
            {
                return sparkTrap;
            }
            // SPARK_EFFECT returns the texture loaded from Graphics/Effects, which is separate
            // from the spark trap texture under Graphics/Objects.
            if (id == "SPARK_EFFECT")
            {
                return sparkTrap_effect;
            }
            if (id == "WATER")
            {
                return water;
            }
            if (id == "PIT")
            {
                return pit;
            }
            if (id == "SHARKFIN")
            {
                return sharkfin;
            }
            if (id == "FLOWER")
            {
                return flower;
            }
            if (id == "CHARACTERS")
            {
                return characters;
            }
            if (id == "CHARACTERS_FLASH")
            {
                return characters_flash;
            }
            if (id == "CHARACTERS_LOCKED")
            {
                return characters_locked;
            }
            if (id == "ENEMIES")
            {
                return enemies;
            }
            if (id == "ENEMIES_FLASH")
            {
                return enemies_flash;
            }
            if (id == "ITEMS")
            {
                return items;
            }
            if (id == "ITEMS_LOCKED")
            {
                return items_locked;
            }
            if (id == "LIFE")
            {
                return life;
            }
            if (id == "GENERIC")
            {
                return generic;
            }
            if (id == "SUPER")
            {
                return super;
            }
            if (id == "GRAVE")
            {
                return grave;
            }
            if (id == "CROSSHAIR")
            {
                return crosshair;
            }
            if (id == "PROJECTILES")
            {
                return projectiles;
            }
            if (id == "CRATE")
            {
                return crate;
            }
            if (id == "MUSHROOM")
            {
                return mushroom;
            }
            if (id == "CRYSTAL")
            {
                return crystal;
            }
            if (id == "VASE")
            {
                return vase;
            }
            if (id == "CHEST")
            {
                return chest;
            }
            if (id == "LOCKED_CHEST")
            {
                return lockedchest;
            }
            if (id == "MIMIC_SPAWN")
            {
                return mimicspawn;
            }
            if (id == "WIZARD_BALL")
            {
                return wizard_ball;
            }
            if (id == "WIZARD_RAY")
            {
                return wizard_ray;
            }
            if (id == "PLANT_ATTACK")
            {
                return plant_attack;
            }
            if (id == "WALL")
            {
                return wall;
            }
            if (id == "WALLSIDES")
            {
                return wallsides;
            }
            if (id == "SHOP")
            {
                return shop;
            }
            if (id == "SPINNER")
            {
                return spinner;
            }
            if (id == "SPINNER_NUMBERS")
            {
                return spinner_numbers;
            }
            if (id == "SWIPE_DOWN")
            {
                return swipedown;
            }
            if (id == "BAR")
            {
                return bar;
            }
            if (id == "SHROOMHEAD")
            {
                return shroomhead;
            }
            if (id == "POOF")
            {
                return poof;
            }
            if (id == "RES")
            {
                return res;
            }
            if (id == "BOSS")
            {
                return boss;
            }
            if (id == "BOSS_SHADOW")
            {
                return boss_shadow;
            }
            if (id == "BOSS_FLASH")
            {
                return boss_flash;
            }
            if (id == "BOSS_SHIELD")
            {
                return boss_shield;
            }
            if (id == "BOSS_TRAP")
            {
                return boss_trap;
            }
            
            if (id == "SCREEN_FLASH")
            {
                return screen_flash;
            }

            if (id == "CROWN")
            {
                return crown;
            }

            if (id == "ENDROOM")
            {
                return endroom;
            }

            if (id == "CARPET")
            {
                return carpet;
            }

            if (id == "CANDLE")
            {
                return candle;
            }

            if (id == "FLAME")
            {
                return flame;
            }

            if (id == "ALERTICON")
            {
                return alertIcon;
            }

            if (id == "TUTORIAL")
            {
                return tutorial;
            }
            // Reached by null, by any key not listed above, and by keys that differ only in case,
            // such as "tutorial". A misspelt key therefore gives no error here and only shows up
            // where the null result is used.
            return null;
        }
        /// <summary>
        /// Uses the same first-match lookup as getTexture, but for animated sprites. HAZARD is its
        /// only key, so every other key returns null, and so does HAZARD before load. The returned
        /// AniSprite is shared, so a caller that changes its frame or state changes it for
        /// everyone.
        /// </summary>
        public AniSprite getSprite(string id)
        {
            if (id == "HAZARD")
            {
                return hazard;
            }
            return null;
        }


        
    } 
}
