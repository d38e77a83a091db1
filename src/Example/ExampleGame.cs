/*
 * Runs a MonoGame app that adds a XUL component and a cursor, then registers an event handler, a
 * drawing view and a shared counter before loading a layout file. Event id 1 increments the
 * counter in place, so the instance registered as "clicks" stays current, and event id 2 toggles
 * the "fader" widget.
 */
using System;
using Microsoft.Xna.Framework;

namespace XUL.Example
{
    /// <summary>
    /// The host's part: adds the XUL component and a cursor, loads a layout, answers its events,
    /// draws its view and keeps the variable it shows.
    /// </summary>
    public class ExampleGame : Game
    {
        public const string AppName = "example";

        public XULBase XULBase;
        public Cursor Cursor;
        public XULSingle Clicks = new XULSingle();
        GraphicsDeviceManager Graphics;
        string LayoutFile;

        public ExampleGame(string LayoutFile)
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            this.LayoutFile = LayoutFile;

            XULBase = new XULBase(this, Content);
            Cursor = new Cursor(XULBase, this, 0);
            Cursor.CursorEnabled = true;
            // DrawOrder 1 draws the cursor after any component left at MonoGame's default
            // DrawOrder of 0.
            Cursor.DrawOrder = 1;
            XULBase.Cursor = Cursor;
            Components.Add(XULBase);
            Components.Add(Cursor);
        }

        protected override void Initialize()
        {
            // the renderer's font is loaded here, and text nodes of the layout need it
            base.Initialize();

            XULBase.DefaultAppName = AppName;
            XULBase.EventHandlers.Add(AppName, OnAppEvent);
            XULBase.AddView("scene", DrawScene);
            XULBase.SetVariable("clicks", Clicks);
            // The handler, view and variable are registered before the layout is loaded.
            XULBase.LoadFromXML(LayoutFile);
        }

        void OnAppEvent(int Id, string Data)
        {
            Console.WriteLine("{0} {1} {2}", AppName, Id, Data);
            if (Id == 1)
                Clicks.Single += 1;
            // The pattern match skips the toggle when no "fader" widget exists or it is not a fade
            // widget.
            if (Id == 2 && XULBase.GetWidget("fader") is XULFadeWidget Fader)
            {
                if (Fader.IsFadedOut())
                    Fader.FadeIn();
                else
                    Fader.FadeOut();
            }
        }

        void DrawScene(BoxRenderer Renderer)
        {
            int Width = Renderer.Rectangle.Width;
            int Height = Renderer.Rectangle.Height;
            Renderer.SpriteBatch.Begin();
            // Renderer.SingleColor is tinted to fill the view's full width and height.
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, new Rectangle(0, 0, Width, Height), Color.CornflowerBlue);
            // For an 800 by 600 rectangle, the orange box is 400 by 300 at (200, 150), centred in
            // the blue fill.
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, new Rectangle(Width / 4, Height / 4, Width / 2, Height / 2), Color.Orange);
            Renderer.SpriteBatch.End();
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw keeps the components' drawing on top.
            GraphicsDevice.Clear(Color.DarkSlateGray);
            base.Draw(gameTime);
        }

        static void Main(string[] args)
        {
            // Without an argument, Example.xml beside the executable is used.
            string LayoutFile = args.Length > 0 ? args[0] : System.IO.Path.Combine(AppContext.BaseDirectory, "Example.xml");
            using (ExampleGame Game = new ExampleGame(LayoutFile))
                Game.Run();
        }
    }
}
