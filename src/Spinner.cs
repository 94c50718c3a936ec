/*
 * Runs a number spinner. It builds a list of values, shuffled by default, and starts on a random
 * one; once activated, it turns an animated wheel that advances to the next value each time the
 * wheel returns to frame 0. After a full-speed stretch it slows step by step and stops on frame 0.
 * It then shakes the screen, plays a sound chosen by whether the value is 0, flashes and waits
 * briefly. Callers run update and draw on every update, call activate to start, poll getDone and
 * then read getResult.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace EverCrawl
{
    public class Spinner
    {
        AniSprite spinner;
        AniSprite swipe;
        Texture2D numberSprites;

        List<int> numbers;

        /// <summary>
        /// Index into numbers of the value shown and returned; next is the index after it, wrapping
        /// to 0.
        /// </summary>
        int current;
        int next;
        /// <summary>
        /// done is set when the wheel stops; flash stays set while the stop animation plays.
        /// </summary>
        bool done;
        bool active;
        bool flash;

        /// <summary>
        /// Updates left to wait after the flash before getDone reports true.
        /// </summary>
        int resultDelay;

        /// <summary>
        /// Animation speed handed to UpdateFrame: 14 at first and lowered by 1 per deceleration
        /// step; the wheel stops once it reaches 1.
        /// </summary>
        int speed;

        bool decelerating;
        /// <summary>
        /// First counts down the full-speed stretch by one per update, then is reset to 1 and
        /// drained by deceleration for each speed step.
        /// </summary>
        float decelerateCounter;
        float deceleration;
        /// <summary>
        /// Set when the wheel shows frame 1 and cleared when it returns to frame 0, so each return
        /// counts as exactly one notch.
        /// </summary>
        bool check;

        Player pl;

        Game1 game;

        /// <summary>
        /// min and max give an inclusive range, e.g. 0 and 5 give six values, unless preset
        /// supplies the list. At least one value is needed, since current indexes the list.
        /// </summary>
        public Spinner(Game1 game, Player pl, int min, int max,  List<int> preset = null, bool shuffle = true)
        {
            this.game = game;

            this.pl = pl;

            done = false;
            active = false;
            flash = false;

            this.current = 0;

            this.resultDelay = 0;

            this.decelerating = false;

            this.speed = 14;

            // rand.Next(80, 100) yields 80 to 99, so the wheel runs at full speed for about 80 to
            // 100 updates.
            this.decelerateCounter = game.utils.rand.Next(80, 100);

            deceleration = 0.2f;

            if(preset == null)
            {
                numbers = new List<int>();

                for(int i= min; i<= max; i++)
                {
                    numbers.Add(i);
                }
            }
            else
            {
                this.numbers = preset;
            }

            if (shuffle)
            {
                this.numbers = game.utils.Shuffle(numbers);
            }

            this.current = game.utils.rand.Next(0, this.numbers.Count);

            // next must be set before the first draw, which reads numbers[next] while the wheel
            // rolls.
            setNext();

            spinner = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SPINNER"));
            numberSprites = game.utils.spriteManager.getTexture("SPINNER_NUMBERS");
            swipe = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SWIPE_DOWN"));
            swipe.setLoopDelay(20);
            spinner.setSameHeight(false);
        }

        public void update(float elapsed)
        {
            if (!done && active)
            {
                // Once deceleration starts, each speed step drains 1 by 0.2 per update, taking
                // about five updates, so falling from 14 to 1 takes roughly 65 to 80 updates.
                if (speed >1)
                {
                    spinner.UpdateFrame(elapsed, true, 2, speed);

                    if (!decelerating)
                    {
                        if(decelerateCounter <= 0)
                        {
                            decelerating = true;
                            decelerateCounter = 1;
                        }
                        else
                        {
                            decelerateCounter -= 1.0f;
                        }
                    }
                    else
                    {
                        if (decelerateCounter <= 0)
                        {
                            speed -= 1;
                            decelerateCounter = 1;
                        }
                        else
                        {
                            decelerateCounter -= deceleration;
                        }
                    }
                }
                else
                {
                    // At speed 1 the wheel keeps turning until it is back on frame 0, so it stops
                    // with a whole value showing.
                    if (spinner.getFrame() != 0)
                    {
                        spinner.UpdateFrame(elapsed, true, 2, speed);

                    }
                    else
                    {
                        game.utils.screenshake = 5;
                        done = true;
                        flash = true;
                        spinner.Reset();

                        // A result of 0 gets the losing sound; any other value gets the winning
                        // one.
                        if(numbers[current] == 0)
                        {
                            game.utils.snd.playSnd("spin_bad");
                        }
                        else
                        {
                            game.utils.snd.playSnd("spin_good");
                        }
                    }
                }

                // The notch sound plays on both half-turns. current advances only on the return to
                // frame 0, which is also when draw stops rolling the numbers.
                if(spinner.getFrame() == 1 && !check)
                {
                    check = true;
                    game.utils.snd.playSnd("spin_notch", "REPLACE");
                }
                else
                {
                    if(spinner.getFrame() == 0 && check)
                    {
                        check = false;
                        this.moveCurrent();
                        game.utils.snd.playSnd("spin_notch", "REPLACE");
                    }
                }
            }
            else
            {

                // While inactive, only the swipe animation runs. After the stop, the flash plays
                // once and then a 40-update delay runs before getDone turns true.
                if (!active)
                {
                    swipe.UpdateFrame(elapsed, true, 10, 16);
                }
                else
                {
                    if (flash)
                    {
                        spinner.UpdateFrame(elapsed, false, 4, 12);

                        if(spinner.getDone()){
                            spinner.Reset();
                            this.flash = false;
                            resultDelay = 40;
                        }
                    }
                    else
                    {
                        if(resultDelay > 0)
                        {
                            resultDelay -= 1;
                        }
                    }
                }

            }
        }

        public void draw(SpriteBatch batch)
        {

            if (!active)
            {
                swipe.DrawFrame(batch, new Vector2(120, 243), 0f, 15, 60);
            }

            // The flash frame is drawn 3 pixels further up and left than the normal frame, which
            // keeps the frame centred as its size grows by 6 (39 to 45, 67 to 73).
            if (!flash)
            {
                spinner.DrawFrame(batch, new Vector2(71, 239), 0.05f, 39, 67, 255, 0);
            }
            else
            {
                spinner.DrawFrame(batch, new Vector2(68, 236), 0.05f, 45, 73, 255, 67);
            }

            // Each value v is a 23 by 51 cell at x = v × 23 on the number sheet, e.g. 3 at x 69.
            // Row 0 shows a still value; while rolling, the next value comes from the row at y 51
            // and the current one from the row at y 102.
            if(spinner.getFrame() == 0 || done)
            {
                batch.Draw(numberSprites, new Vector2(79, 247), new Rectangle(numbers[current] * 23, 0, 23, 51), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.04f);
            }
            else
            {
                batch.Draw(numberSprites, new Vector2(79, 247), new Rectangle(numbers[next]*23, 51, 23, 51), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.04f);
                batch.Draw(numberSprites, new Vector2(79, 247), new Rectangle(numbers[current] * 23, 102, 23, 51), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.04f);
            }
        }

        public void activate()
        {
            this.active = true;
        }

        public bool getActive()
        {
            return this.active;
        }

        /// <summary>
        /// True only after the stop, the end of the flash and the 40-update delay.
        /// </summary>
        public bool getDone()
        {
            if(done == true && !flash && resultDelay <= 0)
            {
                return true;
            }

            return false;
        }

        public int getResult()
        {
            return numbers[current];
        }

        /// <summary>
        /// Wraps past the end of the list, e.g. with six values, current 5 gives next 0.
        /// </summary>
        public void setNext()
        {

            if(current+1 >= this.numbers.Count)
            {
                this.next = 0;
            }
            else
            {
                this.next = this.current + 1;
            }

        }

        /// <summary>
        /// Advances current with the same wrap and refreshes next, so the rolling draw stays one
        /// value ahead.
        /// </summary>
        public void moveCurrent()
        {
            if(current+1 >= this.numbers.Count)
            {
                this.current = 0;
            }
            else
            {
                this.current += 1;
            }

            setNext();
        }
    }
}
