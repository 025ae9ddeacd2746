// Stand-in for the VBXSE sprite engine, which no registry serves. It holds only the members the
// game calls, written from its callers, and draws for real with MonoGame's SpriteBatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VBXSE
{
    public static class SpriteEngine
    {
        public static GraphicsDeviceManager graphics;
        /// <summary>Every picture under Content/Graphics, keyed by its bare file name.</summary>
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        /// <summary>Shifts the whole layout sideways, in layout pixels (16:9 uses -133).</summary>
        public static float cameraOffsetX = 0;
        /// <summary>Kept as the game sets it: this stand-in draws each text where it was created.</summary>
        public static bool unlockGTextPositions = false;

        private static Game game;
        private static int layoutHeight;
        private static SpriteBatch batch;
        private static SpriteFont font;
        private static List<GObject> objects = new List<GObject>();

        /// <summary>Must run in the game's constructor: it creates the GraphicsDeviceManager.</summary>
        public static void Initialize(Game game, int width, int height)
        {
            SpriteEngine.game = game;
            layoutHeight = height;
            graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }

        public static void LoadContent()
        {
            batch = new SpriteBatch(game.GraphicsDevice);
            string folder = Path.Combine(AppContext.BaseDirectory, game.Content.RootDirectory, "Graphics");
            foreach (string file in Directory.GetFiles(folder))
                textures[Path.GetFileNameWithoutExtension(file)] = Texture2D.FromFile(game.GraphicsDevice, file);
            font = game.Content.Load<SpriteFont>("Font");
        }

        public static void Update(GameTime gameTime)
        {
            // Nothing moves by itself: the game places every object.
        }

        /// <summary>The layout is scaled to the back buffer's height; a lower depth is drawn in front.</summary>
        public static void Draw(GameTime gameTime)
        {
            float scale = game.GraphicsDevice.PresentationParameters.BackBufferHeight / (float)layoutHeight;
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null, null,
                Matrix.CreateTranslation(-cameraOffsetX, 0, 0) * Matrix.CreateScale(scale));
            foreach (GObject obj in objects.Where(o => o.enabled).OrderByDescending(o => o.depth))
                obj.Draw(batch, font);
            batch.End();
        }

        public static Sprite CreateSprite(string texture)
        {
            return CreateSprite(texture, Vector2.Zero);
        }

        public static Sprite CreateSprite(string texture, Vector2 position)
        {
            Sprite sprite = new Sprite(textures[texture], position);
            objects.Add(sprite);
            return sprite;
        }

        public static GText CreateGText(string text, int x, int y)
        {
            GText gText = new GText(text, x, y);
            objects.Add(gText);
            return gText;
        }

        public static void EraseGObject(GObject obj)
        {
            objects.Remove(obj);
        }

        public static void ToggleFullscreen()
        {
            graphics.IsFullScreen = !graphics.IsFullScreen;
            graphics.ApplyChanges();
        }

        /// <summary>The caller applies the change with graphics.ApplyChanges().</summary>
        public static void ChangeResolution(int width, int height)
        {
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
        }
    }
}
