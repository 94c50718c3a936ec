/*
 * Turns raw touch-panel input into named on-screen button checks: taps, holds, downward swipes,
 * directional drags and drag positions. createTouchButtons must run before any check that takes a
 * name, because the dictionary lookups throw for unknown keys. It maps each button's game-unit
 * rectangle to screen pixels using the game's scale and draw offsets. updateState takes the touch
 * snapshot that every check in a frame reads. Tap and hold checks set a per-button triggered latch
 * and record the touch id and position. releaseButtons clears a latch once its touch is released
 * or gone, and trashButtons sets every latch. The latch is what stops one press from firing a tap
 * more than once, and it is also what checkHeld, checkReleased, checkDrag and getDragLocation rely
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;

namespace EverCrawl
{
    public class InputManager
    {
        /// <summary>
        /// This class manages touch controls and contains a collection of TouchButton that represent tappable areas on the touch screen
        /// </summary>
        private class TouchButton
        {
            string ID;
            /// <summary>
            /// Hit area in screen pixels, fixed when the button is created.
            /// </summary>
            Rectangle button;

            /// <summary>
            /// Screen position and touch id of the touch that last triggered this button. checkDrag
            /// measures from this origin, and getDragLocation follows this id.
            /// </summary>
            public Vector2 triggerOrigin;
            public int touchLocationID;

            /// <summary>
            /// Latch: while true, tap-mode checkInput returns false and checkHeld returns true.
            /// </summary>
            bool triggered;

            public TouchButton(string ID, Rectangle button)
            {
                this.ID = ID;
                this.button = button;
                triggered = false;
            }

            /// <summary>
            /// Sets the latch but keeps the previous origin and touch id. trashButtons uses this
            /// overload.
            /// </summary>
            public void trigger()
            {
                triggered = true;
            }

            public void trigger(Vector2 origin, int touchLocationID)
            {
                triggered = true;
                triggerOrigin = origin;
                this.touchLocationID = touchLocationID;
            }

            public bool getTriggered()
            {
                return triggered;
            }

            public void release()
            {
                triggered = false;
            }

            public bool test(Vector2 testLocation)
            {
                // The position is truncated to whole pixels. Rectangle.Contains includes the left
                // and top edges but not the right and bottom. For a button at X=10 with width 5, x
                // values 10 through 14 hit it.
                if (button.Contains(new Point((int)testLocation.X, (int)testLocation.Y)))
                    return true;

                return false;
            }
        }

        Dictionary<string, TouchButton> buttons;
        /// <summary>
        /// Snapshot from the last updateState. Every check except releaseButtons reads this, so all
        /// checks in a frame see the same touches.
        /// </summary>
        TouchCollection tc;

        Vector2 swipeOrigin;

        /// <summary>
        /// The id of the touch being tracked as a possible swipe, or -1 when none is tracked.
        /// </summary>
        int swipeID;

        Game1 game;

        public InputManager(Game1 game)
        {
            this.game = game;

            TouchPanelCapabilities touchCap = TouchPanel.GetCapabilities();

            bool touchAvailable = touchCap.IsConnected;

            buttons = new Dictionary<string, TouchButton>();
            // Starts with an empty button set; nothing can be looked up by name until
            // createTouchButtons runs.
            tc = TouchPanel.GetState();

            swipeID = -1;
        }

        /// <summary>
        /// In tap mode (hold false), a latched button returns false at once, so a press fires only
        /// once until releaseButtons clears the latch. Only a touch in the Pressed state counts. In
        /// hold mode the latch is ignored, and a touch in the Pressed or Moved state inside the
        /// button returns true every frame. Both modes latch the button and record that touch for
        /// later drag checks.
        /// </summary>
        public bool checkInput(string button, bool hold = false)
        {
            if (buttons[button].getTriggered() && !hold)
                return false;

            else
            {
                foreach (TouchLocation tl in tc)
                {
                    if (buttons[button].test(tl.Position))
                    {
                        if (hold)
                        {
                            if ((tl.State == TouchLocationState.Moved || tl.State == TouchLocationState.Pressed))
                            {
                                buttons[button].trigger(tl.Position, tl.Id);
                                return true;
                            }
                        }
                        else
                        {
                            if (tl.State == TouchLocationState.Pressed && tl.State != TouchLocationState.Moved)
                            {
                                buttons[button].trigger(tl.Position, tl.Id);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool checkInput(Rectangle tempButton)
        {
            // Takes a rectangle in game units and converts it to screen pixels. With scale 4 and
            // offsets 8 and 0, the rectangle (10,20,5,5) becomes (48,80,20,20). This overload does
            // not latch, so it returns true on every frame while a touch is Pressed or Moved
            // inside it.
            Rectangle button = new Rectangle(tempButton.X * game.utils.scale + game.utils.gameDrawOffsetX, tempButton.Y * game.utils.scale + game.utils.gameDrawOffsetY, tempButton.Width * game.utils.scale, tempButton.Height * game.utils.scale);
            foreach (TouchLocation tl in tc)
            {
                if (button.Contains(new Point((int)tl.Position.X, (int)tl.Position.Y)))
                    if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
                        return true;
            }

            return false;
        }

        public bool checkSwipe(string button, float tolerance)
        {
            foreach (TouchLocation tl in tc)
            {
                // With no swipe tracked, the first touch found inside the button starts tracking.
                // The loop then stops, so this call does not see the release.
                if (swipeID == -1)
                {
                    if (buttons[button].test(tl.Position))
                    {
                        swipeOrigin = tl.Position;
                        swipeID = tl.Id;
                        break;
                    }
                }
                else if (tl.Id == swipeID)
                {
                    if (tl.State == TouchLocationState.Released)
                    {
                        Vector2 vec = tl.Position - swipeOrigin;
                        // The squared distance is compared with tolerance, so tolerance is in
                        // squared pixels: a tolerance of 100 needs a 10-pixel movement.
                        float length = vec.LengthSquared();

                        // Tracking is cleared on release whether or not the swipe was long enough,
                        // so each touch gets one chance.
                        swipeID = -1;
                        swipeOrigin = Vector2.Zero;

                        if (length >= tolerance)
                        {
                            // Only a downward swipe (positive Y on screen) returns true.
                            if (vec.Y > 0)
                                return true;
                            else
                                return false;

                        }
                    }
                }
            }
            return false;
        }

        public bool checkDrag(String button, float tolerance, char dir)
        {
            // Depends on a touch id and origin recorded by a previous triggering checkInput call
            // for this button.
            TouchButton buttonToCheck = buttons[button];

            foreach (TouchLocation tl in tc)
            {
                if (tl.Id == buttonToCheck.touchLocationID)
                {
                    Vector2 vec = tl.Position - buttonToCheck.triggerOrigin;
                    float length = vec.LengthSquared();
                    // Tolerance is in game units, scaled to pixels and truncated. With scale 3, a
                    // tolerance of 5.5 gives 16, so 'S' needs the touch to be more than 16 pixels
                    // below its origin. The other directions return true for any movement in their
                    // direction.
                    int tol = (int)(tolerance * game.utils.scale);

                    // Also cancels any swipe being tracked by checkSwipe.
                    swipeID = -1;
                    swipeOrigin = Vector2.Zero;

                    if (dir == 'S')
                    {
                        if (vec.Y > tol)
                            return true;
                        else
                            return false;
                    }
                    else if (dir == 'N')
                    {
                        if (vec.Y < 0)
                            return true;
                        else
                            return false;
                    }
                    else if (dir == 'E')
                    {
                        if (vec.X > 0)
                            return true;
                        else
                            return false;
                    }
                    else if (dir == 'W')
                    {
                        if (vec.X < 0)
                            return true;
                        else
                            return false;
                    }
                }
            }
            // Also returned for a direction other than 'S', 'N', 'E' or 'W', and when the recorded
            // touch is not in the snapshot.
            return false;
        }

        public Vector2? getDragLocation(string button) //this function should be implmented one step after the drag is checked to be true
        {
            TouchButton buttonToCheck = buttons[button];
            foreach (TouchLocation tl in tc)
            {
                if (tl.Id == buttonToCheck.touchLocationID)
                {
                    // The inverse of the button mapping: subtract the draw offset, then divide by
                    // the scale. With scale 4 and offset 8, a touch at x=48 gives 10. Returns null
                    // when the recorded touch is not in the snapshot.
                    return (new Vector2((tl.Position.X - game.utils.gameDrawOffsetX) / game.utils.scale, (tl.Position.Y - game.utils.gameDrawOffsetY) / game.utils.scale));
                }
            }
            return null;
        }

        /// <summary>
        /// Reads only the latch, so it stays true until releaseButtons clears it, even after the
        /// finger lifts.
        /// </summary>
        public bool checkHeld(string button)
        {
            if (buttons[button].getTriggered())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The exact opposite of checkHeld.
        /// </summary>
        public bool checkReleased(string button)
        {
            if (buttons[button].getTriggered())
            {
                return false;
            }
            return true;
        }

        public void updateState()
        {
            tc = TouchPanel.GetState();
        }
        
        /// <summary>
        /// Reads a fresh touch state instead of tc. A latched button stays latched while some
        /// touch, either the recorded id or any touch inside its area, is still down. It is
        /// released when such a touch is in the Released state, or when no such touch exists at
        /// all. This means a button latched by trashButtons with no finger on it is cleared on the
        /// next call.
        /// </summary>
        public void releaseButtons()
        {
            foreach(KeyValuePair<string,TouchButton> touchButton in buttons)
            {
                if(touchButton.Value.getTriggered())
                {
                    bool status = false;

                    TouchCollection freshTouches = TouchPanel.GetState();

                    foreach (TouchLocation tl in freshTouches)
                    {
                        if(touchButton.Value.touchLocationID == tl.Id)
                        {
                            status = true;
                            if (tl.State == TouchLocationState.Released)
                            {
                                touchButton.Value.release();
                            }
                        }
                        else if (touchButton.Value.test(tl.Position))
                        {
                            status = true;
                            if (tl.State == TouchLocationState.Released)
                            {
                                touchButton.Value.release();
                            }
                        }
                    }

                    if (!status)
                    {
                        touchButton.Value.release();
                    }
                }
            }
        }

        /// <summary>
        /// Latches every button, so no tap registers until each button has been released through
        /// releaseButtons.
        /// </summary>
        public void trashButtons()
        {
            foreach(KeyValuePair<string, TouchButton> touchButton in buttons)
            {
                touchButton.Value.trigger();
            }
        }

        public void createTouchButtons()
        {
            // Clearing first lets the buttons be rebuilt, for example after the scale or offsets
            // change, without Add throwing on duplicate keys.
            buttons.Clear();

            // Coordinates are in game units, mapped as value times scale plus draw offset. With
            // scale 3 and offsets 0 and 20, SKILL becomes x 57, y 728, width 126, height 66.
            buttons.Add("SKILL", new TouchButton("SKILL", new Rectangle(19 * game.utils.scale + game.utils.gameDrawOffsetX, 236 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 22 * game.utils.scale)));
            buttons.Add("PICKUP", new TouchButton("PICKUP", new Rectangle(119 * game.utils.scale + game.utils.gameDrawOffsetX, 236 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 22 * game.utils.scale)));
            buttons.Add("ITEM", new TouchButton("ITEM", new Rectangle(124 * game.utils.scale + game.utils.gameDrawOffsetX, 4 * game.utils.scale + game.utils.gameDrawOffsetY, 22 * game.utils.scale, 22 * game.utils.scale)));

            buttons.Add("MOVEUP", new TouchButton("MOVEUP", new Rectangle(69 * game.utils.scale + game.utils.gameDrawOffsetX, 268 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            buttons.Add("MOVELEFT", new TouchButton("MOVELEFT", new Rectangle(19 * game.utils.scale + game.utils.gameDrawOffsetX, 268 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            buttons.Add("MOVERIGHT", new TouchButton("MOVERIGHT", new Rectangle(119 * game.utils.scale + game.utils.gameDrawOffsetX, 268 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            // ATTACK has the same area as MOVEUP, so a touch there can satisfy either name.
            buttons.Add("ATTACK", new TouchButton("ATTACK", new Rectangle(69 * game.utils.scale + game.utils.gameDrawOffsetX, 268 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));

            buttons.Add("PAUSE", new TouchButton("PAUSE", new Rectangle(153 * game.utils.scale + game.utils.gameDrawOffsetX, 6 * game.utils.scale + game.utils.gameDrawOffsetY, 18 * game.utils.scale, 18 * game.utils.scale)));
            buttons.Add("NAV_UP", new TouchButton("NAV_UP", new Rectangle(24 * game.utils.scale + game.utils.gameDrawOffsetX, 236 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 33 * game.utils.scale)));
            buttons.Add("NAV_DOWN", new TouchButton("NAV_DOWN", new Rectangle(24 * game.utils.scale + game.utils.gameDrawOffsetX, 277 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 33 * game.utils.scale)));
            buttons.Add("NAV_OK", new TouchButton("NAV_OK", new Rectangle(101 * game.utils.scale + game.utils.gameDrawOffsetX, 253 * game.utils.scale + game.utils.gameDrawOffsetY, 55 * game.utils.scale, 42 * game.utils.scale)));

            buttons.Add("RESTART", new TouchButton("RESTART", new Rectangle(34 * game.utils.scale + game.utils.gameDrawOffsetX, 252 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            buttons.Add("EXIT", new TouchButton("EXIT", new Rectangle(104 * game.utils.scale + game.utils.gameDrawOffsetX, 252 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));

            buttons.Add("RESTARTB", new TouchButton("RESTARTB", new Rectangle(19 * game.utils.scale + game.utils.gameDrawOffsetX, 252 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            buttons.Add("EXITB", new TouchButton("EXITB", new Rectangle(69 * game.utils.scale + game.utils.gameDrawOffsetX, 252 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));
            buttons.Add("ADRES", new TouchButton("ADRES", new Rectangle(119 * game.utils.scale + game.utils.gameDrawOffsetX, 252 * game.utils.scale + game.utils.gameDrawOffsetY, 42 * game.utils.scale, 42 * game.utils.scale)));

            // Covers the whole device in raw pixels, with no scale or offset applied.
            buttons.Add("ANYWHERE", new TouchButton("ANYWHERE", new Rectangle(0, 0, (int)game.utils.deviceDimensions.X, (int)game.utils.deviceDimensions.Y)));

            buttons.Add("CLASS_UNLOCK", new TouchButton("CLASS_UNLOCK", new Rectangle(68 * game.utils.scale + game.utils.gameDrawOffsetX, 50 * game.utils.scale + game.utils.gameDrawOffsetY, 44 * game.utils.scale, 14 * game.utils.scale)));
            // Placed 4 units from the left and at 204 units down, which is 224 minus 20.
            buttons.Add("NAV_BACK", new TouchButton("NAV_BACK", new Rectangle(0 + 4 * game.utils.scale + game.utils.gameDrawOffsetX
                , (224 - 20) * game.utils.scale + game.utils.gameDrawOffsetY, 29 * game.utils.scale, 18 * game.utils.scale)));

            buttons.Add("SPINNER", new TouchButton("SPINNER", new Rectangle(71 * game.utils.scale + game.utils.gameDrawOffsetX, 239 * game.utils.scale + game.utils.gameDrawOffsetY, 39 * game.utils.scale, 67 * game.utils.scale)));

            buttons.Add("BAR", new TouchButton("BAR", new Rectangle(78 * game.utils.scale + game.utils.gameDrawOffsetX, 234 * game.utils.scale + game.utils.gameDrawOffsetY, 24 * game.utils.scale, 24 * game.utils.scale)));
        }
    }
}
