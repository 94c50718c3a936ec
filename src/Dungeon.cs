/*
 * Builds a vertically scrolling board of five-tile rows and drives its turn loop once per update
 * call. Upcoming rows wait in a queue keyed by level, filled by builders such as createBiome,
 * addShop and createTutorial; each scrolling step appends the row for the new level, or a
 * generated one, at the top and drops the bottom row. Outside combat, update walks loopStage
 * through scrolling, event triggers, same-tile interactions and enemy scans; a fight started by
 * enemyScan then alternates player and adversary turns by their state strings. create or reset
 * must run first, since they build the rows and the player.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    /// <summary>
    /// Row is nested inside and reaches back through its parent field for the game, the current
    /// biome and the active row list, so rows and dungeon depend on each other's state.
    /// </summary>
    public class Dungeon
    {
        /// <summary>
        /// Active rows, bottom first: index 0 is the row the player starts on and the last index is
        /// the top. Each step appends a row at the top and drops index 0 once the scroll ends, so
        /// an index is a row's level on the board.
        /// </summary>
        private List<Row> rows;
        /// <summary>
        /// Loaded by load and passed to every Row.Draw; sides supplies the narrow edge strips drawn
        /// on both ends of each row.
        /// </summary>
        private Texture2D tileSet, sides;

        /// <summary>
        /// Current biome index, 0 to 3. Rows copy it when constructed, so a row keeps the biome in
        /// force when it was built until switchBiome changes it.
        /// </summary>
        public int biome;
        /// <summary>
        /// Pixels the rows move on the current update call during SCROLL and SCROLLOFF. It is not
        /// scaled by elapsed, so scroll speed follows the update rate.
        /// </summary>
        public float moveSpeed;
        /// <summary>
        /// targetMovement is the pixels still to scroll in the current step; scrollSpeed is how
        /// much moveSpeed grows per call in SCROLL.
        /// </summary>
        private float targetMovement, scrollSpeed;
        private Player player;
        /// <summary>
        /// While true, update runs only the combat exchange, and loopStage keeps the value it had
        /// when the fight began.
        /// </summary>
        private bool combatState;
        /// <summary>
        /// True when the player acts next in combat; enemyScan sets it false when the adversary
        /// moved into contact during this turn.
        /// </summary>
        private bool playerTurn;
        /// <summary>
        /// The enemy in the current fight, set by enemyScan and cleared to null when a fight ends.
        /// </summary>
        private Enemy adversary;
        /// <summary>
        /// Enemies not yet in the MOVED state this step, gathered by getMovingEntities and driven
        /// each frame by doEntityMovement.
        /// </summary>
        private List<Entity> movingEntities;
        /// <summary>
        /// Ready triggers regathered on every EVENTS frame; emptied only once every one of them
        /// reports done.
        /// </summary>
        private List<EventTrigger> eventTriggers;
        /// <summary>
        /// Turn stage read by update: WAITING, SCROLL, SCROLLOFF, EVENTS, SAMETILE_1, ENEMY_SCAN_1,
        /// ENTITY_MOVEMENT, SAMETILE_2 or ENEMY_SCAN_2.
        /// </summary>
        private string loopStage;
        /// <summary>
        /// Step counter, raised at the start of each scrolling step; it is the key looked up in
        /// queue and biomeChange.
        /// </summary>
        private int level;
        private Game1 game;
        /// <summary>
        /// Rows that left the bottom with a preserved count above 0. They are still updated, drawn,
        /// scrolled and searched for event triggers until the count runs out.
        /// </summary>
        private List<Row> preserved;
        /// <summary>
        /// Rows waiting to enter, keyed by the level at which they appear; queueRow moves a
        /// clashing key up by tens.
        /// </summary>
        private Dictionary<int, Row> queue;
        /// <summary>
        /// Maps the level at which the biome switches to the new biome index; addBiomeChange writes
        /// entries and update consumes them.
        /// </summary>
        private Dictionary<int, int> biomeChange;
        /// <summary>
        /// Every biome index, 0 to 3, used by getAvailableBiomes.
        /// </summary>
        private List<int> biomes;

        /// <summary>
        /// Generation mode: BIOME populates new rows randomly, BOSS and WIN generate clean rows,
        /// and WINNING makes each step skip row creation and go straight to EVENTS.
        /// </summary>
        private string mode;
        /// <summary>
        /// Set by bossStart and cleared by bossDeath; quickBiome's boss branch and createPathTraps
        /// read it without a null check.
        /// </summary>
        private Berokeros activeBoss;

        /// <summary>
        /// Drop caps recomputed by doMaxDrops whenever a run is created.
        /// </summary>
        public int maxDropCrate, maxDropChest, maxDropLockedChest;
        public int enemySpawnCooldown, trapSpawnCooldown;

        /// <summary>
        /// Sets counters and empty collections only. rows and player stay null until create runs,
        /// so update, draw and enemyScan need create or reset first.
        /// </summary>
        public Dungeon(Game1 game)
        {
            this.game = game;
            moveSpeed = 0;
            level = 0;
            targetMovement = 0;
            biome = 0;
            biomes = new List<int>();
            biomes.Add(0);
            biomes.Add(1);
            biomes.Add(2);
            biomes.Add(3);
            combatState = false;
            adversary = null;
            loopStage = "WAITING";
            // Added to moveSpeed on every SCROLL call; the SCROLL stage shows the resulting frame
            // count for one row.
            scrollSpeed = 0.35f;
            movingEntities = new List<Entity>();
            eventTriggers = new List<EventTrigger>();
            queue = new Dictionary<int, Row>();
            biomeChange = new Dictionary<int, int>();
            preserved = new List<Row>();
            mode = "BIOME";
            enemySpawnCooldown = 0;
            trapSpawnCooldown = 0;

        }

        /// <summary>
        /// Must run before draw, which hands both textures to each Row.
        /// </summary>
        public void load(ContentManager Content)
        {
            tileSet = Content.Load<Texture2D>("Graphics/Environment/tileset");
            sides = Content.Load<Texture2D>("Graphics/Environment/sides");
        }

        /// <summary>
        /// Runs once per frame. The player and every active and preserved row update on every call,
        /// in every stage and during combat, before the turn logic runs.
        /// </summary>
        public void update(float elapsed)
        {
            //get meta updates
            player.update(elapsed);
            // The boss gets this extra update only while FLASHING with flash 4, the same condition
            // under which draw calls drawFlash.
            if (activeBoss != null && activeBoss.getState() == "FLASHING" && activeBoss.flash == 4)
            {
                activeBoss.update(elapsed);
            }

            foreach (Row row in rows)
            {
                row.update(elapsed);
            }
            foreach (Row row in preserved)
            {
                row.update(elapsed);
            }

            //game core logic
            if (combatState)
            {
                // Checked on every combat frame before the turn branches, so combat ends as soon
                // as the adversary reports death.
                if (adversary.isDead())
                {
                    player.exitCombat();
                    player.setState("WAITING");
                    combatState = false;
                }
                // The player's turn is read from the player's state: HIT and HIT_CRIT apply
                // damage, WAITING means the attack has finished and the turn moves on.
                if (playerTurn)
                {
                    if (player.getState() == "HIT")
                    {
                        // A healer at full life deals 2 damage on a normal hit, but this bonus
                        // does not trigger the lancer's collateral hit.
                        if (player.getClass() == PlayerClasses.HEALER && player.getLife().isMaxLife())
                        {
                            adversary.damage(2, false, player);
                        }
                        else
                        {
                            adversary.damage(1, false, player);
                            if (player.getClass() == PlayerClasses.LANCER)
                            {
                                hitCollateral();
                            }
                        }
                    }
                    else if (player.getState() == "HIT_CRIT")
                    {
                        // A critical hit deals 2 with the crit flag set; unlike the healer bonus,
                        // it still gives the lancer a collateral hit.
                        adversary.damage(2, true, player);
                        if (player.getClass() == PlayerClasses.LANCER)
                        {
                            hitCollateral();
                        }
                    }
                    else if (player.getState() == "WAITING")
                    {
                        // A dead adversary ends the fight here and adversary is cleared, so the
                        // next scan can choose a new one.
                        if (adversary.isDead())
                        {
                            player.exitCombat();
                            player.setState("WAITING");
                            combatState = false;
                            adversary = null;
                        }
                        else
                        {
                            // Each free hit lets the player act again with no answer from the
                            // enemy. With freehits 2, the player gets two more attacks before the
                            // turn passes.
                            if (player.freehits > 0)
                            {
                                player.freehits -= 1;
                                player.setState("IDLE");
                            }
                            else
                            {
                                // Hands the turn to the adversary with an attack cooldown of 20,
                                // in whatever unit Enemy counts.
                                adversary.setState("IDLE");
                                adversary.setAttackCooldown(20);
                                playerTurn = false;
                            }
                        }
                    }
                }
                else
                {
                    // The adversary's turn mirrors the player's: HIT and HIT_CRIT attack the
                    // player, WAITING returns the turn or ends the fight.
                    if (adversary.getState() == "HIT")
                    {
                        adversary.attackPlayer(player, false);
                    }
                    else if (adversary.getState() == "HIT_CRIT")
                    {
                        adversary.attackPlayer(player, true);
                    }
                    else if (adversary.getState() == "WAITING")
                    {
                        // A live player gets the turn back, and skillStep is called once each time
                        // the turn returns.
                        if (!player.isDead())
                        {
                            player.setState("IDLE");
                            player.skillStep();
                            playerTurn = true;
                        }
                        else
                        {
                            // On player death combat ends and loopStage is forced to WAITING, so
                            // the stage that started the fight is not resumed.
                            adversary.exitCombat();
                            combatState = false;
                            loopStage = "WAITING";
                            adversary = null;
                        }
                    }
                }


            }
            else
            {
                // player.queue is called on every frame of every stage other than WAITING.
                if (loopStage != "WAITING")
                {
                    player.queue();
                }
                if (loopStage == "WAITING")
                {
                    // Player state WAITING starts a scrolling step: level rises, a row is added at
                    // the top and the board is set to scroll one row height.
                    if (player.getState() == "WAITING")
                    {
                        level++;
                        // In WINNING mode no row is added and nothing scrolls; the step goes
                        // straight to EVENTS.
                        if (mode == "WINNING")
                        {
                            loopStage = "EVENTS";
                        }
                        else
                        {
                            // Reaching a biome-change level sets the new biome, clears every
                            // queued row and plans the next biome rooted at this level.
                            // createBiome queues its music row at this same level, so the queue
                            // check below picks it up at once.
                            if (biomeChange.ContainsKey(level))
                            {
                                biome = biomeChange[level];
                                // Story mode steps to biome + 1, which leads to the boss once it
                                // reaches 4. ENDLESS draws until it gets a different index from 0
                                // to 3, so it never queues a boss. Example: biome 2 gives 3 in
                                // story mode, or one of 0, 1 or 3 in ENDLESS.
                                int next = biome + 1;
                                if (game.utils.gamemode == "ENDLESS")
                                {
                                    next = biome;
                                    while (next == biome)
                                    {
                                        next = game.utils.rand.Next(0, 4);
                                    }
                                }
                                // The key is removed before createBiome, which can record a new
                                // biomeChange entry 148 levels later through addBiomeChange.
                                biomeChange.Remove(level);
                                queue.Clear();
                                createBiome(level, next);
                            }
                            // A queued row is set to position 6, vpos 0, one slot above rows[5],
                            // and becomes the new top row.
                            if (queue.ContainsKey(level))
                            {
                                queue[level].setPosition(6);
                                rows.Add(queue[level]);
                                queue[level].updateWallSprites();
                                queue.Remove(level);
                            }
                            else
                            {
                                // With nothing queued for this level, a fresh row is generated:
                                // populated in BIOME mode, clean in BOSS and WIN.
                                Row row = new Row(6, this);
                                if (mode == "BIOME")
                                {
                                    row.createRow(false);
                                }
                                else if (mode == "BOSS" || mode == "WIN")
                                {
                                    row.createRow(true);
                                }
                                rows.Add(row);
                            }
                            // rows[5] is the former top row; now that it has a neighbour above,
                            // its wall and water sprites are refreshed.
                            rows[5].updateWallSprites();
                            loopStage = "SCROLL";
                            // enemyScan(false) marks enemies already next to the player as MOVED,
                            // so getMovingEntities leaves them out; these two calls must stay in
                            // this order.
                            enemyScan(false);
                            getMovingEntities();
                            // May queue a special row for the next level on every tenth level.
                            checkRandomRow();
                            // One row height; the SCROLL stage uses it up.
                            targetMovement = 32;
                        }
                    }
                    else if (player.getState() == "WAITING_NOSCROLL")
                    {
                        // A step without scrolling: enemies still move, and the stage passes to
                        // EVENTS once they are done.
                        if (movingEntities.Count == 0)
                        {
                            // An empty list is rebuilt once. If it is still empty the turn goes
                            // straight to EVENTS; otherwise later frames drive the moves through
                            // the branch below.
                            enemyScan(false);
                            getMovingEntities();
                            if (movingEntities.Count == 0)
                            {
                                resetMovingEntities();
                                loopStage = "EVENTS";
                            }
                        }
                        else
                        {
                            if (doEntityMovement())
                            {
                                resetMovingEntities();
                                loopStage = "EVENTS";
                            }
                        }
                    }
                }
                else if (loopStage == "SCROLL")
                {
                    // moveSpeed grows by scrollSpeed each call and is clamped to what remains.
                    // With 0.35 and 32 pixels, 13 calls move 0.35 × 91 = 31.85, and the 14th would
                    // be 4.9 but is cut to the last 0.15. Assigning the remainder makes
                    // targetMovement exactly 0, which both equality checks rely on.
                    if (targetMovement != 0)
                    {
                        moveSpeed += scrollSpeed;
                        if ((targetMovement - moveSpeed) < 0)
                        {
                            moveSpeed = targetMovement;
                        }
                        targetMovement -= moveSpeed;
                        foreach (Row row in rows)
                        {
                            row.moveDown(moveSpeed);
                        }
                        foreach (Row row in preserved)
                        {
                            row.moveDown(moveSpeed);
                        }
                        // Effects move by the same amount, so they stay aligned with the tiles.
                        game.utils.effectManager.scroll(moveSpeed);

                        if (targetMovement == 0)
                        {
                            moveSpeed = 0;
                        }
                    }
                    // Entity movement runs on every SCROLL frame alongside the scroll, and the
                    // step ends only when both the scroll and all moves are finished.
                    bool entityCheck = doEntityMovement();
                    if (targetMovement == 0 && entityCheck)
                    {
                        // The bottom row leaves rows. With a preserved count left it moves to
                        // preserved. Example: the shop row, preserved 5, is decremented to 4 on
                        // the step it leaves and dropped on the fifth such step.
                        if (rows[0].preserved > 0)
                        {
                            preserved.Add(rows[0]);
                        }
                        rows.Remove(rows[0]);
                        // Each preserved row loses one per step. The break right after a removal
                        // is needed because continuing a foreach over a modified List throws; rows
                        // after the removed one skip their decrement on that step.
                        foreach (Row row in preserved)
                        {
                            row.preserved -= 1;
                            if (row.preserved <= 0)
                            {
                                preserved.Remove(row);
                                break;
                            }
                        }
                        // game.utils.rows counts completed scroll steps.
                        game.utils.rows += 1;
                        resetMovingEntities();
                        loopStage = "EVENTS";
                    }
                }
                else if (loopStage == "SCROLLOFF")
                {
                    // Accelerating scroll started by scrollAway, clamped to the 200 pixels
                    // remaining like SCROLL. No branch in this stage changes loopStage.
                    if (targetMovement != 0)
                    {
                        if (moveSpeed == 0)
                        {
                            // Growth below is proportional to the current speed, so a speed of 0
                            // needs a seed value to start moving at all.
                            moveSpeed += 0.001f;
                        }
                        else
                        {
                            // 2% growth per call: starting at 0.001, the speed roughly doubles
                            // every 35 calls.
                            moveSpeed += (moveSpeed / 50);
                        }
                        if ((targetMovement - moveSpeed) < 0)
                        {
                            moveSpeed = targetMovement;
                        }
                        targetMovement -= moveSpeed;
                        foreach (Row row in rows)
                        {
                            row.moveDown(moveSpeed);
                        }
                        foreach (Row row in preserved)
                        {
                            row.moveDown(moveSpeed);
                        }
                        game.utils.effectManager.scroll(moveSpeed);

                        // Once 130 of the 200 pixels have scrolled, every Crown on the active rows
                        // is trashed, and this repeats on each later call until the scroll ends.
                        if (targetMovement <= 70)
                        {
                            //trash crowns
                            foreach (Row row in rows)
                            {
                                foreach (Tile tile in row.getTiles())
                                {
                                    foreach (Entity entity in tile.getEntities())
                                    {
                                        if (entity is Crown)
                                        {
                                            ((Crown)entity).trash();
                                        }
                                    }
                                }
                            }
                        }

                        if (targetMovement == 0)
                        {
                            moveSpeed = 0;
                        }
                    }
                }
                else if (loopStage == "EVENTS")
                {
                    // Hazards on the active rows are cleared on every EVENTS frame, before any
                    // trigger runs.
                    clearHazards();
                    // Every gathered trigger runs doEvent on each frame until all of them report
                    // done on the same frame; only then are they all reset together and the list
                    // emptied.
                    getEventTriggers();
                    if (eventTriggers.Count > 0)
                    {
                        bool eventCheck = true;
                        foreach (EventTrigger eventTrigger in eventTriggers)
                        {
                            eventTrigger.doEvent();
                            if (!eventTrigger.done())
                            {
                                eventCheck = false;
                            }
                        }
                        if (eventCheck)
                        {
                            foreach (EventTrigger eventTrigger in eventTriggers)
                            {
                                eventTrigger.reset();
                            }
                            eventTriggers.Clear();
                            player.clearQueue();
                            // A dead player skips the same-tile and scan stages, and the turn
                            // ends.
                            if (player.isDead())
                            {
                                loopStage = "WAITING";
                            }
                            else
                            {
                                loopStage = "SAMETILE_1";
                            }
                        }
                    }
                    else
                    {
                        loopStage = "SAMETILE_1";
                    }
                }
                else if (loopStage == "SAMETILE_1")
                {
                    // doSameTileInteractions is polled each frame until it returns true; DEAD or
                    // DROWN then ends the turn instead of scanning.
                    if (player.doSameTileInteractions())
                    {
                        if (player.getState() != "DEAD" && player.getState() != "DROWN")
                        {
                            loopStage = "ENEMY_SCAN_1";
                        }
                        else
                        {
                            loopStage = "WAITING";
                        }
                    }
                }
                else if (loopStage == "ENEMY_SCAN_1")
                {
                    // Starting a fight sets combatState, so the combat block runs on later frames
                    // while this stage stays ENEMY_SCAN_1. When the fight ends the scan runs again
                    // and can start another fight.
                    if (enemyScan())
                    {
                        //wait for combat to finish
                    }
                    else
                    {
                        // No adjacent enemy: the turn ends, and the player is set back to IDLE
                        // unless in the DEAD or SHOP state.
                        movingEntities.Clear();
                        loopStage = "WAITING";
                        if (player.getState() != "DEAD" && player.getState() != "SHOP")
                        {
                            player.setState("IDLE");
                            player.skillStep();
                        }
                    }
                }
                else if (loopStage == "ENTITY_MOVEMENT")
                {
                    // No branch here assigns ENTITY_MOVEMENT; it is reached through setLoopstage,
                    // and only releases the moved enemies before the second same-tile pass.
                    resetMovingEntities();
                    loopStage = "SAMETILE_2";
                }
                else if (loopStage == "SAMETILE_2")
                {
                    // Same as SAMETILE_1, except only DEAD ends the turn early.
                    if (player.doSameTileInteractions())
                    {
                        if (player.getState() != "DEAD")
                        {
                            loopStage = "ENEMY_SCAN_2";
                        }
                        else
                        {
                            loopStage = "WAITING";
                        }
                    }
                }
                else if (loopStage == "ENEMY_SCAN_2")
                {
                    // Like ENEMY_SCAN_1, except movingEntities is kept when the turn ends.
                    if (enemyScan())
                    {
                        //wait for combat to finish
                    }
                    else
                    {
                        //finish turn
                        loopStage = "WAITING";
                        if (player.getState() != "DEAD" && player.getState() != "SHOP")
                        {
                            player.setState("IDLE");
                            player.skillStep();
                        }
                    }
                }
            }






        }

        /// <summary>
        /// Draws active rows, then preserved rows, then the player, then the boss flash; each Draw
        /// call sets its own layer depth.
        /// </summary>
        public void draw(SpriteBatch batch)
        {
            foreach (Row row in rows)
            {
                row.Draw(batch, tileSet, sides);
            }
            foreach (Row row in preserved)
            {
                row.Draw(batch, tileSet, sides);
            }

            player.draw(batch);

            if (activeBoss != null && activeBoss.getState() == "FLASHING" && activeBoss.flash == 4)
            {
                activeBoss.drawFlash(batch);
            }
        }

        /// <summary>
        /// Builds the six starting rows for the game mode, places the player on the middle tile of
        /// rows[0], then queues upcoming content and sets drop caps. The player must be created
        /// after the rows because it takes a tile of rows[0]. Rows are built at positions 0 to 5,
        /// so rows[0] sits at vpos 192 and rows[5] at 32.
        /// </summary>
        public void create()
        {
            if (game.utils.gamemode == "TUTORIAL")
            {
                rows = new List<Row>();
                createTutorial();
                player = new Player(game.utils.playerClass, rows[0].getTiles()[2], this, game);
                game.utils.ui.setPlayer(player);
                doMaxDrops();
            }
            else if (game.utils.gamemode == "ENDLESS")
            {
                // ENDLESS starts in a random biome with all six rows clean and plans its first
                // biome from step 0.
                biome = game.utils.rand.Next(0, 4);
                rows = new List<Row>();
                for (int i = 0; i < 6; i++)
                {
                    Row row = new Row(i, this);
                    row.createRow(true);
                    rows.Add(row);
                }
                player = new Player(game.utils.playerClass, rows[0].getTiles()[2], this, game);
                game.utils.ui.setPlayer(player);
                // Draws until the next biome differs from the current one.
                int next = biome;
                while (next == biome)
                {
                    next = game.utils.rand.Next(0, 4);
                }
                // mode was set by reset before create; only BIOME mode plans a biome here.
                if (mode == "BIOME")
                {
                    createBiome(0, next);
                }
                doMaxDrops();
            }
            else
            {
                rows = new List<Row>();
                for (int i = 0; i < 6; i++)
                {
                    Row row = new Row(i, this);
                    // The bottom three rows start clean; rows 3 to 5 follow the mode, and a BOSS
                    // start puts the boss on column 2 of the otherwise clean top row.
                    if (i < 3)
                    {
                        row.createRow(true);
                    }
                    else
                    {
                        if (mode == "BIOME")
                        {
                            row.createRow(false);
                        }
                        else if (mode == "BOSS")
                        {
                            if (i == 5)
                            {
                                row.createRow("berokeros", 2, true);
                            }
                            else
                            {
                                row.createRow(true);
                            }

                        }
                        else if (mode == "WIN")
                        {
                            row.createRow(true);
                        }
                    }
                    rows.Add(row);
                }
                player = new Player(game.utils.playerClass, rows[0].getTiles()[2], this, game);
                game.utils.ui.setPlayer(player);
                // BIOME mode plans the current biome from step 0 toward biome + 1; WIN mode queues
                // the win layout from the next level.
                if (mode == "BIOME")
                {
                    createBiome(0, biome + 1);
                }
                if (mode == "WIN")
                {
                    addWin(level + 1);
                }
                doMaxDrops();
            }
        }

        /// <summary>
        /// Returns turn state, level and queued content to a new run, maps game.utils.start to the
        /// opening biome and mode, then calls create. Values 0 to 3 start that biome in BIOME mode,
        /// 4 starts biome 3 in BOSS mode, 5 starts biome 0 in WIN mode, and any other value keeps
        /// biome 0 and BIOME.
        /// </summary>
        public void reset()
        {
            moveSpeed = 0;
            targetMovement = 0;
            combatState = false;
            adversary = null;

            queue = new Dictionary<int, Row>();
            biomeChange = new Dictionary<int, int>();
            preserved = new List<Row>();
            loopStage = "WAITING";
            level = 0;
            biome = 0;

            mode = "BIOME";
            if (game.utils.start == 0)
            {
                biome = 0;
                mode = "BIOME";
            }
            else if (game.utils.start == 1)
            {
                biome = 1;
                mode = "BIOME";
            }
            else if (game.utils.start == 2)
            {
                biome = 2;
                mode = "BIOME";
            }
            else if (game.utils.start == 3)
            {
                biome = 3;
                mode = "BIOME";
            }
            else if (game.utils.start == 4)
            {
                biome = 3;
                mode = "BOSS";
            }
            else if (game.utils.start == 5) //win
            {
                biome = 0;
                mode = "WIN";
            }

            create();
        }

        /// <summary>
        /// Checks five tiles around the player: left and right on the player's row, and the three
        /// tiles in the row above at the next index, skipping the missing side at column 0 or 4.
        /// Example: a player at column 0 checks column 1 on both rows and column 0 above. A row
        /// above the player must exist. With startFight true the first enemy found starts combat
        /// and true is returned; with false every adjacent enemy is marked MOVED and false is
        /// returned.
        /// </summary>
        public bool enemyScan(bool startFight = true)
        {
            Tile playerTile = player.getCurrentTile();
            int playerRowLevel = player.getCurrentTile().getRowLevel();
            List<Tile> scanTiles = new List<Tile>();
            if (playerTile.getPosition() != 0)
            {
                scanTiles.Add(rows[playerRowLevel].getTiles()[playerTile.getPosition() - 1]);
                scanTiles.Add(rows[playerRowLevel + 1].getTiles()[playerTile.getPosition() - 1]);
            }
            if (playerTile.getPosition() != 4)
            {
                scanTiles.Add(rows[playerRowLevel].getTiles()[playerTile.getPosition() + 1]);
                scanTiles.Add(rows[playerRowLevel + 1].getTiles()[playerTile.getPosition() + 1]);
            }
            // The tile directly above is checked at every column, edges included.
            scanTiles.Add(rows[playerRowLevel + 1].getTiles()[playerTile.getPosition()]);

            foreach (Tile tile in scanTiles)
            {
                foreach (Entity entity in tile.getEntities())
                {
                    if (entity is Enemy)
                    {
                        // A Berokeros counts only in its COMBAT phase; any other Enemy always
                        // counts.
                        if (!(entity is Berokeros) || ((Berokeros)entity).getPhase() == "COMBAT")
                        {
                            if (startFight)
                            {
                                game.utils.ui.setCombatAlert();
                                combatState = true;
                                adversary = (Enemy)entity;

                                // An enemy still in movingEntities moved into contact this turn,
                                // so it strikes first.
                                if (movingEntities.Contains(entity))
                                {
                                    playerTurn = false;
                                }
                                else
                                {
                                    playerTurn = true;
                                }

                                // Each side gets the direction toward the other: an enemy NE of
                                // the player gets SW, and the player gets NE.
                                adversary.setCombat(this.getTileDirection(tile, playerTile), playerTurn);
                                player.enterCombat(this.getTileDirection(playerTile, tile), playerTurn);

                                // Both sides are held and wait one unit before the exchange
                                // begins.
                                player.hold = true;
                                player.wait(1);
                                adversary.hold = true;
                                adversary.wait(1);

                                return true;
                            }
                            else
                            {
                                ((Enemy)entity).setState("MOVED");
                            }

                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lets other objects switch the turn stage, which is how ENTITY_MOVEMENT and the second
        /// same-tile pass are entered.
        /// </summary>
        public void setLoopstage(string loopStage)
        {
            this.loopStage = loopStage;
        }

        /// <summary>
        /// The values update and create act on are BIOME, BOSS, WIN and WINNING.
        /// </summary>
        public void setMode(string mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// The lancer's extra damage. It deals 1 damage to every other enemy in the same five
        /// tiles that enemyScan checks. It uses fixed rows 0 and 1, which assumes the player stands
        /// on the bottom row.
        /// </summary>
        public void hitCollateral()
        {
            // The draw runs from 0 to 100 inclusive, so the collateral pass runs on 100 of 101
            // draws.
            int chance = game.utils.rand.Next(0, 101);
            if (chance < 100)
            {
                Tile playerTile = player.getCurrentTile();
                List<Tile> collateralTiles = new List<Tile>();
                if (playerTile.getPosition() != 0)
                {
                    collateralTiles.Add(rows[0].getTiles()[playerTile.getPosition() - 1]);
                    collateralTiles.Add(rows[1].getTiles()[playerTile.getPosition() - 1]);
                }
                if (playerTile.getPosition() != 4)
                {
                    collateralTiles.Add(rows[0].getTiles()[playerTile.getPosition() + 1]);
                    collateralTiles.Add(rows[1].getTiles()[playerTile.getPosition() + 1]);

                }
                collateralTiles.Add(rows[1].getTiles()[playerTile.getPosition()]);

                foreach (Tile tile in collateralTiles)
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        // The current adversary is skipped because it already took the main hit.
                        if (entity is Enemy && entity != adversary)
                        {
                            entity.damage(1, false, player);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every Targetable entity on the active rows; preserved rows are not searched.
        /// </summary>
        public List<Targetable> getCurrentTargetables()
        {
            List<Targetable> targetables = new List<Targetable>();
            foreach (Row row in rows)
            {
                foreach (Tile tile in row.getTiles())
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is Targetable)
                        {
                            targetables.Add((Targetable)entity);
                        }
                    }
                }
            }
            return targetables;
        }

        /// <summary>
        /// Rebuilds movingEntities from every Enemy on the active rows whose state is not MOVED.
        /// </summary>
        public void getMovingEntities()
        {
            movingEntities.Clear();
            foreach (Row row in rows)
            {
                foreach (Tile tile in row.getTiles())
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is Enemy && ((Enemy)entity).getState() != "MOVED")
                        {
                            movingEntities.Add(entity);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Sets each enemy in movingEntities back to WAITING so it can move on a later step; the
        /// list itself is kept.
        /// </summary>
        public void resetMovingEntities()
        {
            foreach (Entity entity in movingEntities)
            {
                ((Enemy)entity).setState("WAITING");
            }
        }
        /// <summary>
        /// Returns true when movingEntities is empty or every enemy in it reports MOVED, and calls
        /// move on each one still WAITING. The MOVED test reads the state before move, so an enemy
        /// that moves on this call is counted on the next call.
        /// </summary>
        public bool doEntityMovement()
        {
            if (movingEntities.Count > 0)
            {
                bool hasMoved = true;
                foreach (Entity entity in movingEntities)
                {
                    if (((Enemy)entity).getState() != "MOVED")
                    {
                        hasMoved = false;
                    }
                    if (((Enemy)entity).getState() == "WAITING")
                    {
                        ((Enemy)entity).move();
                    }
                }
                return hasMoved;
            }
            return true;
        }

        /// <summary>
        /// Gathers ready EventTrigger entities from both active and preserved rows, so a trigger on
        /// a row that has left the bottom can still run.
        /// </summary>
        public void getEventTriggers()
        {
            eventTriggers.Clear();
            foreach (Row row in rows)
            {
                foreach (Tile tile in row.getTiles())
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is EventTrigger && ((EventTrigger)entity).ready())
                        {
                            eventTriggers.Add((EventTrigger)entity);
                        }
                    }
                }
            }
            foreach (Row row in preserved)
            {
                foreach (Tile tile in row.getTiles())
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is EventTrigger && ((EventTrigger)entity).ready())
                        {
                            eventTriggers.Add((EventTrigger)entity);
                        }
                    }
                }
            }


        }

        public int getPlayerPosition()
        {
            return player.getCurrentTile().getPosition();
        }

        public Player getPlayer()
        {
            return player;
        }

        /// <summary>
        /// Depth here is the biome index, 0 to 3.
        /// </summary>
        public int getDepth()
        {
            return biome;
        }

        public Tile getPlayerTile()
        {
            return player.getCurrentTile();
        }
        /// <summary>
        /// Calls clearHazard on every tile of the active rows; preserved rows keep theirs.
        /// </summary>
        public void clearHazards()
        {
            foreach (Row row in rows)
            {
                foreach (Tile tile in row.getTiles())
                {
                    tile.clearHazard();
                }
            }
        }

        /// <summary>
        /// Builds a compass string from screen positions, where a smaller Y is north. Example:
        /// origin (64, 160) and target (96, 128) give NE; equal positions give an empty string.
        /// </summary>
        public string getTileDirection(Tile origin, Tile target)
        {
            string direction = "";
            if (origin.getPos().Y > target.getPos().Y)
            {
                direction += "N";
            }
            else if (origin.getPos().Y < target.getPos().Y)
            {
                direction += "S";
            }
            if (origin.getPos().X > target.getPos().X)
            {
                direction += "W";
            }
            else if (origin.getPos().X < target.getPos().X)
            {
                direction += "E";
            }
            return direction;
        }

        public List<Row> getRows()
        {
            return rows;
        }

        /// <summary>
        /// The default key is the next level. A taken key moves up by 10 until free: with 25 and 35
        /// taken, a row for 25 lands at 45. A layout's rows therefore stay consecutive only while
        /// their keys are free.
        /// </summary>
        public void queueRow(Row row, int? step = null)
        {
            if (step == null)
            {
                step = level + 1;
            }
            while (queue.ContainsKey((int)step))
            {
                step += 10;
            }
            // Add cannot clash here, since the loop above found a free key.
            queue.Add((int)step, row);
        }

        /// <summary>
        /// Runs on each nonzero multiple of 10 in BIOME mode. A draw of 0 to 2, three in five,
        /// queues the biome's special row; 3 queues a crate row in biomes 0 and 1 only; 4 queues
        /// nothing. The row is queued for the next level unless that key is taken.
        /// </summary>
        public void checkRandomRow()
        {
            if (mode == "BIOME" && level != 0 && level % 10 == 0)
            {
                int rand = game.utils.rand.Next(0, 5);
                if (rand >= 0 && rand < 3)
                {
                    if (biome == 0)
                    {
                        Row row = new Row(0, this);
                        row.createRow("spiketrap", "", "wizard", "", "spiketrap", false);
                        queueRow(row);
                    }
                    else if (biome == 1)
                    {
                        // Chooses between two mirrored layouts of the same row.
                        int power = game.utils.rand.Next(0, 2);
                        Row row = new Row(0, this);
                        if (power == 0)
                        {
                            row.createRow("plant", "clean", "clean", "", "", false);
                        }
                        else
                        {
                            row.createRow("", "", "clean", "clean", "plant", false);
                        }
                        queueRow(row);
                    }
                    else if (biome == 2)
                    {
                        Row row = new Row(0, this);
                        // With shuffle, the five entries land in random columns; the empty entry
                        // becomes a randomly populated tile.
                        row.createRow("snek", "clean", "clean", "clean", "", true);
                        queueRow(row);
                    }
                    else if (biome == 3)
                    {
                        Row row = new Row(0, this);
                        row.createRow("cyclops", "clean", "clean", "clean", "", true);
                        queueRow(row);
                    }
                }
                else if (rand == 3)
                {
                    if (biome == 0)
                    {
                        Row row = new Row(0, this);
                        row.createRow("crate|goblin", "crate|goblin", "crate|goblin", "crate|goblin", "crate|potion", true);
                        queueRow(row);
                    }
                    else if (biome == 1)
                    {
                        Row row = new Row(0, this);
                        row.createRow("crate|shroomhead", "crate|shroomhead", "crate|potion", "crate|antidote", "crate|shroomhead", true);
                        queueRow(row);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a fixed 15-row shop section from step to step + 14: open rows, a wall funnel into
        /// the middle column, the shop row at step + 5 between invisible walls, a walled corridor,
        /// a closing funnel and open rows. Only the shop row is preserved, for 5 steps after it
        /// leaves the bottom.
        /// </summary>
        public void addShop(int step)
        {
            Row row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 1);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 2);
            row = new Row(0, this);
            row.createRow("wall", "clean", "clean", "clean", "wall", false);
            queueRow(row, step + 3);
            row = new Row(0, this);
            row.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(row, step + 4);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "shop", "invisiblewall", "clean", false);
            row.setPreserved(5);
            queueRow(row, step + 5); ;
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 6);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 7);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 8);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 9);
            row = new Row(0, this);
            row.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(row, step + 10);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 11);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 12);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 13);
            row = new Row(0, this);
            row.createRow("clean", "clean", "clean", "clean", "clean", false);
            queueRow(row, step + 14);
        }

        /// <summary>
        /// Queues two or three single-item rows, each at a random key 10 to 99 past step. At most
        /// one row gets chest: a draw of 0 gives mimic, and once a chest has been placed every
        /// later row is mimic. Example: draws 1 and 1 give chest, then mimic.
        /// </summary>
        public void addChests(int step)
        {
            bool hadEnemy = false;
            // Next(2, 4) returns 2 or 3.
            int amount = game.utils.rand.Next(2, 4);
            for (int i = 0; i < amount; i++)
            {
                Row row = new Row(0, this);
                int chest = game.utils.rand.Next(0, 2);
                if (hadEnemy || chest == 0)
                {
                    row.createRow("mimic");
                }
                else
                {
                    row.createRow("chest");
                    hadEnemy = true;
                }
                // Each row draws its own offset, so rows from this call can land in any order or
                // clash and be moved by queueRow.
                queueRow(row, step + game.utils.rand.Next(10, 100));
            }
        }

        /// <summary>
        /// The key row comes first; the lchest row follows 30 to 49 keys later.
        /// </summary>
        public void addKeyChest(int step)
        {
            Row row = new Row(0, this);
            row.createRow("key");
            queueRow(row, step);
            row = new Row(0, this);
            row.createRow("lchest");
            queueRow(row, step + game.utils.rand.Next(30, 50));
        }

        /// <summary>
        /// Queues eight transition rows from step to step + 7: a music|-1 row, two rows with one
        /// biome tile, then rows with 2, 2, 3, 3 and 4 biome tiles in shuffled columns. The switch
        /// itself is recorded for step + 8, where update changes the biome and plans the next one.
        /// </summary>
        public void addBiomeChange(int step, int nextBiome)
        {
            Row row = new Row(0, this);
            row.createRow("music|-1", "music|-1", "music|-1", "music|-1", "music|-1", false);
            queueRow(row, step);
            row = new Row(0, this);
            // A position of -1 with clean set puts the item in a random column and leaves the
            // other tiles clean.
            row.createRow("biome|" + nextBiome, -1, true);
            queueRow(row, step + 1);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, -1, true);
            queueRow(row, step + 2);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, "biome|" + nextBiome, "clean", "clean", "clean", true);
            queueRow(row, step + 3);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, "biome|" + nextBiome, "clean", "clean", "clean", true);
            queueRow(row, step + 4);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, "biome|" + nextBiome, "biome|" + nextBiome, "clean", "clean", true);
            queueRow(row, step + 5);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, "biome|" + nextBiome, "biome|" + nextBiome, "clean", "clean", true);
            queueRow(row, step + 6);
            row = new Row(0, this);
            row.createRow("biome|" + nextBiome, "biome|" + nextBiome, "biome|" + nextBiome, "biome|" + nextBiome, "clean", true);
            queueRow(row, step + 7);
            // Dictionary.Add throws if a change is already recorded for step + 8.
            biomeChange.Add(step + 8, nextBiome);
        }

        /// <summary>
        /// Plans one biome from rootStep: the music row at rootStep, a key at +20 to +39, chests at
        /// +15 to +104, a shop starting at +60 to +99, and at +140 either a biome change or, when
        /// nextBiome is 4 or more, the boss. Example: rootStep 0 with nextBiome 2 records the
        /// switch for level 148.
        /// </summary>
        public void createBiome(int rootStep, int nextBiome)
        {
            Row row = new Row(0, this);
            row.createRow("music|" + biome, "music|" + biome, "music|" + biome, "music|" + biome, "music|" + biome, true);
            queueRow(row, rootStep);
            addShop(rootStep + game.utils.rand.Next(60, 100));
            addKeyChest(rootStep + game.utils.rand.Next(20, 40));
            addChests(rootStep + 5);
            if (nextBiome < 4)
            {
                addBiomeChange(rootStep + 140, nextBiome);
            }
            else
            {
                addBoss(rootStep + 140);
            }
        }

        /// <summary>
        /// Fills rows with six clean rows, then queues a fixed script of 48 rows at level + 1 to
        /// level + 48. None are shuffled, so every column is exactly as listed. Must run before the
        /// player is created, since create takes tile 2 of rows[0].
        /// </summary>
        public void createTutorial()
        {
            for (int i = 0; i < 6; i++)
            {
                Row row = new Row(i, this);
                row.createRow(true);
                rows.Add(row);
            }

            Row newRow = new Row(0, this);
            newRow.createRow("wall", "clean", "clean", "clean", "wall", false);
            queueRow(newRow, level + 1);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "tutorial|combat|in evercrawl getting hurt\nin combat is inevitable.\nthat is why you should\nalways consider all your options\nbefore moving as any fight might\nlead to death.\n\nstart combat by moving into\nan adjacent tile to an enemy.\nkill the goblin!\n\ntap and hold to continue|ANYWHERE", "wall", "wall", false);
            queueRow(newRow, level + 2);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 3);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "goblin", "clean", "clean", false);
            queueRow(newRow, level + 4);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 5);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 6);
            newRow = new Row(0, this);
            newRow.createRow("wall", "clean", "clean", "clean", "clean", false);
            queueRow(newRow, level + 7);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "clean", "clean", "clean", false);
            queueRow(newRow, level + 8);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "tutorial|crates|you have taken some damage\nin the last fight.\nin the dungeon you will find crates\nwhich you can break to look\nfor supplies.\nbe wary though, sometimes crates\ncontain dangerous things.\n\nbreak the crate by\nmoving towards it\n\ntap and hold to continue|ANYWHERE", "wall", false);
            queueRow(newRow, level + 9);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "crate|potion", "wall", false);
            queueRow(newRow, level + 10);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "invisiblewall", "tutorial|items|you found a potion!\nuse items by tapping\non them in the top right.\nsome items are activated and\nrequire a follow up action.\nnew items are unlocked\nas you progress and some\ncan be upgraded through\nthe main menu!\nmove forward to the next tile.\n\ntap and hold to continue|ANYWHERE", "invisiblewall", false);
            queueRow(newRow, level + 11);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 12);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 13);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "clean", "clean", "tutorial|stacking|when already holding an item\nyou will not automatically pick\nup a new item by walking on it.\nuse the pickup button on the\ntop right of the movement\nbuttons to pick up.\n\nitems of the same type will stack\ngiving you more uses.\n\ntap and hold to continue|ANYWHERE", false);
            queueRow(newRow, level + 14);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "clean", "clean", "wall", false);
            queueRow(newRow, level + 15);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "clean", "wall", "wall", false);
            queueRow(newRow, level + 16);
            newRow = new Row(0, this);
            newRow.createRow("wall", "tutorial|skills|each class has a unique skill.\nto use it, tap on the skill button\ntop left of the movement buttons.\nskills have a long cooldown\nbut are very powerful.\nthe fighter skill is a big\nattack that deals a lot of damage.\nin combat, click the skill button\nand then pull and hold to use.\n\ntap and hold to continue|ANYWHERE", "wall", "wall", "wall", false);
            queueRow(newRow, level + 17);
            newRow = new Row(0, this);
            newRow.createRow("wall", "tutorial|enemy movement|some enemies move around.\nit's important to keep an eye out\nfor enemy positioning because\nif the enemy initiates combat,\n they get to strike first!\n\nmove forward for the skeleton\nto initiate combat\n\ntap and hold to continue|ANYWHERE", "wall", "wall", "wall", false);
            queueRow(newRow, level + 18);
            newRow = new Row(0, this);
            newRow.createRow("wall", "clean", "wall", "wall", "wall", false);
            queueRow(newRow, level + 19);
            newRow = new Row(0, this);
            newRow.createRow("clean", "clean", "skeleton", "clean", "clean", false);
            queueRow(newRow, level + 20);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 21);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 22);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 23);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 24);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 25);
            newRow = new Row(0, this);
            newRow.createRow("wall", "clean", "clean", "clean", "wall", false);
            queueRow(newRow, level + 26);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "darttrap", "wall", "wall", false);
            queueRow(newRow, level + 27);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "tutorial|poison|you've been poisoned!\ntake note of the poison icons on\nyour health points and the \ncountdown with the skull icon \nright below them.\nonce the counter goes to 0,\nmarked health points will be lost!\n\ntap and hold to continue|ANYWHERE", "wall", "wall", false);
            queueRow(newRow, level + 28);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(newRow, level + 29);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "tutorial|shop|luckily a shop is here.\nenter the shop by walking in.\nonce a shop is active, you\ncan select what you like\nand buy it with the money\ncollected in the current run.\n\nbuy an antidote and use\nit like a potion to cure poison.\n\ntap and hold to continue|ANYWHERE", "wall", "wall", false);
            queueRow(newRow, level + 30);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "coin|80", "wall", "wall", false);
            queueRow(newRow, level + 31);
            newRow = new Row(0, this);
            // Preserved for 5 steps, like the shop row in addShop.
            newRow.createRow("clean", "invisiblewall", "shop", "invisiblewall", "clean", false);
            newRow.setPreserved(5);
            queueRow(newRow, level + 32);
            newRow = new Row(0, this);
            newRow.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(newRow, level + 33);
            newRow = new Row(0, this);
            newRow.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(newRow, level + 34);
            newRow = new Row(0, this);
            newRow.createRow("clean", "invisiblewall", "tutorial|special items|items bought in the shop or\nfound in locked chests\nare special.\nspecial items are marked with\na + sign when on the ground\nand have a colored background\nwhen picked up.\nthese items have more uses and\nare generally stronger than\nnormal items.\n\ntap and hold to continue|ANYWHERE", "invisiblewall", "clean", false);
            queueRow(newRow, level + 35);
            newRow = new Row(0, this);
            newRow.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(newRow, level + 36);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(newRow, level + 37);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 38);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 39);
            newRow = new Row(0, this);
            newRow.createRow(true);
            queueRow(newRow, level + 40);
            newRow = new Row(0, this);
            newRow.createRow("wall", "clean", "clean", "clean", "wall", false);
            queueRow(newRow, level + 41);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(newRow, level + 42);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "tutorial|all done|that's it!\nthis should be enough to get\nyou started on your journey\nthrough evercrawl.\n\ndon't lose hope when things\nget tough. with time it gets easier\nand class and item upgrades give\nyou an edge to do better each run.\n\ntap and hold to continue|END", "wall", "wall", false);
            queueRow(newRow, level + 43);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(newRow, level + 44);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(newRow, level + 45);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(newRow, level + 46);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(newRow, level + 47);
            newRow = new Row(0, this);
            newRow.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(newRow, level + 48);

        }

        /// <summary>
        /// Queues eight rows from step: a funnel into the middle column, winswitch at step + 2, a
        /// walled corridor, a crown at step + 6 and a solid wall row at step + 7.
        /// </summary>
        public void addWin(int step)
        {
            Row row = new Row(0, this);
            row.createRow("wall", "clean", "clean", "clean", "wall", false);
            queueRow(row, step);
            row = new Row(0, this);
            row.createRow("wall", "wall", "clean", "wall", "wall", false);
            queueRow(row, step + 1);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "winswitch", "invisiblewall", "clean", false);
            queueRow(row, step + 2);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 3); ;
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 4);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "clean", "invisiblewall", "clean", false);
            queueRow(row, step + 5);
            row = new Row(0, this);
            row.createRow("clean", "invisiblewall", "crown", "invisiblewall", "clean", false);
            queueRow(row, step + 6);
            row = new Row(0, this);
            row.createRow("wall", "wall", "wall", "wall", "wall", false);
            queueRow(row, step + 7);
        }

        /// <summary>
        /// Queues seven rows: a music|-1 row, three clean rows, the berokeros on the middle tile of
        /// a clean row at step + 4, and two more clean rows.
        /// </summary>
        public void addBoss(int step)
        {
            Row row = new Row(0, this);
            row.createRow("music|-1", "music|-1", "music|-1", "music|-1", "music|-1", false);
            queueRow(row, step);
            row = new Row(0, this);
            row.createRow(true);
            queueRow(row, step + 1);
            row = new Row(0, this);
            row.createRow(true);
            queueRow(row, step + 2);
            row = new Row(0, this);
            row.createRow(true);
            queueRow(row, step + 3);
            row = new Row(0, this);
            row.createRow("berokeros", 2, true);
            queueRow(row, step + 4);
            row = new Row(0, this);
            row.createRow(true);
            queueRow(row, step + 5);
            row = new Row(0, this);
            row.createRow(true);
            queueRow(row, step + 6);
        }

        /// <summary>
        /// Starts the SCROLLOFF stage with 200 pixels to go.
        /// </summary>
        public void scrollAway()
        {
            targetMovement = 200;
            loopStage = "SCROLLOFF";
        }

        /// <summary>
        /// Returns the biome indices other than current, in order. Example: current 2 gives 0, 1,
        /// 3. The local list shadows the field, so the field is read through this.
        /// </summary>
        public List<int> getAvailableBiomes(int current)
        {
            List<int> biomes = new List<int>();
            foreach (int biome in this.biomes)
            {
                if (biome != current)
                {
                    biomes.Add(biome);
                }
            }
            return biomes;
        }

        public Entity getAdversary()
        {
            return adversary;
        }

        /// <summary>
        /// Finds the active-row tile that contains a screen point. Both bands include their end
        /// pixel, so a point on a shared edge matches the first row or tile in list order: with
        /// rows at vpos 192 and 160, y 192 matches rows[0]. Returns null off the grid.
        /// </summary>
        public Tile getTileVector(Vector2 vec)
        {
            foreach (Row row in rows)
            {
                if (row.getVpos() <= (int)vec.Y && row.getVpos() + 32 >= (int)vec.Y)
                {
                    foreach (Tile tile in row.getTiles())
                    {
                        Vector2 tilePos = tile.getPos();
                        if (tilePos.X <= (int)vec.X && tilePos.X + 32 >= (int)vec.X)
                        {
                            return tile;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks a row uniformly from the active rows, then a tile uniformly within it.
        /// </summary>
        public Tile getRandomTile()
        {
            Row randomRow = rows[game.utils.rand.Next(0, rows.Count)];
            return randomRow.getTiles()[game.utils.rand.Next(0, randomRow.getTiles().Count)];
        }
        /// <summary>
        /// Draws distinct tiles outside rows[0] until count is reached. With six rows of five
        /// tiles, 25 tiles qualify; a count above the number that qualify keeps the loop running
        /// forever.
        /// </summary>
        public List<Tile> getRandomTiles(int count)
        {
            List<Tile> tiles = new List<Tile>();
            while (tiles.Count < count)
            {
                Tile tile = getRandomTile();
                if (!tiles.Contains(tile) && tile.parent.getRowIndex() != 0)
                {
                    tiles.Add(tile);
                }
            }
            return tiles;
        }

        /// <summary>
        /// Like getRandomTiles with the added checkWalkable(false) condition, so count must not
        /// exceed the walkable tiles outside rows[0].
        /// </summary>
        public List<Tile> getRandomFreeTiles(int count)
        {
            List<Tile> tiles = new List<Tile>();
            while (tiles.Count < count)
            {
                Tile tile = getRandomTile();
                if (!tiles.Contains(tile) && tile.parent.getRowIndex() != 0 && tile.checkWalkable(false))
                {
                    tiles.Add(tile);
                }
            }
            return tiles;
        }

        /// <summary>
        /// -1 steps to the next biome; any result above 3 wraps to 0, so 3 becomes 0. Only active
        /// rows switch; preserved and queued rows keep their biome.
        /// </summary>
        public void switchBiome(int biome)
        {
            if (biome == -1)
            {
                this.biome += 1;
            }
            else
            {
                this.biome = biome;
            }
            if (this.biome > 3)
            {
                this.biome = 0;
            }
            foreach (Row row in rows)
            {
                row.switchBiome(this.biome);
            }
        }

        /// <summary>
        /// Repopulates the top three rows and replaces the whole queue with length random rows.
        /// When moveBossToEnd is set, the boss is taken off the board and placed on a fresh row
        /// queued after them. activeBoss must be set for that branch.
        /// </summary>
        public void quickBiome(int length, bool moveBossToEnd)
        {
            // Rows 3 to 5 get new populated tiles in place and keep their positions.
            rows[5].createRow(false);
            rows[4].createRow(false);
            rows[3].createRow(false);
            queue.Clear();
            for (int i = 0; i < length; i++)
            {
                Row row = new Row(0, this);
                row.createRow(false);
                // Keys start at the current level; queue was just cleared, so no key gets moved.
                queueRow(row, level + i);
            }
            if (moveBossToEnd)
            {
                Row newRow = new Row(0, this);
                newRow.createRow(true);
                queueRow(newRow, level + length);
                newRow = new Row(0, this);
                newRow.createRow(true);
                queueRow(newRow, level + length + 1);
                // The boss is removed from its old tile before setTile puts it on the middle tile
                // of a clean row queued two keys after the filler rows.
                activeBoss.getCurrentTile().removeEntity(activeBoss);
                newRow = new Row(0, this);
                newRow.createRow(true);
                activeBoss.setTile(newRow.getTiles()[2]);
                queueRow(newRow, level + length + 2);
            }
        }

        /// <summary>
        /// Marks a random path from the player's tile up five rows, stepping N, NW or NE. Every
        /// other tile on rows above the player's gets a BossTrap with chance 3 in 4, and the boss
        /// moves to a clean row queued for the next level. Needs five rows above the player and a
        /// non-null activeBoss.
        /// </summary>
        public void createPathTraps()
        {
            List<Tile> path = new List<Tile>();
            Tile t = player.getCurrentTile();
            int playerRowLevel = t.getRowLevel();
            Tile newTile = t;
            path.Add(newTile);
            // The loop ends once the path reaches the row five above the player's.
            while (newTile.parent.getRowIndex() < playerRowLevel + 5)
            {
                List<string> directions = new List<string>();
                directions.Add("N");
                directions.Add("NW");
                directions.Add("NE");
                bool nextTileSet = false;
                while (nextTileSet == false)
                {
                    // Each tried direction is removed, so each of the three is tried at most once;
                    // a null from getNextTile makes the loop try another.
                    string direction = directions[game.utils.rand.Next(0, directions.Count)];
                    directions.Remove(direction);
                    Tile tile = newTile.getNextTile(direction);
                    if (tile != null)
                    {
                        newTile = tile;
                        path.Add(tile);
                        nextTileSet = true;

                        // When the path reaches the top row at an edge column, the inner neighbour
                        // is kept free too, giving two trap-free tiles there. Example: reaching
                        // column 0 also keeps column 1.
                        if (tile.parent.getRowIndex() == playerRowLevel + 5)
                        {
                            if (tile.getPosition() == 0)
                            {
                                path.Add(tile.parent.getTiles()[1]);
                            }
                            if (tile.getPosition() == 4)
                            {
                                path.Add(tile.parent.getTiles()[3]);
                            }
                        }
                    }
                }
            }

            foreach (Row row in rows)
            {
                // Only rows above the player's row get traps.
                if (row.getRowIndex() > playerRowLevel)
                {
                    foreach (Tile tile in row.getTiles())
                    {
                        if (!path.Contains(tile))
                        {
                            // Next(0, 4) is 0 on one draw in four, so three in four off-path tiles
                            // get a trap.
                            int chance = game.utils.rand.Next(0, 4);
                            if (chance != 0)
                            {
                                BossTrap trap = new BossTrap(tile, game);
                                tile.addEntity(trap);
                            }
                        }
                    }
                }

            }

            activeBoss.getCurrentTile().removeEntity(activeBoss);
            // The position argument only sets the starting vpos; queueRow's default puts the row
            // at the next level, and it is repositioned when it enters.
            Row newRow = new Row(10, this);
            newRow.createRow(true);
            activeBoss.setTile(newRow.getTiles()[2]);
            queueRow(newRow);

        }

        /// <summary>
        /// Trashes every BossTrap on the active rows.
        /// </summary>
        public void clearPathTraps()
        {
            foreach (Row row in rows)
            {
                foreach (Tile tile in row.getTiles())
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is BossTrap)
                        {
                            entity.trash();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears all queued rows so no planned content enters during the fight, and switches
        /// generation to clean rows.
        /// </summary>
        public void bossStart(Entity boss)
        {
            queue.Clear();
            this.activeBoss = (Berokeros)boss;
            mode = "BOSS";
        }
        /// <summary>
        /// Queues the win layout to begin on the next level.
        /// </summary>
        public void bossDeath()
        {
            activeBoss = null;
            mode = "WIN";
            addWin(level + 1);
        }

        /// <summary>
        /// Sets the three drop caps from a base plus one per unlocked item class: crates from 7 and
        /// chests from 2 count classes 8, 9, 10, 12 and 13, and locked chests from 4 also count 14.
        /// Example: with all of them unlocked the caps are 12, 7 and 10.
        /// </summary>
        public void doMaxDrops()
        {
            maxDropCrate = 7;
            if (!game.utils.itemClasses.isLocked(8))
            {
                maxDropCrate += 1;
            }
            if (!game.utils.itemClasses.isLocked(9))
            {
                maxDropCrate += 1;
            }
            if (!game.utils.itemClasses.isLocked(10))
            {
                maxDropCrate += 1;
            }
            if (!game.utils.itemClasses.isLocked(12))
            {
                maxDropCrate += 1;
            }
            if (!game.utils.itemClasses.isLocked(13))
            {
                maxDropCrate += 1;
            }

            maxDropChest = 2;
            if (!game.utils.itemClasses.isLocked(8))
            {
                maxDropChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(9))
            {
                maxDropChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(10))
            {
                maxDropChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(12))
            {
                maxDropChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(13))
            {
                maxDropChest += 1;
            }

            maxDropLockedChest = 4;
            if (!game.utils.itemClasses.isLocked(8))
            {
                maxDropLockedChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(9))
            {
                maxDropLockedChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(10))
            {
                maxDropLockedChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(12))
            {
                maxDropLockedChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(13))
            {
                maxDropLockedChest += 1;
            }
            if (!game.utils.itemClasses.isLocked(14))
            {
                maxDropLockedChest += 1;
            }


        }

        /// <summary>
        /// One horizontal strip of five tiles. Its index in the dungeon's active list is its level
        /// on the board, with 0 at the bottom.
        /// </summary>
        public class Row
        {
            private List<Tile> tiles;
            /// <summary>
            /// Top edge of the row in pixels; it grows as the row scrolls down.
            /// </summary>
            private float vpos;
            /// <summary>
            /// Copied from the dungeon at construction and passed to every tile created here;
            /// switchBiome changes it.
            /// </summary>
            private int biome;
            public Dungeon parent;
            /// <summary>
            /// Steps the row stays in Dungeon.preserved after leaving the bottom; 0 means it is
            /// dropped at once.
            /// </summary>
            public int preserved;
            public bool cleanTile;

            /// <summary>
            /// The tile list stays null until a createRow overload runs. vpos is 192 − 32 ×
            /// position: 0 gives 192 at the bottom, 5 gives 32, and 6 gives 0.
            /// </summary>
            public Row(int position, Dungeon parent)
            {
                biome = parent.biome;
                this.parent = parent;
                vpos = (192 - (position * 32));
                preserved = 0;
                cleanTile = false;
            }

            public void update(float elapsed)
            {
                foreach (Tile tile in tiles)
                {
                    tile.update(elapsed);
                }
            }

            public void Draw(SpriteBatch batch, Texture2D tileSet, Texture2D sides)
            {
                // Edge strips 13 pixels wide at x 0 and x 167, the right one mirrored. The source
                // row is 32 × biome, so biome 2 reads from y 64. Both strips use layer depth 0.95.
                batch.Draw(sides, new Vector2(0, vpos), new Rectangle(0, 32 * biome, 13, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.95f);
                foreach (Tile tile in tiles)
                {
                    // Tiles draw at this row's vpos, so scrolling moves them with the row.
                    tile.draw(batch, vpos, tileSet);
                }
                batch.Draw(sides, new Vector2(167, vpos), new Rectangle(0, 32 * biome, 13, 32), Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0.95f);
            }

            /// <summary>
            /// Builds five tiles; clean skips populate and leaves them empty.
            /// </summary>
            public void createRow(bool clean)
            {
                tiles = new List<Tile>();
                for (int i = 0; i < 5; i++)
                {
                    Tile tile = new Tile(i, this, parent.game, biome);
                    if (!clean)
                    {
                        tile.populate();
                    }
                    tiles.Add(tile);
                }
            }

            /// <summary>
            /// The named item goes in position, or in a random column 0 to 4 when position is -1;
            /// other tiles are populated unless clean is set.
            /// </summary>
            public void createRow(string item, int position = -1, bool clean = false)
            {
                if (position == -1)
                {
                    position = parent.game.utils.rand.Next(0, 5);
                }
                tiles = new List<Tile>();
                for (int i = 0; i < 5; i++)
                {
                    Tile tile = new Tile(i, this, parent.game, biome);
                    if (i == position)
                    {
                        tile.populate(item);
                    }
                    else if (!clean)
                    {
                        tile.populate();
                    }
                    tiles.Add(tile);
                }
            }

            /// <summary>
            /// Each entry sets one column: an empty string populates randomly, clean leaves the
            /// tile empty, and anything else is passed to populate by name.
            /// </summary>
            public void createRow(string tile0, string tile1, string tile2, string tile3, string tile4, bool shuffle = false)
            {
                List<string> tileNames = new List<string>();
                tileNames.Add(tile0);
                tileNames.Add(tile1);
                tileNames.Add(tile2);
                tileNames.Add(tile3);
                tileNames.Add(tile4);
                // Fisher–Yates shuffle: n counts down from 4 to 1, and slot n swaps with a random
                // slot from 0 to n, giving every order equal odds.
                if (shuffle)
                {
                    int n = tileNames.Count;
                    while (n > 1)
                    {
                        n--;
                        int k = parent.game.utils.rand.Next(n + 1);
                        string value = tileNames[k];
                        tileNames[k] = tileNames[n];
                        tileNames[n] = value;
                    }
                }

                tiles = new List<Tile>();
                tiles.Add(new Tile(0, this, parent.game, biome));
                if (tileNames[0] == "")
                {
                    tiles[0].populate();
                }
                else if (tileNames[0] != "clean")
                {
                    tiles[0].populate(tileNames[0]);
                }
                tiles.Add(new Tile(1, this, parent.game, biome));
                if (tileNames[1] == "")
                {
                    tiles[1].populate();
                }
                else if (tileNames[1] != "clean")
                {
                    tiles[1].populate(tileNames[1]);
                }
                tiles.Add(new Tile(2, this, parent.game, biome));
                if (tileNames[2] == "")
                {
                    tiles[2].populate();
                }
                else if (tileNames[2] != "clean")
                {
                    tiles[2].populate(tileNames[2]);
                }
                tiles.Add(new Tile(3, this, parent.game, biome));
                if (tileNames[3] == "")
                {
                    tiles[3].populate();
                }
                else if (tileNames[3] != "clean")
                {
                    tiles[3].populate(tileNames[3]);
                }
                tiles.Add(new Tile(4, this, parent.game, biome));
                if (tileNames[4] == "")
                {
                    tiles[4].populate();
                }
                else if (tileNames[4] != "clean")
                {
                    tiles[4].populate(tileNames[4]);
                }
            }

            /// <summary>
            /// The given tile is inserted as-is at position; it is not rebuilt with this row's
            /// index or biome here.
            /// </summary>
            public void createRow(Tile tile, int position = -1, bool clean = false)
            {
                if (position == -1)
                {
                    position = parent.game.utils.rand.Next(0, 5);
                }
                tiles = new List<Tile>();
                for (int i = 0; i < 5; i++)
                {
                    Tile newTile = new Tile(i, this, parent.game, biome);
                    if (i == position)
                    {
                        newTile = tile;
                    }
                    else if (!clean)
                    {
                        newTile.populate();
                    }
                    tiles.Add(newTile);
                }
            }

            public List<Tile> getTiles()
            {
                return tiles;
            }

            /// <summary>
            /// The next row is the one above, at a higher index. Returns null for the top row and
            /// for a row outside the active list, such as a preserved one.
            /// </summary>
            public List<Tile> getNextRow()
            {
                List<Row> rows = parent.getRows();
                int index = rows.IndexOf(this);
                if (index >= 0 && rows.Count > index + 1 && rows[index + 1] != null)
                {
                    return rows[index + 1].getTiles();
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// The row below; null for rows[0] and for a row outside the active list.
            /// </summary>
            public List<Tile> getPrevRow()
            {
                List<Row> rows = parent.getRows();
                int index = rows.IndexOf(this);
                if (index > 0)
                {
                    return rows[index - 1].getTiles();
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// index must lie within the active list; the null check catches only null entries.
            /// </summary>
            public List<Tile> getRow(int index)
            {
                List<Row> rows = parent.getRows();
                if (rows[index] != null)
                {
                    return rows[index].getTiles();
                }
                else
                {
                    return null;
                }

            }

            /// <summary>
            /// Used when a queued row enters; position 6 places it at vpos 0.
            /// </summary>
            public void setPosition(int position)
            {
                vpos = (192 - (position * 32));
            }

            public void moveDown(float distance)
            {
                vpos += distance;
            }

            /// <summary>
            /// Linear search in the active list; returns -1 for preserved or queued rows.
            /// </summary>
            public int getRowIndex()
            {
                return parent.getRows().IndexOf(this);
            }

            public float getVpos()
            {
                return vpos;
            }

            public void setPreserved(int duration)
            {
                preserved = duration;
            }

            public int getPreserved()
            {
                return preserved;
            }

            /// <summary>
            /// Updates the row's own biome, which picks its edge strip, and passes it to every
            /// tile.
            /// </summary>
            public void switchBiome(int biome)
            {
                this.biome = biome;
                foreach (Tile tile in tiles)
                {
                    tile.switchBiome(biome);
                }
            }
            /// <summary>
            /// Refreshes the sprites of Wall and Water entities, and Water also gets addShark on
            /// each call.
            /// </summary>
            public void updateWallSprites()
            {
                foreach (Tile tile in tiles)
                {
                    foreach (Entity entity in tile.getEntities())
                    {
                        if (entity is Wall)
                        {
                            ((Wall)entity).updateSprite();
                        }
                        else if (entity is Water)
                        {
                            ((Water)entity).updateSprite();
                            ((Water)entity).addShark();
                        }
                    }
                }
            }

        }
    }
}
