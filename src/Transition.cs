/*
 * Plays a screen wipe made of 60 animated tiles, laid out as 6 columns by 10 rows of 30 by 32
 * pixels. toggle flips the on flag and restarts the sweep. update then starts the tiles one
 * anti-diagonal at a time, from the top-left corner to the bottom-right, on every fifth update.
 * The transition is marked done once every tile has finished its animation. Each tile flips to its
 * other frame when its animation ends, so after a toggle that sets on, the tiles rest in that
 * frame and stay drawn. The following toggle plays them back and hides them once they finish.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace EverCrawl
{
    /**
     * Screen Transition
     * */
    class Transition
    {
        Texture2D chunkTex;
        List<TransitionChunk> chunks;

        /// <summary>
        /// delay counts update calls, not time. started must exceed it, so with 4 a new diagonal
        /// starts on every fifth update, whatever elapsed is.
        /// </summary>
        int delay;
        int started;
        /// <summary>
        /// lastChunk is the index of the chunk that heads the next diagonal. It walks down column 0
        /// (0 to 9) and then along the bottom row (19, 29, 39, 49, 59), which gives 15 diagonals.
        /// </summary>
        int lastChunk;

        //is the transition active or done, 
        bool active;
        bool done;

        //should the transition reverse after finishing
        bool on;

        public Transition()
        {
            chunks = new List<TransitionChunk>();
            delay = 4;
            done = true;
            active = false;
            on = false;
        }

        public void load(ContentManager Content)
        {
            chunkTex = Content.Load<Texture2D>("Graphics/Interface/transition");

            int ID = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int k = 0; k < 10; k++)
                {
                    // A chunk's index is i*10 + k, so adding 9 to an index moves one column right
                    // and one row up.
                    chunks.Add(new TransitionChunk(new Vector2(i*30, k*32), ID, chunkTex));
                    ID++;
                }
            }


        }
        /**
         * Update the transition chunks
         **/
        public void update(float elapsed)
        {
            if (!done)
            {
                // Indexes only go up to 59. After 59 the walk jumps to 69, which ends the starting
                // phase.
                if (lastChunk < 60)
                {
                    //Start each chunk
                    started++;
                    if (started > delay)
                    {
                        started = 0;
                        chunks[lastChunk].start();

                        // Each extra start adds another 9, covering the rest of the diagonal where
                        // column plus row is equal, and the bounds keep every target inside the
                        // grid. For example, lastChunk 19 (column 1, row 9) also starts 28, 37, 46
                        // and 55, while 64 is skipped because 19 is not below 19.
                        if (lastChunk > 0 && lastChunk < 59)
                        {
                            chunks[lastChunk+9].start();
                        }
                        if (lastChunk > 1 && lastChunk < 49)
                        {
                            chunks[lastChunk + 18].start();
                        }
                        if (lastChunk > 2 && lastChunk < 39)
                        {
                            chunks[lastChunk + 27].start();
                        }
                        if (lastChunk > 3 && lastChunk < 29)
                        {
                            chunks[lastChunk + 36].start();
                        }
                        if (lastChunk > 4 && lastChunk < 19)
                        {
                            chunks[lastChunk + 45].start();
                        }


                        if (lastChunk < 9)
                        {
                            lastChunk++;
                        } else
                        {
                            lastChunk += 10;
                        }
                    }

                } else
                {
                    //See if we are done
                    if (allDone())
                    {
                        done = true;
                        started = 0;

                        // While on is still set, active stays true, so the finished tiles keep
                        // being drawn until the next toggle.
                        if (!on)
                        {
                            active = false;
                        }
                    }
                }
            }

            //Update if active
            if (active)
            {
                foreach (TransitionChunk t in chunks)
                {
                    t.update(elapsed);
                }
            }
            
        }
        /**
         * Draws the chunks
         * */
        public void draw(SpriteBatch batch)
        {
            if (active)
            {
                foreach (TransitionChunk t in chunks)
                {
                    t.draw(batch);
                }
            }
        }
        /**
         * Flick switch
         * */
        public void toggle()
        {
            // Flips on and restarts the sweep from chunk 0; the first diagonal starts five updates
            // later.
            if (on)
            {
                on = false;
            } else
            {
                on = true;
            }
            active = true;
            started = 0;
            lastChunk = 0;
            done = false;

        }

        public bool isActive()
        {
            return active;
        }
        public bool getDone()
        {
            return done;
        }

        public bool getOn()
        {
            return on;
        }

        /**
         * Are all the chunks done
         * */
        public bool allDone()
        {
            // True when no chunk is mid-animation. The loop scans the whole list rather than
            // stopping at the first unfinished chunk.
            bool allChunksDone = true;
            foreach (TransitionChunk t in chunks)
            {
                if (!t.getDone())
                {
                    allChunksDone = false;
                }
            }
            return allChunksDone;
        }
        /// <summary>
        /// One tile. start begins its animation, and update plays it until the AniSprite reports
        /// done. At that point update stops the tile, rewinds the sprite and flips on, which
        /// chooses the frame that draw uses.
        /// </summary>
        class TransitionChunk
        {
            Vector2 pos;
            AniSprite spr;
            int ID;

            bool started;
            /// <summary>
            /// on starts true, so before any sweep a tile draws with 2 as the last DrawFrame
            /// argument, and after one completed animation it draws with 3.
            /// </summary>
            bool on;

            public TransitionChunk(Vector2 pos, int ID, Texture2D sprite)
            {
                this.pos = pos;
                this.ID = ID;
                started = false;
                on = true;

                spr = new AniSprite(Vector2.Zero, sprite);

            }

            public void update(float elapsed)
            {
                if (started) {
                    spr.UpdateFrame(elapsed, false, 16, 60);

                    if (spr.getDone())
                    {
                        started = false;
                        spr.Reset();

                        if (on)
                        {
                            on = false;
                        } else
                        {
                            on = true;
                        }
                    }

                }
            }
            public void draw(SpriteBatch batch)
            {
                if (on)
                {
                    spr.DrawFrame(batch, pos, 0.0f, 30, 32, 255, 2);
                } else
                {
                    spr.DrawFrame(batch, pos, 0.0f, 30, 32, 255, 3);
                }
            }

            public void start()
            {
                started = true;
            }

            /// <summary>
            /// Applies the same stop, rewind and flip as a finished animation, without waiting for
            /// the animation to end.
            /// </summary>
            public void reset()
            {
                started = false;
                spr.Reset();

                if (on)
                {
                    on = false;
                }
                else
                {
                    on = true;
                }
            }

            /// <summary>
            /// Done means not currently playing, so a tile that was never started also counts as
            /// done.
            /// </summary>
            public bool getDone()
            {
                if (!started)
                {
                    return true;
                }

                return false;
            }

        }
    }
}
