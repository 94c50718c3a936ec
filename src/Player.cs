/*
 * Runs the hero as a per-frame state machine keyed by the string field state. update counts down
 * the waiting timer and, once it reaches zero, advances the one active state, while draw chooses
 * the sprite, offsets, crosshairs and grave from that same state. Input handlers such as move,
 * atk, useSkill and useItem only set state, timers and targets, and later update calls turn them
 * into projectiles, damage on a target, or a return to IDLE, WAITING or WAITING_NOSCROLL. The
 * attack and dodge counters serve both as animation timers and as gates, since many states act
 * only once attack has counted down to 0. Incoming hits go through damage, which may open a parry
 * prompt that update settles in ALERTBUTTON; death leads either to a grave or to a resurrection
 * sequence. The public hooks queue, executeQueue, skillStep, enterCombat and
 * doSameTileInteractions let the dungeon loop step the hero through turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Object = Java.Lang.Object;

namespace EverCrawl
{
    /// <summary>
    /// Deriving from Entity lets tiles hold the hero in their entity lists and lets it be passed as
    /// the attacker when it damages a target.
    /// </summary>
    public class Player : Entity
    {
        /// <summary>
        /// Class id compared against the PlayerClasses constants to pick skill behaviour, and also
        /// used as the row of the 48-pixel cell in the character sheets that draw uses.
        /// </summary>
        private int playerClass;
        /// <summary>
        /// Column of the 48-pixel cell in the damage-flash sheet; it is set to 0 in the constructor
        /// and nothing in this class changes it.
        /// </summary>
        private int playerSkin;
        /// <summary>
        /// Logical position. Most states snap it back to currentTile's position each tick, and
        /// MOVING animates it toward nextTile.
        /// </summary>
        private Vector2 pos;
        /// <summary>
        /// Top-left corner of the 48x48 sprite. draw recomputes it on every visible frame from the
        /// tile position, minus 8 in X and 24 in Y, plus any lunge or sidestep.
        /// </summary>
        private Vector2 drawPos;
        /// <summary>
        /// Tile whose entity list contains the hero. Every move, drown, pit or setTile must keep
        /// that membership in step with this field.
        /// </summary>
        private Tile currentTile;
        /// <summary>
        /// Destination chosen by move. It is only meaningful while state is MOVING and is cleared
        /// to null on arrival.
        /// </summary>
        private Tile nextTile;
        /// <summary>
        /// Steps left before the skill can be used again. skillStep lowers it, and each skill path
        /// that succeeds or fumbles resets it to skillCooldownVal.
        /// </summary>
        private int skillCooldown;
        /// <summary>
        /// Full cooldown for the class. It is 0 when cooldowns are switched off, so a used skill is
        /// ready again at once.
        /// </summary>
        private int skillCooldownVal;
        /// <summary>
        /// Damage carried by the archer's skill arrow.
        /// </summary>
        private int skillDamage;
        /// <summary>
        /// Coins held. Gains go through changeGold so the thief bonus and the running coin total
        /// are applied.
        /// </summary>
        public int gold;
        /// <summary>
        /// Starts at 0 and in this class is only read, through getGems.
        /// </summary>
        private int gems;
        /// <summary>
        /// Animated character sprite. Its frame advances on every update call, even while the hero
        /// is waiting.
        /// </summary>
        private AniSprite spr;
        private AniSprite res; //resurrection

        /// <summary>
        /// Height in pixels above the tile at which the resurrection sprite is drawn. It is reset
        /// to 0 when the revive ends.
        /// </summary>
        private float resHeight;
        /// <summary>
        /// Per-tick rise of the resurrection sprite, reduced by .34 each tick: 5 + 4.66 + ... +
        /// 0.24 gives about 39.3 pixels over 15 ticks. After that the speed drops to .05, so the
        /// last fraction of a pixel up to 40 takes about 14 more ticks.
        /// </summary>
        private float resSpeed = 5;

        //Moving Data
        private string moveDirection;

        /// <summary>
        /// Horizontal speed during MOVING. It grows by speed every tick and is zeroed on arrival.
        /// </summary>
        private float moveSpeedX;

        /// <summary>
        /// Vertical speed during MOVING, handled like moveSpeedX. Each move starts from 0 and
        /// accelerates.
        /// </summary>
        private float moveSpeedY;
        /// <summary>
        /// Current state name. update, draw and outside callers through setState and getState all
        /// compare it by exact string, so a misspelt name silently matches no branch.
        /// </summary>
        private string state;
        /// <summary>
        /// Acceleration per tick while moving. Heading north, the steps are .45, .9, 1.35, 1.8, so
        /// the hero covers 4.5 pixels in the first 4 ticks.
        /// </summary>
        private float speed;
        /// <summary>
        /// Slide code for a SlipTrap. 0, -1 and 1 record that the last move went N, NW or NE and
        /// make SLIP keep going that way. 2 means no slide is pending, and a bump, a landing from
        /// water or a blocked slide sets it.
        /// </summary>
        private int slip = 2;

        //Life
        private Life life;

        /// <summary>
        /// Frames left to draw the white flash sheet instead of the animated sprite. A damaging hit
        /// sets it to 5.
        /// </summary>
        private int damageFlash;

        //Combat
        private bool inCombat;

        /// <summary>
        /// Direction given by enterCombat; it is stored here and only used at once to set the lunge
        /// offsets.
        /// </summary>
        private string combatDirection;
        /// <summary>
        /// Horizontal pixel lunge added to drawPos while attack is above 0, 6 toward the target or
        /// 0 for straight north.
        /// </summary>
        private int combatOffsetX;
        /// <summary>
        /// Vertical pixel lunge, -6 for the northern directions and 0 for W and E.
        /// </summary>
        private int combatOffsetY;
        /// <summary>
        /// Tick countdown shared by many states. While it is above 0, draw shows the lunge and
        /// states such as ATTACKING, BREAK, STEAL and DROWN hold off until it reaches 0. For water
        /// and pits it is the time the hero stays hidden.
        /// </summary>
        private int attack;
        /// <summary>
        /// Tick countdown for the sidestep drawn after a dodge.
        /// </summary>
        private int dodge;
        /// <summary>
        /// Ticks for which update skips all state logic, set by wait.
        /// </summary>
        private int waiting;
        /// <summary>
        /// While true the waiting countdown is frozen, so a hero put into wait stays paused until
        /// something outside clears hold.
        /// </summary>
        public bool hold;
        /// <summary>
        /// Sound queued to play on the tick that waiting reaches 0, then cleared so it plays once.
        /// </summary>
        private string waitSound;
        /// <summary>
        /// Percent-style chance to miss, tested against a roll of 0 to 100 in the ATTACKING branch.
        /// </summary>
        private int missChance;
        /// <summary>
        /// Chance of a critical in atk: a roll of 0 to 100 below this value crits.
        /// </summary>
        private int criticalChance;
        /// <summary>
        /// Threshold for dodging in damage. Hits land only when the roll exceeds it, unless the hit
        /// is critical.
        /// </summary>
        private int dodgeChance;
        /// <summary>
        /// When true, draw renders nothing at all; drowning and falling use this to take the hero
        /// off screen.
        /// </summary>
        private bool hidden;
        /// <summary>
        /// Facing of the sprite: None after moving or lunging NW or W, FlipHorizontally after NE or
        /// E.
        /// </summary>
        private SpriteEffects flip;

        /// <summary>
        /// Dungeon given at construction, used here to fetch the archer's targets.
        /// </summary>
        private Dungeon dungeon;
        /// <summary>
        /// The single held item slot. A second pickup either stacks into it or is offered through
        /// pick.
        /// </summary>
        private Pickable item;
        /// <summary>
        /// Item lying on the current tile that could be swapped in with PICKUP. It is cleared
        /// whenever a move starts.
        /// </summary>
        public Pickable pick;
        /// <summary>
        /// Shop on the current tile, reopened by PICKUP while IDLE and forgotten when the hero
        /// moves off.
        /// </summary>
        public Shop shop;
        /// <summary>
        /// Candidates for an aimed shot. It is filled before SKILL_SHOOT or ITEM_SHOOT and set to
        /// null once a shot is fired; draw iterates it in those states.
        /// </summary>
        private List<Targetable> targets;
        /// <summary>
        /// Tiles offered for a thrown item in ITEM_THROW, built by getThrowTargets.
        /// </summary>
        private List<Tile> throwTargets;
        /// <summary>
        /// Entity the current state acts on: a shot target, an adversary, a crate, a chest or the
        /// crown. The states that consume it set it back to null.
        /// </summary>
        private Entity target;
        /// <summary>
        /// Projectile in flight. update and draw use it only while state is PROJECTILE or
        /// PROJECTILE_THROW.
        /// </summary>
        private Projectile proj;
        /// <summary>
        /// Spinner driving the berserker, thief and healer skills.
        /// </summary>
        public Spinner spin;
        /// <summary>
        /// Timing bar driving the fighter and lancer skills.
        /// </summary>
        public Bar bar;
        /// <summary>
        /// Set by queue while the hero is busy and consumed by executeQueue on the next IDLE tick;
        /// only the last recognised press is kept.
        /// </summary>
        private int queueInput; //0 = none, 1 = move up, 2 = move left, 3 = move right, 4 = skill, 5 = item
        /// <summary>
        /// Pending automatic actions. For the berserker they are attacks fired from in-combat IDLE,
        /// for the healer health drops; exitCombat zeroes it.
        /// </summary>
        public int freehits;
        /// <summary>
        /// Vertical velocity of the hop. Negative values lift the sprite, since zoffset is added to
        /// the draw Y.
        /// </summary>
        protected float jumpSpeed;
        /// <summary>
        /// Current hop height, 0 on the ground and negative in the air.
        /// </summary>
        protected float zoffset;
        /// <summary>
        /// Set false here and exposed publicly; nothing else in this class reads or writes it.
        /// </summary>
        public bool adRevived;
        /// <summary>
        /// True from resurrection frame 15 until the hop lands, so the revive effects fire once and
        /// the landing code runs once.
        /// </summary>
        private bool reviving;
        /// <summary>
        /// Parry prompt shown while a blocked hit waits for the player's reaction.
        /// </summary>
        private AlertButton alertButton;
        /// <summary>
        /// Chance that an incoming hit opens the parry prompt. At 0 the prompt never opens.
        /// </summary>
        private int blockChance;
        /// <summary>
        /// Parry phase: 0 means nothing pending, 1 means a prompt is open and the hit is held, 2
        /// means the parry failed and the held hit must land.
        /// </summary>
        private int blocking;
        /// <summary>
        /// The hit held back while the parry prompt is open, replayed through damage if the parry
        /// fails.
        /// </summary>
        private CachedAttack cachedAttack;

        /// <summary>
        /// Shared game object that gives access to input, sound, effects, random numbers, flags and
        /// the active dungeon.
        /// </summary>
        private Game1 game;

        /// <summary>
        /// Places the hero on tile t, which must not be null, and loads class stats from the class
        /// table. Tutorial mode then zeroes the random chances so fights there are deterministic.
        /// </summary>
        public Player(int playerClass, Tile t, Dungeon dungeon, Game1 game)
        {
            this.game = game;
            currentTile = t;
            // Registering in the tile's entity list is what lets tile checks and same-tile
            // interactions find the hero.
            t.addEntity(this);
            pos = t.getPos();
            // Placeholder until the first draw, which recomputes drawPos from the tile.
            drawPos = new Vector2(pos.X - 8, pos.Y - 8);
            this.playerClass = playerClass;
            playerSkin = 0;
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("CHARACTERS"));
            res = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("RES"));
            nextTile = null;
            moveDirection = "N";
            moveSpeedX = 0;
            moveSpeedY = 0;
            damageFlash = 0;
            freehits = 0;
            speed = .45f;

            //Load class data
            PlayerClasses.PlayerClass playerClassObj = game.utils.playerClasses.getClass(playerClass);
            // Maximum and starting HP both come from the class data. The immortal flag is passed
            // through from game.utils unchanged.
            life = new Life(playerClassObj.getHP(), playerClassObj.getStartHP(), game, true, game.utils.immortal);

            gold = 0;
            gems = 0;

            missChance = playerClassObj.missChance;
            criticalChance = playerClassObj.critChance;
            dodgeChance = playerClassObj.dodgeChance;
            blockChance = playerClassObj.blockChance;

            skillCooldown = 0;
            skillCooldownVal = playerClassObj.skillCooldown;
            skillDamage = playerClassObj.skillDamage;
            // Leaves the cooldown steps from the class data unused when cooldowns are disabled.
            if (game.utils.cooldown == false)
            {
                skillCooldownVal = 0;
            }

            state = "IDLE";
            inCombat = false;
            combatDirection = "";
            combatOffsetX = 0;
            combatOffsetY = 0;
            waiting = 0;
            hold = false;

            hidden = false;
            flip = SpriteEffects.None;
            targets = null;
            throwTargets = null;

            this.dungeon = dungeon;
            item = null;
            pick = null;
            shop = null;
            queueInput = 0;
            adRevived = false;
            reviving = false;
            blocking = 0;

            //Handle tutorial
            if (game.utils.gamemode == "TUTORIAL")
            {
                // With missChance 0 every roll of 0 to 100 passes hit >= 0, criticalChance 0 can
                // never beat rand < 0, and blockChance 0 skips the parry check in damage entirely.
                missChance = 0;
                dodgeChance = 0;
                criticalChance = 0;
                blockChance = 0;
            }

            waitSound = null;
        }

        /// <summary>
        /// Advances the hero by one frame. While waiting is above 0 only the countdown and its
        /// optional sound run; otherwise exactly one branch of the state chain runs, then attack
        /// and dodge tick down. Sprite animation and damageFlash advance on every call either way.
        /// </summary>
        public void update(float elapsed)
        {
            if (waiting > 0)
            {
                //If player is holding, stop the wait countdown from going down
                if (hold == false)
                {
                    waiting--;
                }
                // For example, die sets wait(100) with res_start, so that sound plays after 100
                // unheld ticks, just as the resurrection animation begins.
                if (waiting == 0 && waitSound != null)
                {
                    game.utils.snd.playSnd(waitSound);
                    waitSound = null;
                }
            }
            else
            {
                // Archer aiming. Crosshairs are drawn on each target and the first one tapped
                // receives the arrow.
                if (state == "SKILL_SHOOT")
                {
                    // Snapping pos to the tile keeps the projectile's start point and the text
                    // effects anchored even if pos was left mid-animation.
                    pos = currentTile.getPos();
                    foreach (Targetable t in targets)
                    {
                        if (game.utils.input.checkInput(t.getTargetPosition()))
                        {
                            // Each Targetable in the list must also be an Entity, or this cast
                            // throws.
                            target = (Entity)t;
                            state = "PROJECTILE";
                            proj = new Projectile(0, pos, target.getPos(), 14, skillDamage, game);
                            // The cooldown starts only when an arrow is actually fired, so backing
                            // out with SKILL costs nothing.
                            skillCooldown = skillCooldownVal;
                            targets = null;
                            game.utils.snd.playSnd("player_archer_skill_shot");
                            break;
                        }
                    }
                    // Pressing SKILL again backs out of aiming.
                    if (game.utils.input.checkInput("SKILL", false))
                    {
                        state = "IDLE";
                    }
                }
                else if (state == "ITEM_SHOOT")
                {
                    pos = currentTile.getPos();
                    foreach (Targetable t in targets)
                    {
                        if (game.utils.input.checkInput(t.getTargetPosition()))
                        {
                            target = (Entity)t;
                            state = "PROJECTILE";
                            int projType = 0;
                            int projSpeed = 0;
                            int projPower = 0;
                            // Kunai and Hatchet pick the projectile type and speed, and the item
                            // supplies the power; any other item leaves type, speed and power at
                            // 0.
                            if (item is Kunai)
                            {
                                projType = 1;
                                projSpeed = 12;
                                projPower = item.getPower();
                            }
                            else if (item is Hatchet) {
                                projType = 2;
                                projSpeed = 7;
                                projPower = item.getPower();
                            }
                            proj = new Projectile(projType, pos, target.getPos(), projSpeed, projPower, game);
                            // use(true) commits the item only after a target is chosen; pressing
                            // ITEM instead calls cancel and returns to IDLE.
                            item.use(true);
                            targets = null;
                            break;
                        }
                    }
                    if (game.utils.input.checkInput("ITEM", false))
                    {
                        state = "IDLE";
                        item.cancel();
                    }
                }
                else if (state == "ITEM_THROW")
                {
                    pos = currentTile.getPos();
                    foreach (Tile t in throwTargets)
                    {
                        // Each throw tile is hit-tested as a 32x32 rectangle whose corner is the
                        // tile position.
                        if (game.utils.input.checkInput(new Rectangle((int)t.getPos().X, (int)t.getPos().Y, 32, 32)))
                        {
                            state = "PROJECTILE_THROW";
                            int projType = 0;
                            int projSpeed = 0;
                            int projPower = 0;
                            if (item is Bomb)
                            {
                                projType = 6;
                                projSpeed = 7;
                                projPower = item.getPower();
                            }
                            proj = new Projectile(projType, pos, t.getPos(), projSpeed, projPower, game);
                            if (item is Bomb)
                            {
                                // The arc makes the bomb follow a curve toward the tile instead of
                                // flying straight.
                                proj.setArc(60);
                            }
                            // throwTargets is cleared after committing, since draw only uses it
                            // while state is ITEM_THROW.
                            item.use(true);
                            throwTargets = null;
                            break;
                        }
                    }
                    if (game.utils.input.checkInput("ITEM", false))
                    {
                        state = "IDLE";
                        item.cancel();
                    }
                }
                else if (state == "PROJECTILE")
                {
                    pos = currentTile.getPos();
                    // Projectile.update returning true means the shot has arrived; the shot's
                    // damage is applied to target only if one was picked, with no attacker passed.
                    if (proj.update(elapsed))
                    {
                        state = "IDLE";
                        if (target != null)
                        {
                            target.damage(proj.getDamage(), false, null);
                            target = null;
                        }
                        proj = null;
                    }
                }
                else if (state == "PROJECTILE_THROW")
                {
                    pos = currentTile.getPos();
                    if (proj.update(elapsed))
                    {
                        // A thrown projectile gets finish instead of direct damage, so whatever it
                        // does at its landing tile happens there.
                        proj.finish();
                        state = "IDLE";
                        proj = null;
                    }
                }
                else if (state == "SHOOT_STRAIGHT")
                {
                    pos = currentTile.getPos();
                    // Aims 32 pixels past the last tile north of the hero, then hands off to
                    // PROJECTILE with a type 3 projectile of power 1 and no target.
                    Vector2 projTarget = currentTile.getEndTile("N").getPos();
                    projTarget = new Vector2(projTarget.X, projTarget.Y - 32);
                    proj = new Projectile(3, pos, projTarget, 8, 1, game);
                    state = "PROJECTILE";
                }
                else if (state == "ALERTBUTTON")
                {
                    pos = currentTile.getPos();
                    // update returning true means the player answered the prompt in time; a prompt
                    // that expires instead falls to the branch below.
                    if (alertButton.update(elapsed))
                    {
                        //Successful parry!
                        game.utils.screenshake = 10;
                        alertButton = null;
                        state = "IDLE";
                        blocking = 0;
                        game.utils.snd.playSnd("block");
                        // Both outcomes put the adversary back to WAITING, releasing the
                        // ATTACKWAIT that damage set when the prompt opened.
                        if (game.dungeon.getAdversary() != null)
                        {
                            ((Enemy)game.dungeon.getAdversary()).setState("WAITING");
                        }
                        game.utils.effectManager.addTextEffect("block", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - .01f);
                    }
                    else if (alertButton.isExpired())
                    {
                        //Missed parry, we still have to take damage
                        alertButton = null;
                        state = "IDLE";
                        if (game.dungeon.getAdversary() != null)
                        {
                            ((Enemy)game.dungeon.getAdversary()).setState("WAITING");
                        }
                        blocking = 2; //Guarentee taking the hit
                        // Replays the held hit. With blocking 2, damage skips the block roll and
                        // ignores the dodge roll, so the full damage, critical flag and ailment
                        // apply.
                        damage(cachedAttack.damage, cachedAttack.critical, cachedAttack.ailment, cachedAttack.ailmentCount);
                        cachedAttack = null;
                    }
                }
                else if (state == "SKILL_BAR")
                {
                    // Shared by the fighter and the lancer; bar.getResult is 0 for a miss, and
                    // higher values are better timing.
                    pos = currentTile.getPos();
                    bar.update(elapsed);
                    // Until the bar becomes active, pressing SKILL again leaves without starting
                    // the cooldown.
                    if (bar.getActive() == false)
                    {
                        if (game.utils.input.checkInput("SKILL", false))
                        {
                            state = "IDLE";
                        }
                    }
                    else if (bar.getDone())
                    {
                        // The lancer's projectile power equals the bar result. A result of 3 also
                        // shakes harder and halves the cooldown with integer division, so 5
                        // becomes 2.
                        int perfect = bar.getResult();
                        if (playerClass == PlayerClasses.LANCER)
                        {
                            if (bar.getResult() == 0)
                            {
                                //Miss!
                                skillCooldown = skillCooldownVal;
                                game.utils.effectManager.addTextEffect("fumbled", new Vector2(pos.X - 4, pos.Y - 22), currentTile.getRowDepth() - .01f);
                                game.utils.snd.playSnd("miss");
                                bar = null;
                                state = "IDLE";
                            }
                            else
                            {
                                skillCooldown = skillCooldownVal;
                                Vector2 projTarget = currentTile.getEndTile("N").getPos();
                                projTarget = new Vector2(projTarget.X, projTarget.Y - 32);
                                // Same straight-north shot as SHOOT_STRAIGHT, but its power is the
                                // bar result rather than 1.
                                proj = new Projectile(3, pos, projTarget, 8, bar.getResult(), game);
                                if (perfect == 2)
                                {
                                    game.utils.screenshake = 5;
                                }
                                else if (perfect == 3)
                                {
                                    game.utils.screenshake = 10;
                                    skillCooldown = skillCooldownVal / 2;
                                }
                                game.utils.snd.playSnd("player_lancer_skill");
                                bar = null;
                                state = "PROJECTILE";
                            }
                        }
                        else if (playerClass == PlayerClasses.FIGHTER)
                        {
                            if (bar.getResult() == 0)
                            {
                                //Miss!
                                skillCooldown = skillCooldownVal;
                                game.utils.effectManager.addTextEffect("fumbled", new Vector2(pos.X - 4, pos.Y - 22), currentTile.getRowDepth() - .01f);
                                game.utils.snd.playSnd("miss");
                                state = "IDLE";
                            }
                            else
                            {
                                // A successful fighter bar hands off to FIGHTERSLASH, which deals
                                // the damage once the 12-tick attack countdown ends.
                                skillCooldown = skillCooldownVal;
                                // The adversary must exist here; useSkill only starts the fighter
                                // bar while in combat.
                                target = game.dungeon.getAdversary();
                                attack = 12;
                                game.utils.effectManager.addEffect("BIGSLASH", new Vector2(target.getPos().X - 16, target.getPos().Y - 16), currentTile.getRowDepth() - .001f);
                                game.utils.snd.playSnd("player_fighter_skill");
                                state = "FIGHTERSLASH";
                            }
                        }
                    }
                }
                else if (state == "SKILL_SPIN")
                {
                    // The spinner is updated each tick, and once it reports done each class reads
                    // its result differently.
                    pos = currentTile.getPos();
                    spin.update(elapsed);
                    if (spin.getActive() == false)
                    {
                        if (game.utils.input.checkInput("SKILL", false))
                        {
                            state = "IDLE";
                        }
                    }
                    else if (spin.getDone())
                    {
                        if (playerClass == PlayerClasses.BERSERKER)
                        {
                            // For the berserker the spin result becomes automatic attacks, which the
                            // in-combat IDLE branch fires every 15 ticks.
                            freehits = spin.getResult();
                            skillCooldown = skillCooldownVal;
                            state = "IDLE";
                            spin = null;
                        }
                        else if (playerClass == PlayerClasses.THIEF)
                        {
                            // The thief waits 20 ticks in STEAL before the spinner result decides
                            // whether a coin drops.
                            attack = 20;
                            target = game.dungeon.getAdversary();
                            state = "STEAL";
                            game.utils.snd.playSnd("player_thief_skill");
                            skillCooldown = skillCooldownVal;
                        }
                        else if (playerClass == PlayerClasses.HEALER)
                        {
                            // The healer's result is the number of health drops that HEALERSKILL
                            // will spawn one at a time.
                            freehits = spin.getResult();
                            state = "HEALERSKILL";
                        }
                    }
                }
                else if (state == "STEAL")
                {
                    // A result of 0 fumbles into WAITING. Otherwise a coin worth 20 appears on the
                    // enemy's tile, hops and is auto-collected by the hero, which the thief bonus
                    // in changeGold raises to 22.
                    if (attack == 0)
                    {
                        // The enemy's tile is read through a cast, so target must be an Enemy
                        // here.
                        if (spin.getResult() == 0)
                        {
                            //Fumbled!
                            game.utils.effectManager.addTextEffect("fumbled", new Vector2(pos.X - 4, pos.Y - 22), currentTile.getRowDepth() - .01f);
                            game.utils.snd.playSnd("miss");
                            state = "WAITING";
                        }
                        else
                        {
                            Coin coin = new Coin(((Enemy)target).getCurrentTile(), 20, game);
                            ((Enemy)target).getCurrentTile().addEntity(coin);
                            coin.jump();
                            coin.autoPick(this);
                            state = "IDLE";

                        }
                        target = null;
                        // Both paths clear target and bar so the next skill starts fresh; the
                        // spinner is left in spin.
                        bar = null;
                    }
                }
                else if (state == "FIGHTERSLASH")
                {
                    // Bar results 1, 2 and 3 deal 2, 3 and 4 damage, and result 3 is also shown as
                    // a critical.
                    if (attack == 0)
                    {
                        int result = bar.getResult();
                        bool crit = false;
                        if(result == 3) //display gold on perfect bar (this is admittedly cruel)
                        {
                            crit = true;
                        }
                        target.damage(result + 1, crit, this);
                        state = "WAITING";
                        target = null;
                        bar = null;
                    }
                }
                else if (state == "HEALERSKILL")
                {
                    // Each pass drops one Health pickup and waits 30 ticks, so a result of 3 gives
                    // three drops 30 ticks apart. The next pass finds freehits at 0, waits 40 and
                    // starts the cooldown; a result of 0 goes straight to that.
                    if (freehits == 0)
                    {
                        wait(40);
                        state = "IDLE";
                        skillCooldown = skillCooldownVal;
                    }
                    else
                    {
                        freehits--;
                        wait(30);
                        // The Health pickup is placed on the hero's own tile, hops and is
                        // collected by the hero automatically.
                        Health h = new Health(currentTile, game);
                        currentTile.addEntity(h);
                        h.jump();
                        h.autoPick(this);
                    }
                }
                else if (state == "BOSSHIT")
                {
                    // After the 5-tick lunge set by move, the boss takes 1 damage with the hero as
                    // attacker.
                    if (attack == 0)
                    {
                        target.damage(1, false, this);
                        target = null;
                        state = "WAITING_NOSCROLL";
                    }
                }
                else if (state == "BREAK")
                {
                    // Crates and flowers take a single point of damage after the lunge, then the
                    // hero waits.
                    if (attack == 0)
                    {
                        target.damage(1, false, this);
                        target = null;
                        state = "WAITING_NOSCROLL";
                    }
                }
                else if (state == "WIN")
                {
                    // hold together with wait(1) freezes update on its first tick of waiting. The
                    // IDLE state set here only resumes once something outside clears hold.
                    if (attack == 0)
                    {
                        target.damage(1, false, this);
                        hold = true;
                        wait(1);
                        state = "IDLE";
                    }
                }
                else if (state == "CHEST")
                {
                    // While the chest reports state 0, each tick after the lunge hits it for 1.
                    // Once it reports 3 the hero trashes it and moves on.
                    if (((Chest)target).getState() == 0)
                    {
                        if (attack == 0)
                        {
                            target.damage(1, false, this);
                        }
                    }
                    else if (((Chest)target).getState() == 3)
                    {
                        target.trash();
                        target = null;
                        state = "WAITING_NOSCROLL";
                    }
                }
                else if (state == "LCHEST")
                {
                    // Same as CHEST, but the hit only happens with a Key in hand. The key entity
                    // is trashed and the slot emptied, so it opens one chest.
                    if (((LockedChest)target).getState() == 0)
                    {
                        if (attack == 0)
                        {
                            if (item != null && item is Key)
                            {
                                target.damage(1, false, this);
                                ((Entity)item).trash();
                                removeItem();
                            }
                            else
                            {
                                //Trigger same tile interactions
                                game.utils.screenshake = 5;
                                doSameTileInteractions();
                                state = "IDLE";
                            }
                        }
                    }
                    else if (((LockedChest)target).getState() == 3){
                        target.trash();
                        target = null;
                        state = "WAITING_NOSCROLL";
                    }
                }
                else if (state == "MIMICSPAWN")
                {
                    // Same pattern as CHEST, except that a mimic spawn counts as finished at state
                    // 2.
                    if (((MimicSpawn)target).getState() == 0)
                    {
                        if (attack == 0)
                        {
                            target.damage(1, false, this);
                        }
                    }
                    else if (((MimicSpawn)target).getState() == 2)
                    {
                        target.trash();
                        target = null;
                        state = "WAITING_NOSCROLL";
                    }
                }
                else if (state == "DROWN")
                {
                    // attack here is the hidden time set by doEntityInteractions. When it ends,
                    // the hero reappears on the exit tile sidestepped 8 pixels, is shown again and
                    // takes 1 unblockable damage.
                    if (attack == 0)
                    {
                        pos = currentTile.getPos();
                        if (flip == SpriteEffects.None)
                        {
                            drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24);

                        }
                        else
                        {
                            drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24);
                        }
                        state = "WAITING";
                        hidden = false;
                        slip = 2;
                        game.utils.screenshake = 5;
                        // damage(int) returns true when the hero died, in which case die has
                        // already run. On survival, the dungeon loop is told to run same-tile
                        // interactions on the exit tile.
                        if (damage(1) == false)
                        {
                            game.dungeon.setLoopstage("SAMETILE_1"); //Trigger same tile interactions
                        }
                    }
                }
                else if (state == "SLIP")
                {
                    // slip still holds the direction of the move that landed on the trap: 0 means
                    // N, -1 NW, 1 NE. The slide repeats that move unless an enemy stands on the
                    // next tile.
                    if (slip == 0)
                    {
                        // A missing tile still calls move, which then plays the can't-move
                        // feedback and sets IDLE.
                        if (currentTile.getNextTile("N") == null || (currentTile.getNextTile("N") != null && (currentTile.getNextTile("N").checkEnemy() == false)))
                        {
                            move("N");
                            game.dungeon.setLoopstage("WAITING"); //stall the loop so you can't do anything while moving
                        }
                        else
                        {
                            // An enemy ahead stops the slide. Resetting slip to 2 keeps the trap
                            // from firing again on this tile.
                            state = "WAITING";
                            slip = 2;
                        }

                    }
                    else if (slip == -1)
                    {
                        if (currentTile.getNextTile("NW") == null || (currentTile.getNextTile("NW") != null && (currentTile.getNextTile("NW").checkEnemy() == false)))
                        {
                            move("NW");
                            game.dungeon.setLoopstage("WAITING"); //stall the loop so you can't do anything while moving
                        }
                        else
                        {
                            state = "WAITING";
                            slip = 2;
                        }
                    }
                    else if (slip == 1)
                    {
                        if (currentTile.getNextTile("NE") == null || (currentTile.getNextTile("NE") != null && (currentTile.getNextTile("NE").checkEnemy() == false)))
                        {
                            move("NE");
                            game.dungeon.setLoopstage("WAITING"); //stall the loop so you can't do anything while moving
                        }
                        else
                        {
                            state = "WAITING";
                            slip = 2;
                        }
                    }
                }
                else if (state == "RES" || state == "ADRES")
                {
                    // The resurrection sprite animates and climbs until its animation reports
                    // done; the rise follows resSpeed.
                    if (res.getDone() == false)
                    {
                        res.UpdateFrame(elapsed, false, 18, 12);
                        if (resHeight < 40)
                        {
                            resHeight += resSpeed;
                            resSpeed -= 0.34f;
                            if (resSpeed < 0)
                            {
                                resSpeed = .05f;
                            }
                        }
                    }
                    // Frame 15 is where the grave sprite gives way to the hero in draw. The
                    // reviving flag makes the life, effects and jump happen only once.
                    if (res.getFrame() == 15 && reviving == false)
                    {
                        game.utils.screenshake = 5;
                        life.addLife(2);
                        game.utils.effectManager.addEffect("ROCK_FALL", new Vector2(currentTile.getPos().X - 5, currentTile.getPos().Y - 1), .8f);
                        game.utils.snd.playSnd("res_end");
                        // RES is the state die sets when a Feather is held, and leaving the revive
                        // there empties the slot.
                        if (state == "RES")
                        { //Did not elevate, remove the item
                            item = null;
                        }
                        reviving = true;
                        // The hop lifts the revived hero off the grave; landing is detected below
                        // when zoffset returns to 0.
                        jump();
                    }
                    else if (reviving)
                    {
                        jumpUpdate();
                        // Landing ends the revive: music resumes, or restarts on the biome track
                        // if it cannot resume. The tile is processed again, and the resurrection
                        // fields are reset so a later death can replay the sequence.
                        if (zoffset == 0)
                        {
                            state = "WAITING";
                            if (game.utils.snd.resumeBGM() == false)
                            {
                                game.utils.snd.triggerBGM(game.utils.snd.getTrack(game.dungeon.biome), true);
                            }
                            game.dungeon.setLoopstage("SAMETILE_1"); //Trigger same tile interactions
                            reviving = false;
                            resHeight = 0;
                            res.Reset();
                            resSpeed = 5;
                        }
                    }
                }
                else if (inCombat)
                {
                    // Combat sub-states. Their priority order is automatic free hits, attack,
                    // skill, item, then pickup.
                    pos = currentTile.getPos();
                    if (state == "IDLE")
                    {
                        if (freehits > 0)
                        {
                            // Berserker free hits fire one attack per 15-tick wait until freehits
                            // runs out.
                            atk();
                            wait(15);
                        }
                        else if (game.utils.input.checkInput("ATTACK", false) || Keyboard.GetState().IsKeyDown(Keys.Up))
                        {
                            // The keyboard Up key also attacks, alongside the ATTACK input.
                            atk();
                        }
                        else if (game.utils.input.checkInput("SKILL", false) && skillCooldown == 0)
                        {
                            useSkill();
                        }
                        else if (item != null && game.utils.input.checkInput("ITEM", false))
                        {
                            // Pressing ITEM while the item is already in use cancels it instead of
                            // using it again.
                            if (item.inUse())
                            {
                                item.cancel();
                            }
                            else
                            {
                                useItem();
                            }
                        }
                        else if (pick != null && game.utils.input.checkInput("PICKUP", false))
                        {
                            pickup();
                        }
                    }
                    else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                    {
                        // Both attack states resolve only after the 5-tick lunge. A critical was
                        // already decided in atk, so it skips the miss roll.
                        if (attack == 0)
                        {
                            if (state == "ATTACKING_CRITICAL")
                            {
                                state = "HIT_CRIT";
                            }
                            else
                            {
                                // The roll is 0 to 100 and a hit needs it to be at least the miss
                                // chance. A missChance of 10 misses on 10 of 101 rolls, 0 never
                                // misses, and confusion adds 20 to that.
                                int hit = game.utils.rand.Next(0, 0x65);
                                int missChanceVal = missChance;
                                if (life.hasAilment(Life.CONFUSED))
                                {
                                    missChanceVal += 20;
                                }
                                if (hit >= missChanceVal)
                                {
                                    //Hit
                                    state = "HIT";
                                }
                                else
                                {
                                    //Miss!
                                    game.utils.effectManager.addTextEffect("miss", new Vector2(pos.X + 5, pos.Y - 22), currentTile.getRowDepth() - .01f);
                                    game.utils.snd.playSnd("miss");
                                    state = "MISS";
                                }
                            }
                        }
                    }
                    else if (state == "CRITICAL_FLASH")
                    {
                        // A critical takes four phases: the flash effect with a 30-tick wait,
                        // CRITICAL, a 5-tick lunge in ATTACKING_CRITICAL, then HIT_CRIT.
                        game.utils.effectManager.addEffect("CRITICAL", new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + .01f);
                        state = "CRITICAL";
                        game.utils.snd.playSnd("critical_flash");
                        wait(30);
                    }
                    else if (state == "CRITICAL")
                    {
                        state = "ATTACKING_CRITICAL";
                        attack = 5;
                    }
                    else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                    {
                        // Outcome states last a single update before handing control to WAITING.
                        state = "WAITING";
                    }
                }
                else if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    // A shop on the tile takes PICKUP ahead of an item. This check is not chained
                    // to the movement checks below, so a pickup and a move can start in the same
                    // tick.
                    if (shop != null && game.utils.input.checkInput("PICKUP", false))
                    {
                        shop.activate(this);
                    }
                    else if (pick != null && game.utils.input.checkInput("PICKUP", false))
                    {
                        pickup();
                    }
                    // A buffered input replaces live input for this tick, and executeQueue clears
                    // it afterwards.
                    if (queueInput == 0)
                    {
                        if (game.utils.input.checkInput("MOVEUP", false) || Keyboard.GetState().IsKeyDown(Keys.Up))
                        {
                            move("N");
                            // The dust effect is placed at the tile the hero is leaving, since pos
                            // was just snapped there.
                            game.utils.effectManager.addEffect("PLAYER_DUST_UP", pos, .7f);
                        }
                        else if (game.utils.input.checkInput("MOVELEFT", false) || Keyboard.GetState().IsKeyDown(Keys.Left))
                        {
                            move("NW");
                            game.utils.effectManager.addEffect("PLAYER_DUST_LEFT", pos, .7f);
                            // Moving left shows the unflipped sprite and moving right flips it,
                            // the same facing that setCombatOffsets uses.
                            flip = SpriteEffects.None;
                        }
                        else if (game.utils.input.checkInput("MOVERIGHT", false) || Keyboard.GetState().IsKeyDown(Keys.Right))
                        {
                            move("NE");
                            game.utils.effectManager.addEffect("PLAYER_DUST_RIGHT", pos, .7f);
                            flip = SpriteEffects.FlipHorizontally;
                        }
                        else if (game.utils.input.checkInput("SKILL", false) && skillCooldown == 0)
                        {
                            useSkill();
                        }
                        else if (item != null && game.utils.input.checkInput("ITEM", false))
                        {
                            if (item.inUse())
                            {
                                item.cancel();
                            }
                            else
                            {
                                useItem();
                            }
                        }
                    }
                    else
                    {
                        executeQueue();
                    }
                }
                else if (state == "MOVING")
                {
                    if (moveDirection == "N")
                    {
                        // Speed builds up each tick. Once pos passes the next tile's Y, the hero
                        // snaps onto it and moves from the old tile's entity list to the new one.
                        moveSpeedY = moveSpeedY + speed;
                        pos.Y -= moveSpeedY;
                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            currentTile.removeEntity(this);
                            currentTile = nextTile;
                            currentTile.addEntity(this);
                            nextTile = null;
                            pos = currentTile.getPos();
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            slip = 0; //trigger slip at end of tick
                            state = "WAITING";
                        }
                    }
                    else if (moveDirection == "NW")
                    {
                        // Diagonal moves clamp X and Y separately at the destination. Arrival is
                        // detected only when both have been clamped, so pos equals the tile
                        // position exactly.
                        moveSpeedX = moveSpeedX + speed;
                        moveSpeedY = moveSpeedY + speed;
                        pos.X -= moveSpeedX;
                        pos.Y -= moveSpeedY;
                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X <= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            currentTile.removeEntity(this);
                            currentTile = nextTile;
                            currentTile.addEntity(this);
                            nextTile = null;
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            slip = -1; //trigger slip at end of tick
                            state = "WAITING";
                        }
                    }
                    else if (moveDirection == "NE")
                    {
                        moveSpeedX = moveSpeedX + speed;
                        moveSpeedY = moveSpeedY + speed;
                        pos.X += moveSpeedX;
                        pos.Y -= moveSpeedY;
                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            pos.Y = nextTile.getPos().Y;
                        }
                        if (pos.X >= nextTile.getPos().X)
                        {
                            pos.X = nextTile.getPos().X;
                        }
                        if (pos == nextTile.getPos())
                        {
                            currentTile.removeEntity(this);
                            currentTile = nextTile;
                            currentTile.addEntity(this);
                            nextTile = null;
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            slip = 1; //trigger slip at end of tick
                            state = "WAITING";
                        }
                    }
                }
                // These counters drop after the state branch. atk sets attack to 5 and it reaches
                // 4 the same tick, so the attack resolves on the sixth update.
                if (attack > 0)
                {
                    attack--;
                }
                if (dodge > 0)
                {
                    dodge--;
                }
            }
            // Animation is not gated by waiting, so the idle loop keeps playing during pauses.
            spr.UpdateFrame(elapsed, true, 4, 8);
            if (damageFlash > 0)
            {
                damageFlash--;
            }
        }

        /// <summary>
        /// Draws nothing while hidden. Otherwise it recomputes drawPos from the tile each frame, or
        /// from pos while MOVING, adding the lunge offset while attack runs or the sidestep while
        /// dodge runs. It then draws crosshairs, projectile, grave or character and the shadow by
        /// state, and finally the parry prompt.
        /// </summary>
        public void draw(SpriteBatch batch)
        {
            if (hidden == false)
            {
                if (state == "MOVING")
                {
                    drawPos = new Vector2(pos.X - 8, pos.Y - 24);
                }

                else if (attack > 0 && waiting == 0)
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8 + combatOffsetX, currentTile.getPos().Y - 24 + combatOffsetY);

                }
                else if (dodge > 0 && waiting == 0)
                {
                    // The dodge sidestep is 8 pixels right when unflipped and 8 pixels left when
                    // flipped.
                    if (flip == SpriteEffects.None)
                    {
                        drawPos = new Vector2(currentTile.getPos().X - 8 + 8, currentTile.getPos().Y - 24);

                    }
                    else
                    {
                        drawPos = new Vector2(currentTile.getPos().X - 8 - 8, currentTile.getPos().Y - 24);
                    }
                }
                else
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8, currentTile.getPos().Y - 24);
                }
                if (state == "SKILL_SHOOT" || state == "ITEM_SHOOT")
                {
                    foreach (Targetable t in targets)
                    {
                        // Crosshairs are drawn 3 pixels up and left of each target point, at layer
                        // depth 0.
                        batch.Draw(game.utils.spriteManager.getTexture("CROSSHAIR"), new Vector2((t.getTargetPosition().X - 3), (t.getTargetPosition().Y - 3)), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    }
                }
                else if (state == "ITEM_THROW")
                {
                    foreach (Tile t in throwTargets)
                    {
                        batch.Draw(game.utils.spriteManager.getTexture("CROSSHAIR"), new Vector2((t.getPos().X - 3), (t.getPos().Y - 3)), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    }
                }
                if (state == "PROJECTILE" || state == "PROJECTILE_THROW")
                {
                    proj.draw(batch);
                }
                if (state == "DEAD")
                {
                    batch.Draw(game.utils.spriteManager.getTexture("GRAVE"), drawPos, new Rectangle(0, 0, 48, 48), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                }
                else if (state == "RES" || state == "ADRES")
                {
                    float rowDepth = currentTile.getRowDepth();
                    // The resurrection sprite is drawn resHeight pixels above the tile, just in
                    // front of the tile row's depth.
                    if (res.getDone() == false)
                    {
                        res.DrawFrame(batch, new Vector2(currentTile.getPos().X - 2, currentTile.getPos().Y - resHeight), rowDepth - .0001f, 37, 34);
                    }
                    // Before frame 15 the grave is still shown. From frame 15 on, the hero is
                    // drawn with the hop offset plus a shadow.
                    if (res.getFrame() < 15)
                    {
                        batch.Draw(game.utils.spriteManager.getTexture("GRAVE"), drawPos, new Rectangle(0, 0, 48, 48), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, rowDepth);
                    }
                    else
                    {
                        spr.DrawFrame(batch, new Vector2(drawPos.X, drawPos.Y + zoffset), rowDepth, 48, 48, 255, playerClass, 0f, Vector2.Zero, Color.White, flip);
                        batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y + 41), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, .9f);

                    }
                }
                else
                {
                    float rowDepth = currentTile.getRowDepth();
                    if (damageFlash == 0)
                    {
                        spr.DrawFrame(batch, drawPos, rowDepth, 48, 48, 255, playerClass, 0f, Vector2.Zero, Color.White, flip);
                    }
                    else
                    {
                        // The flash sheet is indexed by 48-pixel cells, column playerSkin and row
                        // playerClass; class 2 with skin 0 reads the cell at (0, 96).
                        batch.Draw(game.utils.spriteManager.getTexture("CHARACTERS_FLASH"), drawPos, new Rectangle(playerSkin * 48, playerClass * 48, 48, 48), Color.White, 0, Vector2.Zero, 1f, flip, rowDepth);
                    }
                    // The shadow sits 11 pixels right of and 41 below the sprite corner, at a
                    // fixed depth of .9.
                    batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y + 41), game.utils.actorShadow, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, .9f);
                }
                if (alertButton != null)
                {
                    alertButton.draw(batch);
                    // If state has left ALERTBUTTON without update resolving the prompt, the
                    // prompt and the held hit are dropped after this frame.
                    if (state != "ALERTBUTTON")
                    {
                        blocking = 0;
                        cachedAttack = null;
                        alertButton = null;
                    }
                }
            }
        }

        /// <summary>
        /// Applies raw damage with no block, dodge or critical handling and calls die if Life
        /// reports death. It returns that death flag and is used when the hero surfaces from water
        /// or a pit.
        /// </summary>
        public bool damage(int damage)
        {
            bool dead = life.damage(damage, false);
            if (dead)
            {
                die();
            }
            return dead;
        }

        /// <summary>
        /// Forwards to the full overload with ailment -1, meaning none, and a count of 1, so block
        /// and dodge rules still apply.
        /// </summary>
        public bool damage(int damageVal, bool critical, Player player = null)
        {
            return damage(damageVal, critical, -1, 1);
        }

        /// <summary>
        /// Resolves an incoming hit in order: an optional parry prompt, then the dodge roll, life
        /// damage and feedback, then an ailment. It returns true only when this hit kills. While a
        /// parry prompt is pending it returns false and the hit is held in cachedAttack.
        /// </summary>
        public bool damage(int damage, bool critical, int ailment, int ailmentCount = 1)
        {
            if (blocking == 0 && blockChance > 0 && game.dungeon.getAdversary() != null)
            {
                // Block roll of 0 to 100 inclusive. A blockChance of 10 opens the prompt on rolls
                // 0 through 10, 11 outcomes of 101, and only when an adversary exists.
                int hit = game.utils.rand.Next(0, 0x65);
                if (blockChance >= hit)
                {
                    blocking = 1;
                    // The hit is stored rather than applied, and the adversary is parked in
                    // ATTACKWAIT until the ALERTBUTTON branch of update settles the parry.
                    cachedAttack = new CachedAttack(damage, critical, ailment, ailmentCount);
                    alertButton = new AlertButton(game);
                    state = "ALERTBUTTON";
                    game.utils.snd.playSnd("parry_alert");
                    ((Enemy)game.dungeon.getAdversary()).setState("ATTACKWAIT");
                }
            }
            if (blocking != 1)
            { //If blocking == 1, we can't be damaged yet, the blocking step is still occuring
                // A hit lands when the roll exceeds dodgeChance or is critical, so a dodgeChance
                // of 10 lets 90 of 101 rolls through and criticals cannot be dodged.
                int dodgeHit = game.utils.rand.Next(0, 0x65);
                if (blocking == 2 || (dodgeHit > dodgeChance || critical))
                { //Blocking == 2 if guarenteeing the hit and we missed the block
                    // Clearing blocking lets the next hit roll for a parry again.
                    blocking = 0;
                    bool dead = life.damage(damage, critical);
                    if (dead)
                    {
                        die();
                        // A fatal hit returns before any hit effects or ailments.
                        return dead;
                    }
                    // Zero-damage hits skip the slash, sound and flash but can still inflict an
                    // ailment below.
                    if (damage > 0)
                    {
                        game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - .01f);
                        if (critical)
                        {
                            game.utils.snd.playSnd("critical_hit");
                            game.utils.screenshake = 10;
                        }
                        else
                        {
                            game.utils.snd.playSnd("player_damage");
                            game.utils.screenshake = 5;
                        }
                        damageFlash = 5;
                    }

                    if (ailment != -1)
                    {
                        if (ailment == 0)
                        {
                            //Poison
                            bool result = life.setAilment(ailment, ailmentCount);
                            if (result)
                            {
                                game.utils.effectManager.addTextEffect("poisoned", new Vector2(pos.X - 7, pos.Y - 22), currentTile.getRowDepth() - .01f);
                                return dead;
                            }
                        }
                        else if (ailment == 1)
                        {
                            //Ink 
                            bool result = life.setAilment(ailment, ailmentCount);
                            if (result)
                            {
                                game.utils.snd.playSnd("slime_move");
                                game.utils.effectManager.addEffect("INK", new Vector2(drawPos.X + 8, drawPos.Y + 8), currentTile.getRowDepth() - .01f);
                                game.utils.effectManager.addTextEffect("blind", new Vector2(pos.X - 0, pos.Y - 18), currentTile.getRowDepth() - .01f);
                                return dead;
                            }
                        }
                        else if (ailment == Life.CONFUSED)
                        {
                            //Confused
                            bool result = life.setAilment(ailment, ailmentCount);
                            if (result)
                            {
                                game.utils.effectManager.addTextEffect("confused", new Vector2(pos.X - 6, pos.Y - 18), currentTile.getRowDepth() - .01f);
                            }
                        }
                    }
                    return dead;
                }
                else
                {
                    game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X - 0, pos.Y - 22), currentTile.getRowDepth() - .01f);
                    game.utils.snd.playSnd("dodge");
                    // The sidestep lasts 5 ticks, through the dodge countdown in update and the
                    // offset in draw.
                    dodge = 5;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Ends combat, plays the death sound and clears ailments. A held Feather starts the RES
        /// sequence: music paused, dungeon loop stalled, a 100-tick wait, then res_start. Otherwise
        /// the music stops and the grave state takes over.
        /// </summary>
        public void die()
        {
            game.utils.screenshake = 10;
            inCombat = false;
            exitCombat();
            game.utils.snd.playSnd("player_dead");
            life.removeAllAilments();
            if (item != null && item is Feather)
            {
                // The feather stays in the slot here; the RES branch of update empties it when the
                // hero rises.
                game.utils.snd.pauseBGM();
                state = "RES";
                game.dungeon.setLoopstage("WAITING");
                res.Reset();
                wait(100);
                waitSound = "res_start";
            }
            else
            {
                game.utils.snd.stopBGM();
                state = "DEAD";
            }
        }

        /// <summary>
        /// Starts a step toward dir, or converts it into a bump action or a can't-move response.
        /// </summary>
        public void move(string dir)
        {
            //Intercept move direction if confused
            if (life.hasAilment(Life.CONFUSED) && game.utils.rand.Next(0, 2) == 0)
            {
                //One of three directions
                string[] directions = { "N", "NW", "NE" };
                // Confusion rerolls on half of all moves, and one reroll in three lands on the
                // original direction, so one move in three goes another way.
                dir = directions[game.utils.rand.Next(0, 3)];
            }
            nextTile = currentTile.getNextTile(dir);
            if (nextTile != null)
            {
                // An interactable on the destination blocks the step. Most kinds start a 5-tick
                // lunge whose state resolves in update; walls only give feedback and leave the
                // state unchanged; other kinds do nothing.
                Entity target = nextTile.checkInteractable();
                if (target != null)
                {
                    //Actions to take when I bump into a thing
                    slip = 2;
                    if (target is Crate || target is Flower)
                    {
                        state = "BREAK";
                        attack = 5;
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is LockedChest)
                    {
                        state = "LCHEST";
                        attack = 5;
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is Chest)
                    {
                        state = "CHEST";
                        attack = 5;
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is MimicSpawn)
                    {
                        state = "MIMICSPAWN";
                        attack = 5;
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is Berokeros)
                    {
                        state = "BOSSHIT";
                        attack = 5;
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is Crown)
                    {
                        state = "WIN";
                        // The crown grants 400 gold through changeGold, which is 402 for a thief,
                        // then plays the win sound over stopped music.
                        changeGold(400);
                        attack = 5;
                        game.utils.snd.stopBGM();
                        game.utils.snd.playSnd("win");
                        setCombatOffsets(dir);
                        this.target = target;
                    }
                    else if (target is Wall || target is InvisibleWall)
                    {
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("player_cant_move", "REPLACE");
                    }
                }
                else
                {
                    // Starting a step forgets the pick and shop of the old tile; arrival
                    // processing will set them again if the new tile has them.
                    pick = null;
                    shop = null;
                    state = "MOVING";
                    moveDirection = dir;
                    game.utils.snd.playSnd("player_step", .8f, 0, 0);
                }
            }
            else
            {
                game.utils.screenshake = 5;
                game.utils.snd.playSnd("player_cant_move", "REPLACE");
                state = "IDLE";
            }
        }

        /// <summary>
        /// Buffers one input while the hero is busy. When several are pressed, up beats left, left
        /// beats right, then skill, then item; no press leaves the buffer as it was.
        /// </summary>
        public void queue()
        {
            if (game.utils.input.checkInput("MOVEUP", false))
            {
                queueInput = 1;
            }
            else if (game.utils.input.checkInput("MOVELEFT", false))
            {
                queueInput = 2;
            }
            else if (game.utils.input.checkInput("MOVERIGHT", false))
            {
                queueInput = 3;
            }
            else if (game.utils.input.checkInput("SKILL", false))
            {
                queueInput = 4;
            }
            else if (game.utils.input.checkInput("ITEM", false))
            {
                queueInput = 5;
            }
        }

        /// <summary>
        /// Replays the buffered input. A skill on cooldown or an item press with an empty slot is
        /// dropped, since the buffer is reset to 0 regardless.
        /// </summary>
        public void executeQueue()
        {
            //Up
            if (queueInput == 1)
            {
                move("N");
                game.utils.effectManager.addEffect("PLAYER_DUST_UP", pos, .7f);
            }
            else if (queueInput == 2)
            {
                move("NW");
                game.utils.effectManager.addEffect("PLAYER_DUST_LEFT", pos, .7f);
                flip = SpriteEffects.None;
            }
            else if (queueInput == 3)
            {
                move("NE");
                game.utils.effectManager.addEffect("PLAYER_DUST_RIGHT", pos, .7f);
                flip = SpriteEffects.FlipHorizontally;
            }
            else if (queueInput == 4 && skillCooldown == 0)
            {
                useSkill();
            }
            else if (queueInput == 5 && item != null)
            {
                useItem();
            }
            queueInput = 0;
        }

        public void clearQueue()
        {
            queueInput = 0;
        }

        public Life getLife()
        {
            return life;
        }

        public int getGold()
        {
            return gold;
        }

        /// <summary>
        /// Adds gold, giving thieves 2 extra on each gain, so a 20-coin pickup gives 22. Only gains
        /// add to game.utils.coins, so spending lowers gold but not that running total.
        /// </summary>
        public void changeGold(int amount)
        {
            if (amount > 0 && playerClass == PlayerClasses.THIEF)
            {
                amount += 2;
            }
            gold += amount;
            if (amount > 0)
            {
                game.utils.coins += amount;
            }
        }

        public int getGems()
        {
            return gems;
        }

        public void setState(string state)
        {
            this.state = state;
        }

        public int getClass()
        {
            return playerClass;
        }

        /// <summary>
        /// Changes only the id used for skill branches and sprite rows; HP, chances and cooldown
        /// from the old class stay as loaded.
        /// </summary>
        public void setClass(int newClass)
        {
            playerClass = newClass;
        }

        /// <summary>
        /// Starts the class skill or gives can't-use feedback. Fighter, berserker and thief need
        /// combat; archer and lancer need to be outside it. The healer also needs missing life, and
        /// the knight works anywhere unless armour is full. The cooldown starts later, when the
        /// skill resolves, except for the knight.
        /// </summary>
        private void useSkill()
        {
            if (playerClass == PlayerClasses.FIGHTER)
            {
                if (inCombat)
                {
                    bar = new Bar(game, this);
                    state = "SKILL_BAR";
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.ARCHER)
            {
                // Targets are fetched first, so the skill fails with feedback when the room has
                // none.
                getShootTargets();
                if (targets.Count > 0)
                {
                    if (inCombat == false)
                    {
                        state = "SKILL_SHOOT";
                        game.utils.snd.playSnd("player_archer_skill_draw");
                    }
                    else
                    {
                        //Can't use
                        game.utils.screenshake = 5;
                        game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                    }
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.BERSERKER)
            {
                if (inCombat)
                {
                    List<int> options = new List<int>();
                    options.Add(0);
                    options.Add(2);
                    options.Add(3);
                    options.Add(2);
                    // The spinner's result later becomes the berserker's free hit count in update.
                    spin = new Spinner(game, this, 0, 3, options, true);
                    state = "SKILL_SPIN";
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.LANCER)
            {
                if (inCombat == false)
                {
                    //Trigger skill bar to determine how far to throw lance
                    bar = new Bar(game, this);
                    state = "SKILL_BAR";
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.THIEF)
            {
                if (inCombat)
                {
                    List<int> options = new List<int>();
                    options.Add(0);
                    options.Add(4);
                    options.Add(4);
                    spin = new Spinner(game, this, 0, 3, options, true);
                    state = "SKILL_SPIN";
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.KNIGHT)
            {
                if (life.isMaxArmor() == false)
                {
                    // The knight's skill acts at once with no minigame, so its cooldown starts
                    // here.
                    life.setRandomArmored();
                    skillCooldown = skillCooldownVal;
                    game.utils.snd.playSnd("player_knight_skill");
                    game.utils.effectManager.addEffect("KNIGHT_SKILL", new Vector2(pos.X - 5, pos.Y - 40), 0);
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
            else if (playerClass == PlayerClasses.HEALER)
            {
                // The healer can only spin outside combat and only when life is below maximum.
                if (inCombat == false && life.isMaxLife() == false)
                {
                    List<int> options = new List<int>();
                    options.Add(0);
                    options.Add(0);
                    options.Add(1);
                    options.Add(2);
                    options.Add(3);
                    spin = new Spinner(game, this, 0, 3, options, true);
                    state = "SKILL_SPIN";
                }
                else
                {
                    //Can't use
                    game.utils.screenshake = 5;
                    game.utils.snd.playSnd("player_cant_skill", "REPLACE");
                }
            }
        }

        public void getShootTargets()
        {
            targets = dungeon.getCurrentTargetables();
        }

        /// <summary>
        /// Builds the tile list for thrown items from rows with index above 1, offering each tile
        /// none of whose entities is a Targetable, Water or Wall.
        /// </summary>
        public void getThrowTargets()
        {
            throwTargets = new List<Tile>();
            foreach (Dungeon.Row r in game.dungeon.getRows())
            {
                if (r.getRowIndex() > 1)
                {
                    foreach (Tile t in r.getTiles())
                    {
                        bool canThrow = false;
                        foreach (Entity e in t.getEntities())
                        {
                            if (e is Targetable || e is Water || e is Wall)
                            {
                                canThrow = true;
                                break;
                            }
                        }
                        if (canThrow == false)
                        {
                            throwTargets.Add(t);
                        }
                    }
                }
            }
        }

        public List<Targetable> getTargets()
        {
            return targets;
        }

        /// <summary>
        /// Runs once per dungeon step. It lowers the cooldown and plays the charge sound on the
        /// step it reaches 0, so a cooldown of 3 is ready on the third step; it then advances
        /// ailments and kills the hero if they prove fatal.
        /// </summary>
        public void skillStep()
        {
            if (skillCooldown > 0)
            {
                skillCooldown--;
                if (skillCooldown == 0)
                {
                    game.utils.snd.playSnd("skill_charge");
                }
            }
            if (life.advanceAilment())
            {
                die();
            }
        }

        public int getSkillCooldown()
        {
            return skillCooldown;
        }

        public void setSkillCooldown(int cooldown)
        {
            skillCooldown = cooldown;
        }

        public string getState()
        {
            return state;
        }

        public Tile getCurrentTile()
        {
            return currentTile;
        }

        public Vector2 getPos()
        {
            return pos;
        }

        public Vector2 getDrawPos()
        {
            return drawPos;
        }

        /// <summary>
        /// Clearing the queue keeps a move buffered before the fight from firing into it.
        /// playerTurn false puts the hero in WAITING instead of IDLE.
        /// </summary>
        public void enterCombat(string combatDirection, bool playerTurn = true)
        {
            inCombat = true;
            this.combatDirection = combatDirection;
            clearQueue();
            setCombatOffsets(combatDirection);
            if (playerTurn)
            {
                state = "IDLE";
            }
            else
            {
                state = "WAITING";
            }
        }

        /// <summary>
        /// Sets a 6-pixel lunge toward dir and faces the sprite that way. N leaves the facing as it
        /// was, and an unknown direction changes nothing.
        /// </summary>
        public void setCombatOffsets(string dir)
        {
            if (dir == "N")
            {
                combatOffsetX = 0;
                combatOffsetY = -6;
            }
            else if (dir == "NW")
            {
                combatOffsetX = -6;
                combatOffsetY = -6;
                flip = SpriteEffects.None;
            }
            else if (dir == "NE")
            {
                combatOffsetX = 6;
                combatOffsetY = -6;
                flip = SpriteEffects.FlipHorizontally;
            }
            else if (dir == "W")
            {
                combatOffsetX = -6;
                combatOffsetY = 0;
                flip = SpriteEffects.None;
            }
            else if (dir == "E")
            {
                combatOffsetX = 6;
                combatOffsetY = 0;
                flip = SpriteEffects.FlipHorizontally;
            }
        }

        /// <summary>
        /// Zeroing freehits and attack stops pending automatic attacks and ends any lunge in
        /// progress.
        /// </summary>
        public void exitCombat()
        {
            inCombat = false;
            combatOffsetX = 0;
            combatOffsetY = 0;
            freehits = 0;
            attack = 0;
        }

        /// <summary>
        /// Runs each entity on the hero's tile through doEntityInteractions and returns false if
        /// any still needs more ticks, so the dungeon loop can call it again until everything
        /// reports done. An empty tile is done at once.
        /// </summary>
        public bool doSameTileInteractions()
        {
            bool done = true;
            if (currentTile.getEntities().Count > 0)
            {
                foreach (Entity e in currentTile.getEntities())
                {
                    if (doEntityInteractions(e) == false)
                    {
                        done = false;
                    }
                }
            }
            else
            {
                done = true;
            }
            return done;
        }


        /// <summary>
        /// Applies what an entity on the hero's tile does. Traps follow the same pattern: trigger
        /// on the first call, then checkAttack on each call until the trap reports done, returning
        /// false in between. Returns true when this entity needs no more calls.
        /// </summary>
        private bool doEntityInteractions(Entity e)
        {
            //Same tile interactions
            if (e is SpikeTrap)
            {
                clearQueue();
                pos = currentTile.getPos();
                // Trap entities clear the queue and snap pos so buffered input cannot move the
                // hero off mid-trap.
                if (((SpikeTrap)e).isTriggered() == false)
                {
                    ((SpikeTrap)e).trigger();
                    return false;
                }
                else if (((SpikeTrap)e).getDone() == false)
                {
                    ((SpikeTrap)e).checkAttack(this);
                    return false;
                }
            }
            else if (e is DartTrap)
            {
                clearQueue();
                pos = currentTile.getPos();
                if (((DartTrap)e).isTriggered() == false)
                {
                    ((DartTrap)e).trigger();
                    return false;
                }
                else if (((DartTrap)e).getDone() == false)
                {
                    return false;
                }
            }
            else if (e is Water)
            {
                //There should only be one of these tiles
                clearQueue();
                pos = currentTile.getPos();
                // The first contact hides the hero for 30 ticks in DROWN and moves it to the
                // water's exit tile. Entering a tile whose water is already triggered only resets
                // the trigger.
                if (((Water)e).isTriggered() == false)
                {
                    state = "DROWN";
                    attack = 30;
                    hidden = true;
                    game.utils.effectManager.addEffect("SPLASH", new Vector2(pos.X + 4, pos.Y - 28), 0);
                    game.utils.snd.playSnd("drown");
                    ((Water)e).Trigger();
                    // The hero moves to the exit tile's entity list. The attack timer (30 for
                    // water, 40 for a pit) is how long the hero stays hidden before reappearing.
                    currentTile.removeEntity(this);
                    currentTile = ((Water)e).getExit();
                    currentTile.addEntity(this);
                }
                else
                {
                    ((Water)e).resetTrigger(); //Reset trigger if we exited safely (from the save exit trigger)
                }
            }
            else if (e is Pit)
            {
                //There should only be one of these tiles
                clearQueue();
                pos = currentTile.getPos();
                if (((Pit)e).isTriggered() == false)
                {
                    state = "DROWN";
                    // A pit works like water but hides the hero for 40 ticks and plays the fall
                    // effect.
                    attack = 40;
                    hidden = true;
                    game.utils.effectManager.addEffect("FALL", new Vector2(pos.X, pos.Y), 0);
                    game.utils.snd.playSnd("fall", "REPLACE");
                    ((Pit)e).Trigger();
                    currentTile.removeEntity(this);
                    currentTile = ((Pit)e).getExit();
                    currentTile.addEntity(this);
                }
                else
                {
                    ((Pit)e).resetTrigger(); //Reset trigger if we exited safely (from the save exit trigger)
                }
            }
            else if (e is SlipTrap)
            {
                // slip 2 means the hero did not arrive by a plain step, for example after a bump
                // or a drown, so the trap stays inert. Otherwise SLIP repeats the last move
                // direction.
                if (slip == 2)
                {
                    return true;
                }
                clearQueue();
                pos = currentTile.getPos();
                game.utils.snd.playSnd("slip_trap");
                state = "SLIP";
            }
            else if (e is SparkTrap)
            {
                clearQueue();
                pos = currentTile.getPos();
                if (((SparkTrap)e).isTriggered() == false)
                {
                    ((SparkTrap)e).trigger();
                    game.utils.snd.playSnd("noise_trap");
                    return false;
                }
                else if (((SparkTrap)e).getDone() == false)
                {
                    ((SparkTrap)e).checkAttack(this);
                    return false;
                }
            }
            else if (e is BossTrap)
            {
                clearQueue();
                pos = currentTile.getPos();
                if (((BossTrap)e).isTriggered() == false)
                {
                    ((BossTrap)e).trigger();
                    return false;
                }
                else if (((BossTrap)e).getDone() == false)
                {
                    ((BossTrap)e).checkAttack(this);
                    return false;
                }
            }
            else if (e is SharkSpawn)
            {
                //There should only be one of these tiles
                clearQueue();
                pos = currentTile.getPos();
                if (((SharkSpawn)e).isTriggered() == false)
                {
                    ((SharkSpawn)e).Trigger(currentTile);
                    return false;
                }
                else if (((SharkSpawn)e).isDone() == false)
                {
                    return false;
                }
            }
            else if (e is FlowerTrigger)
            {
                clearQueue();
                pos = currentTile.getPos();
                if (((FlowerTrigger)e).isTriggered() == false)
                {
                    ((FlowerTrigger)e).trigger();
                    return false;
                }
                else if (((FlowerTrigger)e).getDone() == false)
                {
                    ((FlowerTrigger)e).checkAttack(this);
                    return false;
                }
            }
            else if (e is Shop)
            {
                // The shop opens on arrival and is remembered so PICKUP can reopen it until the
                // hero moves.
                clearQueue();
                ((Shop)e).activate(this);
                shop = (Shop)e;
            }
            else if (e is Collectable)
            {
                ((Collectable)e).collect(this);
            }
            else if (e is Pickable)
            {
                // An empty slot takes the item at once. A matching stackable type other than Key
                // merges its uses and trashes the floor copy. Anything else is only offered as
                // pick for a manual swap.
                if (item == null)
                {
                    game.utils.effectManager.addEffectHUD("ITEM_GAIN", new Vector2(124, 4), .5f);
                    ((Pickable)e).pickup(this);
                    item = (Pickable)e;
                    game.utils.snd.playSnd("item_pick", "REPLACE");
                }
                else
                {
                    Type entityType = e.GetType();
                    if (((Pickable)e).isStackable() && item.isStackable() && entityType.Equals(item.GetType()) && entityType != typeof(Key))
                    {
                        //Both are stackable items and are the same type
                        game.utils.effectManager.addEffectHUD("ITEM_GAIN", new Vector2(124, 4), .5f);
                        item.addUses(((Pickable)e).getUses());
                        e.trash();
                        game.utils.snd.playSnd("item_pick", "REPLACE");
                    }
                    else
                    {
                        pick = (Pickable)e;
                    }
                }
            }
            else if (e is WinSwitch)
            {
                clearQueue();
                // Stepping on the win switch hands the dungeon over to its WINNING mode.
                game.dungeon.setMode("WINNING");
            }
            else if (e is MusicTrigger)
            {
                ((MusicTrigger)e).trigger();
            }
            else if (e is TutorialTrigger)
            {
                ((TutorialTrigger)e).Trigger();
            }
            return true;
        }

        public bool isInCombat()
        {
            return inCombat;
        }

        public bool isDead()
        {
            return life.isDead();
        }

        /// <summary>
        /// Swaps the held item with pick, which must not be null. The old item is dropped on the
        /// tile and becomes the new pick, so pressing PICKUP again swaps back.
        /// </summary>
        public void pickup()
        {
            game.utils.effectManager.addEffectHUD("ITEM_GAIN", new Vector2(124, 4), .5f);
            Pickable drop = null;
            if (item != null)
            {
                drop = item;
                item.drop(currentTile);
                item = null;
            }
            pick.pickup(this);
            item = pick;
            pick = null;
            if (drop != null)
            {
                pick = drop;
            }
            game.utils.snd.playSnd("item_pick", "REPLACE");
        }

        public Pickable getItem()
        {
            return item;
        }

        /// <summary>
        /// The slot must hold an item; every caller in this class checks that first.
        /// </summary>
        public void useItem()
        {
            item.use(false);
        }

        public void removeItem()
        {
            item = null;
        }

        public void hide()
        {
            hidden = true;
        }

        public void show()
        {
            hidden = false;
        }

        public void trash()
        {
        }

        /// <summary>
        /// Starts a hop whose arc jumpUpdate traces.
        /// </summary>
        public void jump()
        {
            jumpSpeed = -3f;
        }

        /// <summary>
        /// Gravity adds .12 per tick starting from -3. The hop peaks about 36 pixels up after 25
        /// ticks and lands, clamped to 0, after about 49.
        /// </summary>
        protected void jumpUpdate()
        {
            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += .12f;
                zoffset += jumpSpeed;
                if (zoffset >= 0)
                {
                    zoffset = 0;
                }
            }
        }

        /// <summary>
        /// Adds the hero to t and starts a hop. pos is not moved here; the IDLE and combat branches
        /// of update re-read it from currentTile.
        /// </summary>
        public void setTile(Tile t)
        {
            currentTile = t;
            t.addEntity(this);
            jump();
        }

        /// <summary>
        /// Replaces any remaining wait rather than adding to it.
        /// </summary>
        public void wait(int steps)
        {
            waiting = steps;
        }

        /// <summary>
        /// A Gauntlet in use forces a critical and spends one use. Otherwise a 0-to-100 roll below
        /// criticalChance crits, so 5 crits on rolls 0 through 4. Only a normal attack sets the
        /// 5-tick lunge here, since a critical gets its lunge from the CRITICAL state.
        /// </summary>
        public void atk() {
            if (item != null && item is Gauntlet && item.inUse()) {
                state = "CRITICAL_FLASH";
                item.use(true);
            }
            else if (game.utils.rand.Next(0, 0x65) < criticalChance) {
                state = "CRITICAL_FLASH";
            }
            else {
                state = "ATTACKING";
                attack = 5;
            }
        }
    }
}
