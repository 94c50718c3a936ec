/*
 * A tappable alert icon placed at a random screen position; it animates and expires after a short
 * time. update accumulates elapsed time, advances a two-frame loop and reports a tap inside the
 * 42×42 area where the icon is drawn. Expiry is reported separately through isExpired.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl {
    public class AlertButton
    {
        public Vector2 pos;
        public AniSprite spr;
        float start;
        int decay;
        bool expired;
        Game1 game;

        public AlertButton(Game1 game)
        {
            this.game = game;
            spr = new AniSprite(Vector2.Zero, game.utils.spriteManager.getTexture("ALERTICON"));
            pos = new Vector2(game.utils.rand.Next(12, 126), game.utils.rand.Next(32, 183));
            start = 0;
            decay = 1;
        }
        public bool update(float elapsed)
        {
            start += elapsed;
            // The button expires once summed elapsed time reaches decay (1). update still returns
            // true for a tap after expiry, so callers must check isExpired themselves.
            if(start >= decay)
            {
                expired = true;
            }
            spr.UpdateFrame(elapsed, true, 2, 10);

            if(game.utils.input.checkInput(new Rectangle((int)pos.X, (int)pos.Y, 42, 42)))
            {
                return true;
            }
            return false;
        }
        public void draw(SpriteBatch batch)
        {
            spr.DrawFrame(batch, pos, 0, 42, 42);
        }
        public bool isExpired()
        {
            return expired;
        }
    }
}
