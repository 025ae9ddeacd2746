// Stand-in for the VBXSE sprite engine's drawable objects: only the members the game calls.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public abstract class GObject
    {
        /// <summary>A lower depth is drawn in front.</summary>
        public float depth = 0;
        public bool enabled = true;

        internal abstract void Draw(SpriteBatch batch, SpriteFont font);
    }

    public class Sprite : GObject
    {
        public Vector2 position;
        private Texture2D texture;

        internal Sprite(Texture2D texture, Vector2 position)
        {
            this.texture = texture;
            this.position = position;
        }

        public void SetX(float x) { position.X = x; }
        public void SetY(float y) { position.Y = y; }
        public void SetPosition(float x, float y) { position = new Vector2(x, y); }

        internal override void Draw(SpriteBatch batch, SpriteFont font)
        {
            batch.Draw(texture, position, Color.White);
        }
    }

    public class GText : GObject
    {
        public string text;
        public Color color = Color.White;
        private Vector2 position;

        internal GText(string text, int x, int y)
        {
            this.text = text;
            position = new Vector2(x, y);
        }

        internal override void Draw(SpriteBatch batch, SpriteFont font)
        {
            batch.DrawString(font, text, position, color);
        }
    }
}
