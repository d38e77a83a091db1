/*
 * Widget that draws its children and then lays a black overlay over them whose alpha follows
 * elapsed time, giving a fade to or from black. FadeIn and FadeOut set the direction and restart
 * the clock, Draw turns elapsed time into alpha and marks completion, and IsFadedIn and IsFadedOut
 * report completion only for the matching direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace XUL
{
    // draws its children and fades them in or out
    public class XULFadeWidget : XULWidget
    {
        DateTime StartedFade;
        /// <summary>
        /// Length of a fade in seconds; the fadetime parameter overrides it.
        /// </summary>
        public float TotalFadeTime = 0.4f;
        float Transition = 0;
        bool IsFadingOut = false;
        bool FadingComplete = false;
        bool HadFirstView = false;

        public XULFadeWidget()
        {
        }

        public static XULWidget Factory() { return new XULFadeWidget(); }


        public override void LoadContent()
        {
            StartedFade = DateTime.Now;
            base.LoadContent();
        }

        public void FadeIn()
        {
            IsFadingOut = false;
            StartedFade = DateTime.Now;
            FadingComplete = false;
        }
        
        public void FadeOut()
        {
            IsFadingOut = true;
            StartedFade = DateTime.Now;
            FadingComplete = false;
        }

        public bool IsFadedIn()
        {
            if (IsFadingOut == true)
            {
                return false;
            }
            return FadingComplete;
        }

        public bool IsFadedOut()
        {
            if (IsFadingOut == false)
            {
                return false;
            }
            return FadingComplete;
        }
        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "fadetime")
            {
                TotalFadeTime = ToSingle(Value);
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
            // The clock restarts at the first Draw, so the first fade counts from when the widget
            // is first shown rather than from LoadContent.
            if (HadFirstView == false)
            {
                StartedFade = DateTime.Now;
                HadFirstView = true;
            }

            Rectangle Rectangle = Renderer.Rectangle;

            DrawChildren(Renderer);
            TimeSpan TimeSince = DateTime.Now - StartedFade;
            // Progress from 0 to 1, e.g. 0.1 s into a 0.4 s fade gives 0.25.
            Transition = (float)TimeSince.TotalMilliseconds / (TotalFadeTime * 1000);

            // Past the end, progress is held at 1 and the fade is marked complete.
            if (Transition >= 1)
            {
                Transition = 1;
                FadingComplete = true;
            }
            if (IsFadingOut == false)
            {
                // Fading in inverts progress, so the overlay goes from opaque to clear: 0.25
                // progress means 0.75 alpha.
                Transition = 1 - Transition;
            }

            // The overlay goes over the children, which were already drawn above.
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, Rectangle, new Color(0, 0, 0, Transition));
        }
    }
}
