/*
 * A timing meter with three phases, which update runs in order. While idle, it plays a swipe hint
 * and waits until the BAR input is held and checkDrag("BAR", 30, 'S') succeeds. While active, a
 * marker sweeps back and forth until BAR is released. Then a one-shot flash plays, and when it
 * finishes getDone becomes true. getResult turns the stopped marker position into a score from 0
 * to 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public class Bar
    {
        AniSprite swipe, flash;
        Texture2D spr;
        /// <summary>
        /// current is the marker offset in pixels, drawn at x 19 + current over the 142-pixel bar;
        /// it moves speed pixels per update call, not per second.
        /// </summary>
        int current, max = 137, speed = 4;
        bool active, done, flashing, increase;
        Player pl;
        Game1 game;

        public Bar(Game1 game, Player pl)
        {
            this.game = game;
            this.pl = pl;
            active = false;
            current = 0;
            flashing = false;
            increase = true;
            spr = game.utils.spriteManager.getTexture("BAR");
            swipe = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("SWIPE_DOWN"));
            swipe.setLoopDelay(20);
            flash = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("BAR"));
            flash.setSameHeight(false);
        }

        public void update(float elapsed)
        {

            if(active == true && flashing == false)
            {
                // Example: from 136, a step of 4 would pass 137, so current is clamped to 137 and
                // the direction flips; on the way down it is clamped to 0 in the same way.
                if (increase == true)
                {
                    if (current + speed > max)
                    {
                        current = max;
                    }
                    else
                    {
                        current += speed;
                    }

                    if(current == max)
                    {
                        increase = false;
                    }
                }
                else
                {
                    if (current - speed < 0)
                    {
                        current = 0;
                    }
                    else
                    {
                        current -= speed;
                    }

                    if (current == 0)
                    {
                        increase = true;
                    }
                }

                // Releasing leaves the marker where it is; from the next call on, update takes the
                // flashing branch.
                if (game.utils.input.checkReleased("BAR"))
                {
                    game.utils.snd.playSnd("meter_release");
                    flashing = true;
                }

                
            }
            else if(active == true && done == false)
            {
                // The flash plays once, 5 frames at 12 per second without looping. getDone reports
                // true once its last frame has had its full time.
                flash.UpdateFrame(elapsed, false, 5, 12);
                if(flash.getDone() == true)
                {
                    done = true;
                }
            }
            else
            {
                game.utils.input.checkInput("BAR", true);

                if (game.utils.input.checkHeld("BAR") && game.utils.input.checkDrag("BAR", 30, 'S'))
                {
                    activate();
                }
                swipe.UpdateFrame(elapsed, true, 10, 16);
            }
        }

        public void draw(SpriteBatch batch)
        {
            if(active == false)
            {
                if (game.utils.input.getDragLocation("BAR") != null)
                {
                    // While the drag is in progress, the handle follows the drag's y position at a
                    // fixed x.
                    batch.Draw(spr, new Vector2(78, game.utils.input.getDragLocation("BAR").Value.Y), new Rectangle(1, 25, 24, 24), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.05f);
                }
                else
                {
                    swipe.DrawFrame(batch, new Vector2(120, 243), 0f, 15, 60);
                    batch.Draw(spr, new Vector2(78, 233), new Rectangle(1, 25, 24, 24), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.05f);
                }

                batch.Draw(spr, new Vector2(85, 302), new Rectangle(26, 25, 10, 10), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.05f);
                return;
            }

            if(flashing == true)
            {
                // flash uses setSameHeight(false), so row 49 is a pixel offset: each 5×20 frame is
                // taken from (5 × frame, 49).
                flash.DrawFrame(batch, new Vector2(19 + current, 267), 0.03f, 5, 20, 255, 49);
            }

            batch.Draw(spr, new Vector2(19 + current, 271), new Rectangle(0, 12, 5, 12), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.04f);
            batch.Draw(spr, new Vector2(19, 271), new Rectangle(0, 0, 142, 12), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.05f);
            batch.Draw(spr, new Vector2(82, 299), new Rectangle(36, 25, 16, 16), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.05f);
        }

        public void activate()
        {
            active = true;
            game.utils.snd.playSnd("meter_draw");
        }
        
        public bool getActive()
        {
            return active;
        }
        public bool getDone()
        {
            return done;
        }
        /// <summary>
        /// The bands are nearly symmetric around the bar's middle. 66–71 gives 3, 56–65 and 72–81
        /// give 2, 14–55 and 82–123 give 1, and anything else gives 0. Example: current 68 returns
        /// 3 and 100 returns 1.
        /// </summary>
        public int getResult()
        {
            if(current < 14)
            {
                return 0;
            }
            else if(current < 56)
            {
                return 1;
            }
            else if(current < 66)
            {
                return 2;
            }
            else if(current < 72)
            {
                return 3;
            }
            else if(current < 82)
            {
                return 2;
            }
            else if(current < 124)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        
    }
}
