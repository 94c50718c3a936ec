/*
 * Drives a ranged enemy that climbs north toward the player's column and, after enough moves,
 * fires a beam down its own column. Movement goes through the shared string state machine: move
 * picks N, NE or NW through tryMove, and update slides the body there. As an EventTrigger it is
 * polled through ready, doEvent, done and reset. ready arms the event and marks the southern tiles
 * hazardous. doEvent plays the ray and damages everything south once, and reset clears the shot.
 * chargeLevel links the two halves: it counts completed moves and picks the charge-ball row drawn
 * beside the wizard.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    class Wizard : Enemy, EventTrigger
    {
        /// <summary>
        /// Holds N, NE or NW, set by move() and read by the MOVING branch; any other value leaves
        /// the body still.
        /// </summary>
        string moveDirection;
        /// <summary>
        /// Steps 0, 1, 2, -1, 0 after each completed move until the event is done. -1 hides the
        /// charge ball, and 2 is the value ready() waits for.
        /// </summary>
        int chargeLevel;

        /// <summary>
        /// ball shows the charge level beside the wizard; ray is the beam animation played while
        /// shooting.
        /// </summary>
        AniSprite ball, ray;

        //Event stuff
        bool eventDone, shooting, damaged, eventReady;


        public Wizard(Tile t, Game1 game) : base()
        {
            this.game = game;
            currentTile = t;
            nextTile = null;
            // 0.35 makes the accelerating slide build up more slowly than the Shroomer's and
            // Slime's speed 1. missChance 0 still misses on a roll of 0, 1 in 101.
            speed = 0.35f;
            moveSpeedX = 0;
            moveSpeedY = 0;
            missChance = 0;
            criticalChance = 10;
            dodgeChance = 10;
            life = new Life(2, 2, game);
            state = "WAITING";

            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ENEMIES"));
            ball = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("WIZARD_BALL"));
            ray = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("WIZARD_RAY"));


            pos = currentTile.getPos();
            dir = game.utils.rand.Next(0, 2);
            moveDirection = null;
            chargeLevel = 0;

            eventDone = false; eventReady = false; shooting = false; damaged = false;
            hold = false;
        }

        /// <summary>
        /// Same frame flow as the other enemies, plus three movement directions and charge counting
        /// after each completed move. The ball animates every frame; the ray animates only while
        /// shooting.
        /// </summary>
        public override void update(float elapsed)
        {
            if (waiting > 0)
            {
                if (!hold)
                {
                    waiting--;
                }
            }
            else
            {
                if (state == "IDLE")
                {
                    pos = currentTile.getPos();
                    if (attackCooldown == 0)
                    {
                        atk();
                    }

                }

                else if (state == "CRITICAL_FLASH")
                {
                    game.utils.effectManager.addEffect("CRITICAL",
                            new Vector2(pos.X - 16, pos.Y - 26), currentTile.getRowDepth() + 0.01f);
                    state = "CRITICAL";
                    game.utils.snd.playSnd("critical_flash");
                    wait(30);
                }
                else if (state == "CRITICAL")
                {
                    state = "ATTACKING_CRITICAL";
                    attack = 5;
                }
                else if (state == "ATTACKING" || state == "ATTACKING_CRITICAL")
                {
                    pos = currentTile.getPos();
                    if (attack == 1)
                    {
                        if (state == "ATTACKING_CRITICAL")
                        {
                            state = "HIT_CRIT";
                        }

                        else if (game.utils.rand.Next(0, 101) > missChance)
                        {
                            state = "HIT";
                        }
                        else
                        {
                            game.utils.effectManager.addTextEffect("miss", new Vector2(pos.X + 5, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                            game.utils.snd.playSnd("miss");
                            state = "MISS";
                        }
                    }
                }
                else if (state == "HIT" || state == "MISS" || state == "HIT_CRIT")
                {
                    pos = currentTile.getPos();
                    attack = 0;
                    state = "WAITING";
                }
                else if (state == "WAITING")
                {
                    pos = currentTile.getPos();

                }
                else if (state == "MOVING")
                {
                    if (moveDirection == "N")
                    {
                        // Heading N, Y shrinks by an accelerating step of 0.35, 0.70, then 1.05
                        // pixels on successive frames (2.1 after three), and the dungeon moveSpeed
                        // is added back.
                        moveSpeedY += speed;
                        pos.Y -= moveSpeedY;
                        pos.Y += game.dungeon.moveSpeed;
                        if (pos.Y <= nextTile.getPos().Y)
                        {
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                    else if (moveDirection == "NW")
                    {
                        // Diagonals advance both axes and clamp each one at the target, so pos can
                        // equal nextTile's position exactly. The move ends only then, because the
                        // test uses exact Vector2 equality.
                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X -= moveSpeedX;
                        pos.Y -= moveSpeedY;
                        pos.Y += game.dungeon.moveSpeed;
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
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                    else if (moveDirection == "NE")
                    {
                        moveSpeedX += speed;
                        moveSpeedY += speed;
                        pos.X += moveSpeedX;
                        pos.Y -= moveSpeedY;
                        pos.Y += game.dungeon.moveSpeed;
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
                            moveSpeedX = 0;
                            moveSpeedY = 0;
                            state = "MOVED";
                        }
                    }
                }
                if (state == "MOVED" && nextTile != null)
                {
                    currentTile.removeEntity(this);
                    currentTile = nextTile;
                    currentTile.addEntity(this);
                    nextTile = null;
                    pos = currentTile.getPos();

                    // While the event is pending, each completed move bumps chargeLevel, wrapping
                    // from 2 to -1. Once ready() sets eventReady, move() stops choosing tiles, so
                    // chargeLevel stays at 2.
                    if (!eventDone)
                    {
                        chargeLevel++;
                        if (chargeLevel > 2) {
                            chargeLevel = -1;
                        }
                    }
                }

                if (attack > 0)
                {
                    attack--;
                }

                if (dodge > 0)
                {
                    dodge--;
                }
            }


            // doEvent reads the ray's frame and done flag, so the ray is advanced only while a
            // shot is in progress.
            if (shooting) {
                ray.UpdateFrame(elapsed, false, 13, 12);
            }

            spr.UpdateFrame(elapsed, true, 4, 8);
            ball.UpdateFrame(elapsed, true, 4, 8);
            jumpUpdate();

            if (damageFlash > 0)
            {
                damageFlash--;
            }

            if (attackCooldown > 0)
            {
                attackCooldown--;
            }
        }

        public override void draw(SpriteBatch batch)
        {
            if (state == "MOVING")
            {
                drawPos = new Vector2(pos.X - 8, pos.Y - 24);
            }
            else
            {
                if ((attack > 0 && waiting == 0) || state == "ATTACKWAIT")
                {
                    drawPos = new Vector2(currentTile.getPos().X - 8 + combatOffsetX, currentTile.getPos().Y - 24 + combatOffsetY);
                }
                else
                {
                    if (dodge > 0 && waiting == 0)
                    {
                        if (dir == 1)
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
                }
            }

            if (zoffset != 0)
            {
                drawPos.Y += zoffset;
            }

            float depth = currentTile.getRowDepth();

            if (inCombat)
            {
                life.draw(batch, new Vector2(drawPos.X + 24, drawPos.Y - 4), depth);
            }

            // Uses row 2 of the sheet (flash y 96 = 2 × 48), and the wizard is never flipped. The
            // ball uses chargeLevel as its row and is hidden at -1 or while shooting.
            if (damageFlash == 0) {
                spr.DrawFrame(batch, drawPos, depth, 48, 48, 255, 2);
                if (chargeLevel >= 0 && !shooting)
                    ball.DrawFrame(batch, new Vector2(drawPos.X + 18, drawPos.Y + 32), depth - 0.01f, 12, 12, 255, chargeLevel);
            }
            else
                batch.Draw(game.utils.spriteManager.getTexture("ENEMIES_FLASH"), drawPos, new Rectangle(0, 96, 48, 48), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, depth);

            batch.Draw(game.utils.spriteManager.getTexture("GENERIC"), new Vector2(drawPos.X + 11, drawPos.Y - zoffset + 41), new Rectangle(game.utils.actorShadow.X, game.utils.actorShadow.Y, game.utils.actorShadow.Width, game.utils.actorShadow.Height), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.9f);

            //if shooting, draw the effect
            if (shooting) {
                // Row 0 of the ray is drawn on the wizard's own tile and row 1 on each tile south
                // of it, all at layer depth 0.
                ray.DrawFrame(batch, currentTile.getPos(), 0f, Game1.tileSize, Game1.tileSize, 255, 0);
                foreach(Tile t in currentTile.getTilesInDirection("S")) {
                    ray.DrawFrame(batch, t.getPos(), 0f, Game1.tileSize, Game1.tileSize, 255, 1);
                }
            }

        }


        /// <summary>
        /// A critical skips the dodge roll; otherwise rolls 11 to 100 connect against dodgeChance
        /// 10. Returns whether this hit killed the wizard.
        /// </summary>
        public override bool damage(int damage, bool critical, Player pl = null)
        {
            if (game.utils.rand.Next(0, 101) > dodgeChance || critical)
            {
                damageFlash = 5;
                if (critical)
                {
                    game.utils.snd.playSnd("critical_hit");
                }
                else
                {
                    game.utils.snd.playSnd("wizard_hit", 1f, 0f, 0f, "REPLACE", false);
                }
                if (critical)
                {
                    game.utils.screenshake = 10;
                }
                else
                {
                    game.utils.screenshake = 2;
                }

                game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);

                bool dead = life.damage(damage, critical);

                if (dead)
                {
                    game.utils.screenshake = 10;
                    game.utils.effectManager.addEffect("SLASH", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);
                    game.utils.effectManager.addEffect("ENEMY_DEAD", new Vector2(drawPos.X - 4, drawPos.Y), currentTile.getRowDepth() - 0.001f);
                    game.utils.snd.playSnd("enemy_death", "REPLACE");
                    drop(pl);
                    trash();
                    game.utils.enemies++;

                }
                return dead;
            }
            else
            {
                game.utils.effectManager.addTextEffect("dodge", new Vector2(pos.X, pos.Y - 22), currentTile.getRowDepth() - 0.01f);
                game.utils.snd.playSnd("dodge");
                dodge = 5;
                return false;
            }
        }


        /// <summary>
        /// Moves only when the event is neither ready nor done, the player's tile row level is not
        /// 0, and the wizard's row level is below 4. The preferred direction follows the player's
        /// column: NE when the player's column number is greater, NW when it is smaller, N when
        /// they are equal.
        /// </summary>
        public override void move()
        {
            pos = currentTile.getPos();

            if (!eventDone && !eventReady && currentTile.parent.parent.getPlayerTile().getRowLevel() != 0)
            {
                if (currentTile.getRowLevel() < 4)
                {
                    int playerColumn = currentTile.parent.parent.getPlayerPosition();
                    int wizardColumn = currentTile.getPosition();
                    string dirA = "", dirB = "";
                    if (playerColumn > wizardColumn)
                    {
                        dirA = "NE";
                    }
                    else if (playerColumn < wizardColumn)
                    {
                        dirA = "NW";
                    }
                    else
                    {
                        dirA = "N";
                    }

                    if (tryMove(dirA))
                    {
                        moveDirection = dirA;
                        state = "MOVING";
                        game.utils.snd.playSnd("wizard_move");
                    }
                    else {
                        // Fallback order: from a diagonal, try N and then the opposite diagonal;
                        // from N, try both diagonals in random order. If every try fails, nextTile
                        // is cleared so update leaves the wizard on its tile.
                        if (dirA == "NE") {
                            dirA = "N";
                            dirB = "NW";
                        }
                        else if (dirA == "NW") {
                            dirA = "N";
                            dirB = "NE";
                        }
                        else
                        {
                            if (game.utils.rand.Next(0, 2) == 0)
                            {
                                dirA = "NE";
                                dirB = "NW";
                            }
                            else {
                                dirA = "NW";
                                dirB = "NE";
                            }
                        }
                        if (tryMove(dirA))
                        {
                            moveDirection = dirA;
                            state = "MOVING";
                            game.utils.snd.playSnd("wizard_move");
                        }
                        else {
                            if (tryMove(dirB))
                            {
                                moveDirection = dirB;
                                state = "MOVING";
                                game.utils.snd.playSnd("wizard_move");
                            }
                            else {
                                nextTile = null;
                                state = "MOVED";
                            }
                        }
                    }
                }
                else
                {
                    nextTile = null;
                    state = "MOVED";
                }
            }
            else
            {
                // Leaving nextTile null here keeps the MOVED handling in update from relocating
                // the wizard.
                nextTile = null;
                state = "MOVED";
            }
            
        }


        public void drop(Player pl)
        {
            // Next(0, 2 + depth) returns 0 to 1 + depth, so the gold ranges from 1 to 2 + depth.
            // At depth 0 that is 1 or 2; at depth 3 it is 1 to 5.
            int gold = 1 + game.utils.rand.Next(0, 2 + game.dungeon.getDepth());
            Coin c = new Coin(currentTile, gold, game);
            currentTile.addEntity(c);
            c.jump();
            if (pl != null)
                c.autoPick(pl);
        }

        public override void attackPlayer(Player pl, bool critical)
        {
            if (critical)
            {
                pl.damage(2, critical);
            }
            else
            {
                pl.damage(1, critical);
            }
        }

        /// <summary>
        /// Stores the neighbour in nextTile even when it returns false, so a caller that makes no
        /// move must clear nextTile, as move() does.
        /// </summary>
        public bool tryMove(string dir)
        {
            nextTile = currentTile.getNextTile(dir);
            if (nextTile != null)
            {
                if (nextTile.checkWalkable(false))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs two calls at chargeLevel 2. The first sets eventReady, marks every tile south as a
        /// hazard and returns false; later calls return true. Any other charge level returns false.
        /// </summary>
        public bool ready() {
            if (chargeLevel == 2 && eventReady)
                return true;

            //Acknowledge the event
            if (chargeLevel == 2 && !eventReady) {
                eventReady = true;

                //Set the tiles hazardous to make the player want to avoid the line
                foreach (Tile t in currentTile.getTilesInDirection("S")) {
                    t.setHazard();
                }
            }

            return false;
        }

        public bool done() {
            return eventDone;
        }

        /// <summary>
        /// Called repeatedly while the event runs. On the first update where the ray shows frame 4,
        /// every entity on the tiles south takes 2 non-critical damage, and damaged limits this to
        /// once per shot. When the ray reports done, eventDone is set; after that move() no longer
        /// moves the wizard and chargeLevel stops counting.
        /// </summary>
        public void doEvent() {
            shooting = true;
            if (!ray.getDone())
            {

                if (!damaged && ray.getFrame() == 4)
                {
                    game.utils.screenshake = 10;
                    game.utils.snd.playSnd("wizard_beam");
                    //deal 2 damage to every entity in the tiles to the south of the wizard
                    foreach (Tile t in currentTile.getTilesInDirection("S"))
                    {
                        foreach (Entity e in t.getEntities())
                        {
                            e.damage(2, false);
                        }
                    }

                    damaged = true;
                }
            }
            else {
                eventDone = true;
            }

        }

        /// <summary>
        /// Clears the shot so that the ray and its damage can play again, and sets chargeLevel to
        /// -1 to hide the ball. eventDone and eventReady keep their values.
        /// </summary>
        public void reset() {
            shooting = false;
            ray.Reset();
            damaged = false;
            chargeLevel = -1;
        }
    }
}
