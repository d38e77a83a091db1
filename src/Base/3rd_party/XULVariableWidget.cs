/*
 * Widget that shows the current value of a named entry in Base.Variable as scaled, shadowed text,
 * with optional font, colour and centring set through SetParameter. When ChildrenFirst is set,
 * Draw places its children behind the text in a box sized around the label instead of their own
 * layout. Otherwise the children are drawn after the text. The font falls back to the renderer's
 * font the first time it is needed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace XUL
{
    // displays variable
    internal class XULVariableWidget : XULWidget
    {
        public string VariableName;
        public bool CenterX = false;
        public bool ChildrenFirst = false;
        private SpriteFont Font;

        public Color Color = Color.White;

        public XULVariableWidget()
        {
        }

        /// <summary>
        /// Measured width of the given text scaled by FontHeight over the renderer's font height,
        /// e.g. 120 wide at base height 24 gives 60 at height 12.
        /// </summary>
        public float GetFontWidth(float FontHeight, string Label)
        {
            if (this.Font == null)
            {
                this.Font = this.Base.Renderer.Font;
            }

            Vector2 SpriteFontSize = this.Font.MeasureString(Label);
            return SpriteFontSize.X * FontHeight / this.Base.Renderer.FontHeight;
        }

        public static XULWidget Factory() { return new XULVariableWidget(); }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "variable")
            {
                VariableName = Value;
                return true;
            }
            if (Name == "font")
            {
                // The font is loaded from the content manager at once, so a missing asset throws
                // while parameters are set.
                Font = Base.Content.Load<SpriteFont>(Value);
                return true;
            }
            if (Name == "centerx")
            {
                CenterX = ToBool(Value);
                return true;
            }
            if (Name == "childrenfirst")
            {
                ChildrenFirst = ToBool(Value);
                return true;
            }
            // color
            if (Name == "r")
            {
                Color.R = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "g")
            {
                Color.G = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "b")
            {
                Color.B = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "rgb")
            {
                // rgb puts the same value in all three channels, giving a grey.
                Color.R = System.Convert.ToByte(Value);
                Color.G = System.Convert.ToByte(Value);
                Color.B = System.Convert.ToByte(Value);
                return true;
            }
            if (Name == "a")
            {
                Color.A = System.Convert.ToByte(Value);
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
			return base.Trigger(Event, EventData);            
        }
        public override void Draw(BoxRenderer Renderer)
        {
            if (Font == null)
            {
                Font = Base.Renderer.Font;
            }
            // Any exception in drawing is swallowed, leaving the rest of this widget undrawn for
            // that frame.
            try
            {
                float BaseFontHeight = this.Base.Renderer.FontHeight;
                string Label = "";
                // A variable that is not in the table shows as empty text.
                if (this.Base.Variable.ContainsKey(VariableName))
                {
                    Label = this.Base.Variable[this.VariableName].ToString();
                }

                Vector2 Location = new Vector2();

                Location.X = Renderer.Rectangle.X;
                Location.Y = Renderer.Rectangle.Y;

                float FontScale = Renderer.Rectangle.Height / BaseFontHeight;

                // Scaled label size, used both for centring and for the children's box.
                Vector2 LabelSize = Font.MeasureString(Label) * FontScale;
                if (CenterX)
                {
                    Location.X = Renderer.Rectangle.X + Renderer.Rectangle.Width / 2 - (LabelSize.X * 0.5f);
                }

                if (ChildrenFirst)
                {
                    // The renderer's rectangle and window position are changed for the children
                    // and put back afterwards, so the text below is drawn in the widget's own
                    // rectangle.
                    Rectangle OldRect = Renderer.Rectangle;

                    // view port position
                    Renderer.CurrentWindowPosition = Renderer.CurrentWindowPosition + (Position - Scroll);
                    foreach (XULWidget Element in Widgets)
                    {
                        if (Element.Visible)
                        {
                            float scale = 0.7f;
                            // Children get a box 1.7 times the label width, starting 35% of that
                            // width left of the text and as tall as the label: a 100-wide label at
                            // X 50 gives X 15 and width 170.
                            Renderer.Rectangle = new Rectangle((int)Location.X - (int)(LabelSize.X * scale * 0.5), (int)Location.Y, (int)((LabelSize.X) * (1 + scale)), (int)LabelSize.Y);
                            Element.Draw(Renderer);
                        }
                    }
                    // restore
                    Renderer.CurrentWindowPosition = Renderer.CurrentWindowPosition - (Position - Scroll);
                    Renderer.Rectangle = OldRect;
                }

                // Shadow first, then the coloured text one pixel right and up.
                Renderer.SpriteBatch.DrawString(Font, Label, Location, Color.Black, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);
                Location.X += 1;
                Location.Y -= 1;

                Renderer.SpriteBatch.DrawString(Font, Label, Location, Color, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);
                if (!ChildrenFirst)
                    DrawChildren(Renderer);
            }
            catch
            {
            }
        }

    }

}
