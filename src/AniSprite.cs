/*
 * Animates a sprite sheet laid out as horizontal strips of equal-width frames and draws the
 * current frame with SpriteBatch. UpdateFrame advances Frame by at most one frame per call once
 * the accumulated time passes 1/fps. It either loops, with an optional pause between cycles, or
 * stops on the last frame; getDone and getLoopCount expose the progress. DrawFrame builds the
 * source rectangle from Frame, Row and the frame size it is given, and stores that size for
 * getActiveSource.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace EverCrawl
{
    public class AniSprite : IDisposable
    {

        int framecount;
        int framesPerSec;
        Texture2D SpriteSheet;
        /// <summary>
        /// When true, Row counts strips of frame height; when false, Row is used directly as the
        /// pixel y of the source rectangle.
        /// </summary>
        bool sameHeight = true;
        float TimePerFrame;
        int Frame;
        public Vector2 Origin;
        float TotalElapsed;
        /// <summary>
        /// loopDelay and loopDelayCountDown count UpdateFrame calls, not time.
        /// </summary>
        int loopCount, loopDelay, loopDelayCountDown;
        Rectangle sourcerect;
        bool keepFrameOnRowChange;
        int Row;
        /// <summary>
        /// Counts frame advances made since the current loop cycle began.
        /// </summary>
        int cycleAdvances;
        bool done;
        bool loop;
        int width, height;

        public AniSprite(Vector2 origin, Texture2D texture)
        {
            Origin = origin;
            Frame = 0;
            TotalElapsed = 0;
            // The initial count of 1 keeps Frame % framecount and the width division in DrawFrame
            // defined; a count of 0 would throw DivideByZeroException in either place.
            framecount = 1;
            TimePerFrame = 1.0f;
            SpriteSheet = texture;
            Row = 0;
            loopCount = 0;
            loopDelay = 0;
            loopDelayCountDown = 0;
        }

        /// <summary>
        /// Reuses the loop flag, frame count and rate stored by the last full call or setter.
        /// framesPerSec is 0 until one of those sets it, and 1.0f / 0 gives an infinite frame time,
        /// so frames do not advance.
        /// </summary>
        public void UpdateFrame(float elapsed)
        {
            UpdateFrame(elapsed, loop);
        }

        public void UpdateFrame(float elapsed, bool loop)
        {
            UpdateFrame(elapsed, loop, framecount);
        }
        public void UpdateFrame(float elapsed, bool loop, int framecount)
        {
            UpdateFrame(elapsed, loop, framecount, framesPerSec);
        }
        public void UpdateFrame(float elapsed, bool loop, int framecount, int framesPerSec)
        {
            // A changed frame count restarts at frame 0 and a fresh cycle, which keeps Frame and
            // the cycle's advance count below the new count.
            if (this.framecount != framecount)
            {
                Frame = 0;
                cycleAdvances = 0;
            }

            this.loop = loop;
            this.framecount = framecount;
            this.framesPerSec = framesPerSec;
            // Example: 10 fps gives 0.1 per frame; with elapsed 0.25 in one call, Frame still
            // advances only once and 0.15 carries over to later calls.
            TimePerFrame = 1.0f / framesPerSec;

            


            if (loop == true)
            {
                // While the countdown runs, each call decrements it and accumulates no time. Frame
                // has wrapped to 0 by then, so a delay of 20 holds the first frame for 20 calls,
                // however long each call is.
                if (loopDelayCountDown == 0)
                {
                    TotalElapsed += elapsed;
                    if (TotalElapsed > TimePerFrame)
                    {
                        cycleAdvances++;
                        Frame++;
                        Frame = Frame % framecount;
                        TotalElapsed -= TimePerFrame;
                    }
                }
                else { loopDelayCountDown--; }

                // cycleAdvances counts advances in the current cycle. When it reaches framecount,
                // one full cycle is done: done is set for this call only, loopCount grows and the
                // delay starts.
                if (cycleAdvances == framecount)
                {
                    done = true;
                    cycleAdvances = 0;
                    loopCount++;
                    loopDelayCountDown = loopDelay;
                }
                else
                {
                    done = false;
                }
            }
            else if (loop == false)
            {
                // In non-looping mode Frame climbs to framecount - 1 and stays there.
                TotalElapsed += elapsed;

                if (Frame != framecount - 1)
                {
                    if (TotalElapsed > TimePerFrame)
                    {
                        cycleAdvances++;
                        Frame++;
                        Frame = Frame % framecount;
                        TotalElapsed -= TimePerFrame;
                    }
                }
                
                // Once the last frame has been shown for a full frame time, done is set.
                // TotalElapsed is not reduced here, so every later call also increments loopCount.
                if (Frame == framecount - 1)
                {
                    if (TotalElapsed > TimePerFrame)
                    {
                        loopCount++;
                        done = true;
                        
                    }
                }
                
            }

        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth)
        {
            // The frame size comes from the sheet: a sheet 100 pixels wide with framecount 5 gives
            // frames 20 pixels wide at the full sheet height.
            width = SpriteSheet.Width / framecount;
            height = SpriteSheet.Height;
            DrawFrame(batch, screenPos, depth, width, height, 255, Row, 0f, Origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height)
        {
            DrawFrame(batch, screenPos, depth, width, height, 255, Row, 0f, Origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans)
        {
            DrawFrame(batch, screenPos, depth, width, height, trans, Row, 0f, Origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans, int Row)
        {
            DrawFrame(batch, screenPos, depth, width, height, trans, Row, 0f, Origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans, int Row, float angle)
        {
            DrawFrame(batch, screenPos, depth, width, height, trans, Row, angle, Origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans, int Row, float angle, Vector2 origin)
        {
            DrawFrame(batch, screenPos, depth, width, height, trans, Row, angle, origin, Microsoft.Xna.Framework.Color.White, SpriteEffects.None);
        }
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans, int? Row, float angle, Vector2? origin, Microsoft.Xna.Framework.Color color)
        {
            DrawFrame(batch, screenPos, depth, width, height, trans, Row, angle, origin, color, SpriteEffects.None);
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int trans, int? Row, float angle, Vector2? origin, Microsoft.Xna.Framework.Color color, SpriteEffects effect)
        {
            

            this.width = width;
            this.height = height;
            // In looping mode, a row different from the current one restarts the animation at
            // frame 0, unless setKeepFrameOnRowChange(true) was called.
            if (loop == true)
            {
                if (this.Row != Row)
                {
                    if (keepFrameOnRowChange == false)
                    {
                        Frame = 0;
                    }
                }
            }
            // A null origin means the zero origin, not the stored Origin; a null Row keeps the
            // current row.
            Vector2 org = Vector2.Zero;


            if (Row != null)
            {
                this.Row = (int)Row;
            }
            if (origin != null)
            {
                org = (Vector2)origin;
            }



            if (sameHeight == true)
            {
                // Example: width 42, height 42, Frame 1 and Row 2 give the source rectangle (42,
                // 84, 42, 42).
                sourcerect = new Rectangle(width * Frame, this.Row * height, width, height);
            }
            else
            {
                sourcerect = new Rectangle(width * Frame, this.Row, width, height);
            }

            Vector2 roundedPos = new Vector2((float)System.Math.Round(screenPos.X, 1), (float)System.Math.Round(screenPos.Y, 1));

            // trans becomes the alpha of the tint, in the range 0–255; angle rotates the sprite
            // around org, and the scale stays 1.
            batch.Draw(SpriteSheet, roundedPos, sourcerect, new Microsoft.Xna.Framework.Color(color.R, color.G, color.B, trans), angle, org, 1f, effect, depth);
        }

        /// <summary>
        /// Draws the current frame repeated horizontalTiles by VerticalTiles times from screenPos,
        /// spaced one frame size apart. Unlike DrawFrame, it does not store width and height.
        /// </summary>
        public void DrawFrameTiles(SpriteBatch batch, Vector2 screenPos, float depth, int width, int height, int horizontalTiles, int VerticalTiles)
        {
            if (sameHeight == true)
            {
                sourcerect = new Rectangle(width * Frame, Row * height, width, height);
            }
            else
            {
                sourcerect = new Rectangle(width * Frame, Row, width, height);
            }

            for (int i = 0; i < horizontalTiles; i++)
            {
                for(int n = 0; n < VerticalTiles; n++)
                {
                    batch.Draw(SpriteSheet, new Vector2(screenPos.X + (width * i), screenPos.Y + (height * n)), sourcerect, Microsoft.Xna.Framework.Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, depth);
                }
            }
        }

        public void Reset()
        {
            Frame = 0;
            TotalElapsed = 0;
            cycleAdvances = 0;
            done = false;
            loopCount = 0;
        }
        /// <summary>
        /// Same as Reset: it rewinds the animation but leaves the loop flag, the row and the delay
        /// countdown as they are.
        /// </summary>
        public void Stop()
        {
            Reset();
        }
        public int getFrame()
        {
            return Frame;
        }
        public void setFrame(int f)
        {
            Frame = f;
        }
        /// <summary>
        /// Restarts at frame 0 with no carried-over time, but leaves the cycle advance count
        /// unchanged.
        /// </summary>
        public void setFPS(int fps)
        {
            framesPerSec = fps;
            TimePerFrame = 1.0f / framesPerSec;
            Frame = 0;
            TotalElapsed = 0;
        }
        /// <summary>
        /// Unlike passing a new count to UpdateFrame, this resets neither Frame nor the cycle
        /// count. A later UpdateFrame with the same count will not reset them either.
        /// </summary>
        public void setFrameCount(int frameCount)
        {
            framecount = frameCount;
        }
        public void setRow(int r)
        {
            Row = r;
        }
        /// <summary>
        /// The countdown is set too, so the delay applies before the first cycle as well as after
        /// each one.
        /// </summary>
        public void setLoopDelay(int loopDelay)
        {
            this.loopDelay = loopDelay;
            loopDelayCountDown = loopDelay;
        }
        /// <summary>
        /// In looping mode this is true only on the call that completes a cycle; in non-looping
        /// mode it stays true once set, until Reset.
        /// </summary>
        public bool getDone()
        {
            return done;
        }
        public void setDone()
        {
            done = true;
        }
        public int getLoopCount()
        {
            return loopCount;
        }
        public void resetLoopCount()
        {
            loopCount = 0;
        }
        public int getFrameCount()
        {
            return framecount;
        }
        public int getRow()
        {
            return Row;
        }
        public float getTimePerFrame()
        {
            return TimePerFrame;
        }
        public Texture2D getSheet()
        {
            return SpriteSheet;
        }
        public Texture2D getActiveTexture()
        {
            return SpriteSheet;
        }
        /// <summary>
        /// Uses the width and height stored by the last DrawFrame call; before any draw both are 0,
        /// which gives an empty rectangle.
        /// </summary>
        public Rectangle getActiveSource()
        {
            if (sameHeight == true)
            {
                sourcerect = new Rectangle(width * Frame, Row * height, width, height);
            }
            else
            {
                sourcerect = new Rectangle(width * Frame, Row, width, height);
            }
            return sourcerect;
        }
        public void setTexture(Texture2D SpriteSheet)
        {
            this.SpriteSheet = SpriteSheet;
        }
        public void setSameHeight(bool sameHeight)
        {
            this.sameHeight = sameHeight;
        }
        public void setKeepFrameOnRowChange(bool keepFrameOnRowChange)
        {
            this.keepFrameOnRowChange = keepFrameOnRowChange;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Disposes the sheet texture on the first call only.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                SpriteSheet.Dispose();
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
