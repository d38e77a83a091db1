using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace XUL
{
    /// <summary>
    /// This object draws XUL widgets on the screen, maintains all heap data needed by XUL and draws all the boxes under
    /// the focus of the Renderer.
    /// </summary>
    public class BoxRenderer
    {
        public Texture2D SingleColor;
        public SpriteFont Font;
        public SpriteBatch SpriteBatch;
        public Vector2 CurrentWindowPosition;
        public float FontHeight = 56f;
        public Rectangle Rectangle;
        public GraphicsDevice GraphicsDevice;

        public BoxRenderer(GraphicsDevice GraphicsDevice)
        {
            this.GraphicsDevice = GraphicsDevice;
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            // A single white pixel, tinted when drawn to get a solid color box.
            int width = 1;
            int height = 1;
            SingleColor = new Texture2D(GraphicsDevice, width, height, false, SurfaceFormat.Color);
                 
            Color[] Pixels = new Color[width * height];
            Pixels[0] = Color.White;
            SingleColor.SetData(Pixels);
        }

        public void ClearScreen(Color Color)
        {
            GraphicsDevice.Clear(Color);
        }

        public void LoadContent(ContentManager Content)
        {
            Font = Content.Load<SpriteFont>("XUL//Font1");
            // FontHeight is 86% of the measured height of "_", so a glyph 50 units tall gives 43.
            // The default of 56 applies only until this runs.
            FontHeight = Font.MeasureString("_").Y * 0.86f;
        }

        public void Begin()
        {
            // Immediate mode sends each Draw as it is issued, so sampler state set between draws
            // (as image widgets do for tiling) applies to that draw alone.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
        }

        public void End()
        {
            SpriteBatch.End();
        }
    }        
}
