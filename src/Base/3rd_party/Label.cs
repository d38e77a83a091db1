/*
 * Widget that draws a one-line text label scaled to its rectangle height, as a black shadow with a
 * coloured copy over it, and draws its children before or after the text. SetParameter sets the
 * text, colour, centring and drawing order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XUL
{
    public class XULLabelWidget : XULWidget 
    {
        public string Label = "";
        Color Color = Color.White;
        public bool CenterX = false;
        public bool ChildrenFirst = false;

        public XULLabelWidget()
        {
        }

        /// <summary>
        /// Width of the label at a given height: the measured width scaled by FontHeight over the
        /// renderer's font height, e.g. 80 wide at base height 20 gives 40 at height 10.
        /// </summary>
        public float GetFontWidth(float FontHeight)
        {
            Vector2 SpriteFontSize = this.Base.Renderer.Font.MeasureString(Label);
            return SpriteFontSize.X * FontHeight / this.Base.Renderer.FontHeight;
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "childrenfirst")
            {
                ChildrenFirst = ToBool(Value);
                return true;
            }

            if (Name == "label")
            {
                this.Label = Value;

                return true;
            }

            if (Name == "centerx")
            {
                this.CenterX = ToBool(Value);
                return true;
            }
            
            if (Name == "r")
            {
                // Convert.ToByte throws for values that are not numbers or lie outside 0 to 255.
                this.Color.R = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "g")
            {
                this.Color.G = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "b")
            {
                this.Color.B = System.Convert.ToByte(Value);
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override void Draw(BoxRenderer Renderer)
        {
            // Any exception while drawing is swallowed, which can leave the rest of this label and
            // its children undrawn for that frame.
            try
            {
                if (ChildrenFirst)
                    DrawChildren(Renderer);
                Vector2 Location = new Vector2();
                float BaseFontHeight = this.Base.Renderer.FontHeight;

                Location.X = Renderer.Rectangle.X;
                Location.Y = Renderer.Rectangle.Y;

                float FontScale = Renderer.Rectangle.Height / BaseFontHeight;

                if (CenterX)
                {
                    Vector2 Size = Renderer.Font.MeasureString(Label);
                    // Centres the scaled text: rectangle X 100, width 200 and measured width 50 at
                    // scale 2 put it at 100 + 100 - 50 = 150.
                    Location.X = Renderer.Rectangle.X + Renderer.Rectangle.Width / 2 - (Size.X * 0.5f * FontScale);
                }
                    

                Renderer.SpriteBatch.DrawString(Renderer.Font, Label, Location, Color.Black, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);
                // The coloured copy sits one pixel right of and one pixel above the shadow.
                Location.X += 1;
                Location.Y -= 1;

                Renderer.SpriteBatch.DrawString(Renderer.Font, Label, Location, Color, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);
                if (!ChildrenFirst)
                    DrawChildren(Renderer);
            } catch {
            }
        }
    }
}
