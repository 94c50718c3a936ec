/*
 * An invisible tile entity that changes the background music when trigger is called. Track -1
 * fades the music out, and any other value starts that track through the sound manager. It draws
 * nothing, ignores damage, and its trash does not remove it from the tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public class MusicTrigger : Entity
    {
        private Tile parent;
        private Vector2 pos;
        private Game1 game;
        private int track;

        public MusicTrigger(Tile parent, Game1 game, int track)
        {
            this.game = game;
            this.parent = parent;
            this.pos = parent.getPos();
            this.track = track;
        }

        public void update(float elapsed)
        {

        }

        public void draw(SpriteBatch batch)
        {

        }

        public Vector2 getPos()
        {
            return pos;
        }

        public bool damage(int damage, bool critical, Player pl = null)
        {
            return false;
        }

        public void trash()
        {

        }

        public void jump()
        {

        }

        public void trigger()
        {
            if(track == -1)
            {
                game.utils.snd.musicFadeOut();
            }
            else
            {
                game.utils.snd.triggerBGM(game.utils.snd.getTrack(track), true);
            }
        }

        public void setTile(Tile t)
        {
            this.parent = t;
            // pos is refreshed from the new tile here, so getPos stays in step after a move.
            this.pos = t.getPos();
            t.addEntity(this);
        }
    }
}
