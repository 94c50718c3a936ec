/*
 * Holds one text string and draws it through a SpriteBatch with a given SpriteFont, in white at
 * scale 1. The position's X and Y are cut to whole pixels before drawing. Callers replace the text
 * with setTxt or append to it with addTxt, then draw it as one block or as separate lines centred
 * on a point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EverCrawl
{
    public class Font
    {
        private string txt;
       
        public Font()
        {
            txt = "";
        }

        public void Draw(SpriteBatch batch, Vector2 pos, SpriteFont font)
        {
            Draw(batch, pos, font, 0);
        }

        public void Draw(SpriteBatch batch, Vector2 pos, SpriteFont font, float depth)
        {
            string draw = txt;
            batch.DrawString(font, draw, new Vector2((int)pos.X, (int)pos.Y), Color.White, 0, new Vector2(0, 0), 1, 0, depth);
        }

        public void DrawMultilineCentered(SpriteBatch batch, Vector2 pos, SpriteFont font, float depth)
        {
            string[] lines = txt.Split("\n");
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];     
                // Line i is centred by subtracting half its measured width from the truncated X,
                // and lowered by i times its own measured height. For example, a 40-pixel-wide
                // line at X 100 starts at X 80.
                batch.DrawString(font, line, new Vector2((int)pos.X - (font.MeasureString(line).X/2), (int)pos.Y + (font.MeasureString(line).Y*i))
                    , Color.White, 0, new Vector2(0, 0), 1, 0, depth);
            }
        }

        public Vector2 getTxtMeasure(SpriteFont font)
        {
            return font.MeasureString(txt);
        }

        public void setTxt(string txt)
        {
            this.txt = txt;
        }

        public void addTxt(string txt)
        {
            this.txt = this.txt + txt;
        }
    }
}
