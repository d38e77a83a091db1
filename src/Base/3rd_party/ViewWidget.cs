/*
 * Widget that hands its rectangle to a draw callback registered in Base.ViewHandlers under its
 * view name, so other code can render into a region of the UI. Draw closes the renderer's batch
 * around the callback and narrows the viewport to the widget unless fullscreen is set. It then
 * restores both and draws its children on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace XUL
{
    public class XULViewWidget : XULWidget
    {
        string ViewName = "default";

        bool DrawBack = true;
        private bool FullScreen;

        public XULViewWidget()
        {
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "drawback")
            {
                DrawBack = ToBool(Value);
                return true;
            }
            if (Name == "viewname")
            {
                ViewName = Value;
                return true;
            }
            if (Name == "fullscreen")
            {
                FullScreen = ToBool(Value);
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override void Draw(BoxRenderer Renderer)
        {

            Viewport OldViewPort = Renderer.GraphicsDevice.Viewport;
            Viewport NewViewPort = Renderer.GraphicsDevice.Viewport;
            if (this.DrawBack)
            {
                // Optional black background, drawn while the batch is still open.
                Renderer.SpriteBatch.Draw(Renderer.SingleColor, Renderer.Rectangle, Color.Black);
            }
            // The batch is ended so the handler starts with no open sprite batch and can use its
            // own viewport.
            Renderer.End();
            try
            {
                // Viewport is a struct, so edits to NewViewPort take effect only when assigned
                // back; the origin is clamped to 0 when the widget starts off-screen.
                if (FullScreen == false)
                {
                    NewViewPort.X = Renderer.Rectangle.Left;
                    NewViewPort.Y = Renderer.Rectangle.Top;

                    if (NewViewPort.X < 0)
                        NewViewPort.X = 0;
                    if (NewViewPort.Y < 0)
                        NewViewPort.Y = 0;

                    NewViewPort.Width = Renderer.Rectangle.Width;
                    NewViewPort.Height = Renderer.Rectangle.Height;

                    Renderer.GraphicsDevice.Viewport = NewViewPort;

                }


                // With no handler registered for the name, only the background shows.
                if (this.Base.ViewHandlers.ContainsKey(this.ViewName))
                {
                    XULView Handler = this.Base.ViewHandlers[this.ViewName];
                    
                    Handler(Renderer);
                }


            }
            catch (Exception e)
            {
                // A failing handler does not stop the frame: its text is kept in
                // Base.LastExceptionString, and the viewport and batch are still restored below.
                Base.LastExceptionString = e.ToString();
            }


            Renderer.GraphicsDevice.Viewport = OldViewPort;
            Renderer.Begin();

            DrawChildren(Renderer);
        }

    }
}
