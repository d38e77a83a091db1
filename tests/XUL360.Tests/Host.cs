using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using XUL;
using XUL.Example;
using Xunit;

// one Game at a time: each test makes its own on its own thread
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XUL.Tests
{
    /// <summary>
    /// Runs a test inside the example game: it loads the given layout as the game does, runs one frame,
    /// then hands the game to the test, on a thread of its own.
    /// </summary>
    static class Host
    {
        public static string Layout(string Xml)
        {
            string FileName = Path.Combine(Path.GetTempPath(), "xul360-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(FileName, Xml);
            return FileName;
        }

        /// <summary>
        /// BeforeLoad runs after the game is built but before its first frame, so a test can
        /// register custom tags before the layout is parsed.
        /// </summary>
        public static void Run(string Xml, Action<ExampleGame> Test, Action<ExampleGame> BeforeLoad = null)
        {
            Exception Failure = null;
            Thread Thread = new Thread(() =>
            {
                try
                {
                    // MonoGame keeps the first thread that used it as its UI thread: this test's thread is it now
                    typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                        .GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic)
                        .SetValue(null, Environment.CurrentManagedThreadId);
                    using (ExampleGame Game = new ExampleGame(Layout(Xml)))
                    {
                        if (BeforeLoad != null)
                            BeforeLoad(Game);
                        Game.RunOneFrame();
                        // The test body only ever gets a game whose layout loaded; any load error
                        // would leave XMLError non-empty here.
                        Assert.Equal("", Game.XULBase.XMLError);
                        Test(Game);
                    }
                }
                catch (Exception e)
                {
                    // An exception left unhandled on this thread would end the whole test process,
                    // so it is kept and rethrown below.
                    Failure = e;
                }
            });
            Thread.Start();
            // Joining means Run returns only after this game is disposed, so only one game exists
            // at a time.
            Thread.Join();
            // Rethrown on the runner's thread with the original stack trace kept.
            if (Failure != null)
                ExceptionDispatchInfo.Capture(Failure).Throw();
        }

        /// <summary>
        /// Sends a pointer event as XULBase.Update does, at a position in XUL units.
        /// </summary>
        public static void Send(ExampleGame Game, uint Event, float X, float Y, bool On)
        {
            CXULEventData EventData = new CXULEventData();
            EventData.Position = new Vector2(X, Y);
            EventData.On = On;
            Game.XULBase.RootWidget.TriggerChildren(Event, EventData);
        }

        public static void Draw(ExampleGame Game)
        {
            Game.XULBase.Draw(new GameTime());
        }

        /// <summary>
        /// Draws the UI over a white back buffer and reads the pixel at a screen position.
        /// </summary>
        public static Color Pixel(ExampleGame Game, int X, int Y)
        {
            // A white background makes any pixel the UI leaves untouched read exactly as
            // Color.White.
            Game.GraphicsDevice.Clear(Color.White);
            Draw(Game);
            Color[] Pixels = new Color[1];
            Game.GraphicsDevice.GetBackBufferData(new Rectangle(X, Y, 1, 1), Pixels, 0, 1);
            return Pixels[0];
        }
    }
}
