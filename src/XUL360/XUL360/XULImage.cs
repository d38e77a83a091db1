/*
 * Image widgets for the XUL tree. XULImageWidget takes its texture name, tint and tiling from XML
 * attributes, loads the texture through the content pipeline, and draws it tiled over its
 * rectangle before drawing its children. XULAnyImageWidget loads the same name from title storage
 * as a raw image file instead. XULHighlightImageWidget tints itself light gray and turns white
 * while the pointer is over it.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace XUL
{
    public class XULImageWidget : XULWidget
    {
        public Texture2D Texture;
        private float Scale;

        /// <summary>
        /// Colour channels must be integers from 0 to 255; other values throw and end the layout
        /// load. Repeat values multiply the texture size used as the source rectangle.
        /// </summary>
        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "src")
            {
                ImageName = Value;
                return true;
            }
            if (Name == "repeatx")
            {
                Repeat.X = ToSingle(Value);
                return true;
            }
            if (Name == "repeaty")
            {
                Repeat.Y = ToSingle(Value);
                return true;
            }
            if (Name == "repeat")
            {
                Repeat.X = ToSingle(Value);
                Repeat.Y = Repeat.X;
                return true;
            }
            if (Name == "r")
            {
                Color.R = ToByte(Value);
                return true;
            }
            if (Name == "g")
            {
                Color.G = ToByte(Value);
                return true;
            }
            if (Name == "b")
            {
                Color.B = ToByte(Value);
                return true;
            }
            if (Name == "rgb")
            {
                byte RGB = ToByte(Value);
                Color.R = RGB;
                Color.G = RGB;
                Color.B = RGB;
                return true;
            }
            if (Name == "a")
            {
                Color.A = Convert.ToByte(Value);
                return true;
            }
            return base.SetParameter(Name, Value);
        }

        public override void LoadContent()
        {
            // With no src attribute nothing is loaded, and Draw then shows only the children.
            if (ImageName == "" )
                return ;
            Texture = Base.Content.Load<Texture2D>(ImageName);
        }

        public override void Draw(BoxRenderer Renderer)
        {
            if (Texture != null)
            {
                // Wrap sampling makes a source rectangle larger than the texture tile it. Example:
                // repeat 2 on a 64x64 texture gives a 128x128 source, so two copies appear across
                // each axis. This works because the batch runs in Immediate mode, and the clamp
                // state is restored afterwards for later draws.
                Renderer.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                RepeatRect.Width = (int)(Texture.Width * Repeat.X);
                RepeatRect.Height = (int)(Texture.Height * Repeat.Y);
                Renderer.SpriteBatch.Draw(Texture, Renderer.Rectangle, RepeatRect, Color);
                Renderer.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            }
            DrawChildren(Renderer);
        }

        public string ImageName = "";
        Vector2 Repeat = new Vector2(1,1);
        public Color Color = Color.White;
        Rectangle RepeatRect = new Rectangle(0, 0, 1, 1);
    }

    /// <summary>
    /// this is XULWidget that loads the image file directly from the title storage instead of the content pipeline.
    /// </summary>
    public class XULAnyImageWidget : XULImageWidget
    {
        public override void LoadContent()
        {
            try
            {
                // Any failure to open or decode the file leaves Texture null, so the widget draws
                // only its children.
                System.IO.Stream fileStream = TitleContainer.OpenStream(ImageName);
                Texture = Texture2D.FromStream(this.Base.GraphicsDevice, fileStream);
                fileStream.Close();
            }
            catch
            {

            }
        }


        ~XULAnyImageWidget()
        {
            if( Texture != null )
                Texture.Dispose();
        }
    }


    public class XULHighlightImageWidget :XULImageWidget
    {
        public XULHighlightImageWidget()
        {
            Color = Color.LightGray;
        }
		
		/// <summary>
		/// Hover and press events switch the tint on every widget of this kind: white when the
		/// pointer is inside, light gray otherwise. The base Trigger returns false, so the event
		/// keeps moving and the other widgets can update too.
		/// </summary>
		public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event == TriggerEventType.TriggerHover || Event == TriggerEventType.TriggerPress)
            {
                if (HitTest(EventData))
                    Color = Color.White;
                else
                    Color = Color.LightGray;
            }
            return base.Trigger(Event, EventData);
        }
    }
}
