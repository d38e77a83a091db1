/*
 * Draws the backgrounds of widget boxes with the shared BoxRenderer. XULDrawBox is the painter
 * base class: XULBoxSolid tints a one-pixel white texture across Renderer.Rectangle, and
 * XULBoxSizeImage picks one of five up or down textures by the rectangle's aspect ratio.
 * XULStretchBox is a widget that owns such a painter, draws it before its children, and grows
 * taller each time it is pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content ;

namespace XUL
{
    public class XULDrawBox
    {
        public virtual void Draw( BoxRenderer Renderer )
        {
        }
        public virtual void LoadContent(ContentManager Content)
        {
        }
    }

    class XULBoxImage : XULDrawBox
    {
        Texture2D Texture;
    }

    class XULBoxSolid : XULDrawBox
    {
        public XULBoxSolid( Color Color)
        {
            this.Color = Color;
        }
        /// <summary>
        /// Draws a solid color box 
        /// </summary>
        public override void Draw( BoxRenderer Renderer )
        {
            // Renderer.Rectangle must already hold this widget's screen rectangle from
            // CalculateRectangle.
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, Renderer.Rectangle,Color);
        }

        Color Color;
    }

    class XULBoxSizeImage : XULDrawBox
    {
        Texture2D Wide2;
        Texture2D Wide1;
        Texture2D Box;
        Texture2D Long1;
        Texture2D Long2;

        public override void LoadContent(ContentManager Content)
        {
            // If any texture fails to load, the error is swallowed and the textures not yet loaded
            // stay null.
            try
            {
                if (IsUp)
                {
                    Wide2 = Content.Load<Texture2D>("XUL//XWideUp256");
                    Wide1 = Content.Load<Texture2D>("XUL//WideUp128");
                    Box = Content.Load<Texture2D>("XUL//Up128");
                    Long1 = Content.Load<Texture2D>("XUL//LongUp128");
                    Long2 = Content.Load<Texture2D>("XUL//XLongUp256");
                }
                else
                {
                    Wide2 = Content.Load<Texture2D>("XUL//XWideDown256");
                    Wide1 = Content.Load<Texture2D>("XUL//WideDown128");
                    Box = Content.Load<Texture2D>("XUL//Down128");
                    Long1 = Content.Load<Texture2D>("XUL//LongDown128");
                    Long2 = Content.Load<Texture2D>("XUL//XLongDown256");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The width-to-height check runs first and the height-to-width check can override it.
        /// Example: 400x100 gives ratio 4, so Wide2; 150x100 gives 1.5, so Wide1; a square keeps
        /// Box. A null texture is skipped.
        /// </summary>
        public override void Draw(BoxRenderer R)
        {
            Texture2D Texture = Box;
            if( R.Rectangle.Width > 0 && R.Rectangle.Height > 0)
            {
                float WHRatio = (float)R.Rectangle.Width / (float)R.Rectangle.Height;
                if (WHRatio > 3) 
                    Texture = Wide2;
                else if (WHRatio >= 1.5)
                    Texture = Wide1;
                WHRatio = (float)R.Rectangle.Height / (float)R.Rectangle.Width;
                if (WHRatio > 3)
                    Texture = Long2;
                else if (WHRatio >= 1.5)
                    Texture = Long1;
        
             }
            if (Texture != null)
                R.SpriteBatch.Draw(Texture, R.Rectangle, Color.White);
        }

        public bool IsUp = true;
		
    }

    public class XULStretchBox : XULWidget
    {
        public XULStretchBox()
        {
            Box = new XULBoxSizeImage();
        }

        public override void LoadContent()
        {
            Box.LoadContent(Base.Content);
        }

        /// <summary>
        /// Each press that lands on this widget adds 25 units of height. It returns false, so the
        /// event still goes on to the parent.
        /// </summary>
        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event != TriggerEventType.TriggerPress)
                return false;
            if (HitTest(EventData) == false)
                return false;
            if (EventData.On == true)
                Size.Y += 25;
            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            // The box is drawn before the children, because DrawChildren replaces
            // Renderer.Rectangle with each child's rectangle.
            Box.Draw(Renderer);
            DrawChildren(Renderer);
        }

        protected XULDrawBox Box;
    }
}
