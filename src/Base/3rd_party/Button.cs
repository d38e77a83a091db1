/*
 * Clickable button widget: it draws an up or down box image with a shadowed text label, and when a
 * press that began on it is released on it, it sends its event id and data to Base.AppEvent.
 * Trigger keeps two flags: PressedDown for a press that started inside the button, and Pressed for
 * whether it is shown held down. Draw picks the image and the text offset from Pressed.
 * LoadContent must run before Draw so both images have their content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace XUL
{
    public class XULButton: XULWidget 
    {
        private int MyEvent;
        private string Data = "";
        private string AppName = "";
        string Label = "";

        /// <summary>
        /// As built here, the up and down images are the same box type and differ only in IsUp.
        /// </summary>
        public XULButton()
        {
            ButtonUp = new XULBoxSizeImage();
            XULBoxSizeImage DownImage = new XULBoxSizeImage();
            DownImage.IsUp = false;
            ButtonDown = DownImage;
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "appname")
            {
                this.AppName = Value;
                // The value "default" is replaced by Base.DefaultAppName when the parameter is
                // set, not when the event fires.
                if (this.AppName == "default")
                {
                    this.AppName = Base.DefaultAppName;
                }
                return true;
            }

            if (Name == "eventid")
            {
                // Convert.ToInt32 throws on text that is not a whole number, so a bad eventid
                // fails while parameters are set.
                MyEvent = System.Convert.ToInt32(Value);
                return true;
            }
            if (Name == "data")
            {
                Data = Value;
                return true;
            }
            if (Name == "label")
            {
                Label = Value;
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override void LoadContent()
        {
            this.ButtonUp.LoadContent(this.Base.Content);
            this.ButtonDown.LoadContent(this.Base.Content);
        }

        private bool Pressed = false;
        private bool PressedDown = false;
        private XULDrawBox ButtonUp;
        private XULDrawBox ButtonDown;

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event == TriggerEventType.TriggerHover)
            {
                // Hover with On false clears both flags, so a held press is forgotten and no click
                // can fire from it.
                if (EventData.On == false)
                {
                    PressedDown = false;
                    Pressed = false;
                    return false;
                }
                // While a press is held, hovering only updates the drawn state: moving off the
                // button shows it up, and moving back shows it down.
                if (EventData.On && PressedDown)
                {
                    Pressed = this.HitTest(EventData);           
                    return false;
                }
            }
            if (Event != TriggerEventType.TriggerPress)
                return false;

            // A press or release outside the button shows it up but leaves PressedDown as it was.
            if (this.HitTest(EventData) == false)
            {
                Pressed = false;
                return false;
            }

            Pressed = EventData.On;

            // This is the click. A press inside sets both flags; a release inside then finds
            // PressedDown true and Pressed false and fires AppEvent once.
            if (PressedDown && !Pressed)
            {
                PressedDown = false;  
                this.Base.AppEvent(this.AppName, MyEvent, this.Data);
                return true;
            }

            // Otherwise a press inside arms the click and returns true, and a release with nothing
            // armed returns false.
            PressedDown = EventData.On;

            if (Pressed)
                return true;

            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            if (this.Pressed)
            {
                ButtonDown.Draw(Renderer);
            } else {
                ButtonUp.Draw(Renderer);
            }


            Vector2 Location = new Vector2();
            Location.X = Renderer.Rectangle.X;
            Location.Y = Renderer.Rectangle.Y;

            // The pressed label drops by a tenth of the rectangle height, e.g. 4 pixels for a
            // 40-pixel-tall button.
            if (Pressed)
                Location.Y += Renderer.Rectangle.Height / 10f;

            // Text starts 1 pixel plus 5% of the widget size in from the corner.
            Location.X += 1 + this.Size.X * 0.05f;
            Location.Y += 1 + this.Size.Y * 0.05f;

            float BaseFontHeight = this.Base.Renderer.FontHeight;

            // Scale is rectangle height over base font height, so the text fills the button
            // height: 40 over a 20-pixel font draws at 2x. This black pass is the shadow, and the
            // white pass goes one pixel up and left over it.
            Renderer.SpriteBatch.DrawString(Renderer.Font, Label, Location, Color.Black, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);

            Location.X -= 1;
            Location.Y -= 1;

            Renderer.SpriteBatch.DrawString(Renderer.Font, Label, Location, Color.White, 0, Vector2.Zero, Renderer.Rectangle.Height / BaseFontHeight, SpriteEffects.None, 0);

            this.DrawChildren(Renderer);
        }
    }
}
