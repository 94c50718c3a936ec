/*
 * Abstract base for enemies. Subclasses supply update, draw, damage, move and attackPlayer, while
 * this class holds the shared combat, movement and hop state and the helpers that change it.
 * setCombat and exitCombat enter and leave a fight, and atk chooses between a critical flash and a
 * normal attack. jumpUpdate animates a hop with a single bounce, and drop rolls loot onto the
 * current tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace EverCrawl
{
    abstract class Enemy : Entity, Targetable
    {
        protected Vector2 pos, drawPos;
        protected Life life;
        protected Tile currentTile, nextTile;
        protected bool isMoving, inCombat;
        protected String combatDirection;
        /// <summary>
        /// Pixel offsets and facing set from combatDirection by setCombat: dir is 1 for SW and W
        /// and 0 otherwise.
        /// </summary>
        protected int combatOffsetX, combatOffsetY, dir;
        protected String state;
        protected int attack, attackCooldown, dodge;
        protected int missChance, criticalChance, dodgeChance, damageFlash;
        protected float speed, moveSpeedX, moveSpeedY;
        protected AniSprite spr;

        /// <summary>
        /// Hop state: zoffset is the height above rest, with negative meaning up, and jumpSpeed is
        /// its change per update.
        /// </summary>
        protected float jumpSpeed, zoffset;
        protected bool bounced;

        protected int waiting;

        protected Game1 game;

        public bool hold;

        public abstract void update(float elapsed);

        public abstract void draw(SpriteBatch batch);

        public abstract bool damage(int damage, bool critical, Player pl = null);

        public abstract void move();

        public abstract void attackPlayer(Player pl, bool critical);

        public Vector2 getPos()
        {
            return pos;
        }

        public Tile getCurrentTile()
        {
            return currentTile;
        }

        /// <summary>
        /// Only S, SW, SE, W and E are mapped; any other string leaves the previous offsets and
        /// dir. playerTurn decides whether the enemy starts WAITING or IDLE, and both paths set
        /// attackCooldown to 20.
        /// </summary>
        public void setCombat(String direction, bool playerTurn = true)
        {
            inCombat = true;
            attackCooldown = 20;
            combatDirection = direction;

            if(combatDirection == "S")
            {
                combatOffsetX = 0;
                combatOffsetY = 6;
                dir = 0;
            }
            else if(combatDirection == "SW")
            {
                combatOffsetX = -6;
                combatOffsetY = 6;
                dir = 1;
            }
            else if (combatDirection == "SE")
            {
                combatOffsetX = 6;
                combatOffsetY = 6;
                dir = 0;
            }
            else if (combatDirection == "W")
            {
                combatOffsetX = -6;
                combatOffsetY = 0;
                dir = 1;
            }
            else if (combatDirection == "E")
            {
                combatOffsetX = 6;
                combatOffsetY = 0;
                dir = 0;
            }

            if (playerTurn)
            {
                this.state = "WAITING";
            }
            else
            {
                this.state = "IDLE";
                attackCooldown = 20;
            }
        }

        public void exitCombat()
        {
            combatDirection = "";
            combatOffsetX = 0;
            combatOffsetY = 0;
            this.attack = 0;
            this.inCombat = false;
        }

        public void setAttackCooldown(int cooldown)
        {
            attackCooldown = cooldown;
        }

        public Life getLife()
        {
            return life;
        }

        public String getState()
        {
            return state;
        }

        public void setState(String state)
        {
            this.state = state;
        }

        public Boolean isDead()
        {
            // A Hive is judged by the isDead it exposes as a Hive rather than by life.
            if(this is Hive)
            {
                return ((Hive)this).isDead();
            }
            else
            {
                return life.isDead();
            }
        }

        public void trash()
        {
            currentTile.removeEntity(this);
        }

        protected void drop(Player pl)
        {
            // Next(0, 16) gives 0 to 15: health on 0 and armor on 1 (1 in 16 each), and coins on
            // the other 14 values.
            int drop = game.utils.rand.Next(0, 16);

            if (drop == 0)
            {
                Health c = new Health(currentTile, game);
                currentTile.addEntity(c);
                c.jump();
                if (pl != null)
                {
                    c.autoPick(pl);
                }
            }
            else if (drop == 1)
            {
                Armor c = new Armor(currentTile, game);
                currentTile.addEntity(c);
                c.jump();
                if (pl != null)
                {
                    c.autoPick(pl);
                }
            }
            else
            {
                Coin c = new Coin(currentTile, 5, game);
                currentTile.addEntity(c);
                c.jump();
                if (pl != null)
                {
                    c.autoPick(pl);
                }
            }
        }

        protected void jumpUpdate()
        {
            // Runs while the enemy is rising or off the ground. Gravity adds 0.12 per update, so
            // jump's -3 peaks after 25 updates. The first landing starts a -1 bounce, and the
            // second landing snaps to rest.
            if (jumpSpeed < 0 || zoffset != 0)
            {
                jumpSpeed += 0.12f;

                zoffset += jumpSpeed;
                if (zoffset >= 0f)
                {
                    if (bounced)
                    {
                        zoffset = 0f;
                    }
                    else
                    {
                        jumpSpeed = -1f;
                        zoffset = -0.01f;
                        bounced = true;
                    }
                }
            }
        }

        public void jump()
        {
            jumpSpeed = -3f;
        }

        public void setTile(Tile t)
        {
            currentTile = t;
            t.addEntity(this);
            jump();
        }

        public void atk()
        {
            // Next(0, 101) spans 0 to 100, so a criticalChance of 10 crits on 10 of 101 values. A
            // critical only sets the flash state; attack is set to 5 only on the normal path.
            if (game.utils.rand.Next(0, 101) < criticalChance)
            {
                state = "CRITICAL_FLASH";
            }
            else
            {
                state = "ATTACKING";
                attack = 5;
            }
        }

        public void wait(int steps)
        {
            waiting = steps;
        }

        public Rectangle getTargetPosition()
        {
            return new Rectangle((int)pos.X, (int)pos.Y, Game1.tileSize, Game1.tileSize);
        }
    }
}
