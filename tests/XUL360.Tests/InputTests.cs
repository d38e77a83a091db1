/*
 * Tests pointer and key input on a loaded layout, with each test run inside the example game
 * through Host.Run. Pointer events are pushed straight into the root widget with Host.Send, so no
 * real mouse is read. Key presses are injected by filling MonoGame's keyboard list through
 * reflection and then calling XULBase.Update. Results are read from events recorded by Listen,
 * from widget positions and sizes, from the game's click counter, or from back-buffer pixels.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XUL;
using Xunit;

namespace XUL.Tests
{
    public class InputTests
    {
        /// <summary>
        /// Registers a handler under the app name "test", so only widgets with appname='test' land
        /// in the returned list. Each entry is the event id and data joined by one space.
        /// </summary>
        static List<string> Listen(XULBase Base)
        {
            List<string> Events = new List<string>();
            Base.EventHandlers.Add("test", (Id, Data) => Events.Add(Id + " " + Data));
            return Events;
        }

        [Fact]
        public void AButtonFiresItsEventWhenReleasedInsideIt()
        {
            Host.Run(@"<widget>
  <button x='100' y='100' width='100' height='40' appname='test' eventid='7' data='hello'/>
  <button x='300' y='100' width='100' height='40' appname='default' eventid='1'/>
</widget>", Game =>
            {
                List<string> Events = Listen(Game.XULBase);

                // Pressing down inside the button fires nothing; the event comes only from the
                // release inside it.
                Host.Send(Game, TriggerEventType.TriggerPress, 150, 120, true);
                Assert.Empty(Events);
                Host.Send(Game, TriggerEventType.TriggerPress, 150, 120, false);
                Assert.Equal(new[] { "7 hello" }, Events);

                // A press inside followed by a release outside, at (50,50), fires no second event.
                Host.Send(Game, TriggerEventType.TriggerPress, 150, 120, true);
                Host.Send(Game, TriggerEventType.TriggerPress, 50, 50, false);
                Assert.Single(Events);

                // "default" is the example's own app name, whose event 1 counts the clicks
                Host.Send(Game, TriggerEventType.TriggerPress, 350, 120, true);
                Host.Send(Game, TriggerEventType.TriggerPress, 350, 120, false);
                // Game.Clicks is read as a number through Single.
                Assert.Equal(1, Game.Clicks.Single);
            });
        }

        [Fact]
        public void AKeyWidgetFiresWhenItsKeyGoesDown()
        {
            Host.Run("<widget><key key='A' appname='test' eventid='4'/></widget>", Game =>
            {
                List<string> Events = Listen(Game.XULBase);
                // what the platform does on SDL's key events: Keyboard.GetState reads this list
                void Press(params Keys[] Down)
                {
                    typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { new List<Keys>(Down) });
                    Game.XULBase.Update(new GameTime());
                }

                Press(Keys.A);
                // The key widget has no data attribute, so the recorded entry ends in an empty
                // data part after the space.
                Assert.Equal(new[] { "4 " }, Events);
                // Holding A through a second update, releasing it, and pressing a different key
                // all fire nothing more, so the event fires only on A's transition to down.
                Press(Keys.A);
                Press();
                Press(Keys.B);
                Assert.Single(Events);
            });
        }

        [Fact]
        public void ADragWidgetFollowsThePointerInsideItsParentAndComesToTheFront()
        {
            Host.Run(@"<widget>
  <widget width='400' height='300'>
    <drag name='drag' x='10' y='10' width='50' height='50'/>
    <box width='20' height='20'/>
  </widget>
</widget>", Game =>
            {
                XULWidget Drag = Game.XULBase.GetWidget("drag");
                // The press at (20,20) hits the drag widget at (10,10). Hovering to (70,50) moves
                // the pointer by (50,30), so the widget goes from (10,10) to (60,40).
                Host.Send(Game, TriggerEventType.TriggerPress, 20, 20, true);
                Host.Send(Game, TriggerEventType.TriggerHover, 70, 50, true);
                Assert.Equal(new Vector2(60, 40), Drag.Position);

                // The parent is 400 by 300 and the widget is 50 by 50, so the position is clamped
                // to (400-50, 300-50) = (350,250).
                Host.Send(Game, TriggerEventType.TriggerHover, 1000, 1000, true);
                Assert.Equal(new Vector2(350, 250), Drag.Position);

                // The move to the front of the parent's list only shows after an Update, making
                // the dragged widget the last of the two children.
                Game.XULBase.Update(new GameTime());
                Assert.Same(Drag, Drag.Parent.Widgets[1]);

                // After the release, hovering with On false no longer moves the widget.
                Host.Send(Game, TriggerEventType.TriggerPress, 0, 0, false);
                Host.Send(Game, TriggerEventType.TriggerHover, 10, 10, false);
                Assert.Equal(new Vector2(350, 250), Drag.Position);
            });
        }

        [Fact]
        public void ADragHandleMovesTheWidgetItNames()
        {
            Host.Run(@"<widget>
  <widget name='panel' x='100' y='100' width='200' height='150'>
    <drag name='handle' dragname='panel' width='200' height='20'/>
  </widget>
</widget>", Game =>
            {
                // The press lands on the handle at panel-relative (10,5). The hover to (160,135)
                // moves by (50,30), so the panel named by dragname goes from (100,100) to
                // (150,130), while the handle keeps its place inside the panel.
                Host.Send(Game, TriggerEventType.TriggerPress, 110, 105, true);
                Host.Send(Game, TriggerEventType.TriggerHover, 160, 135, true);
                Assert.Equal(new Vector2(150, 130), Game.XULBase.GetWidget("panel").Position);
                Assert.Equal(Vector2.Zero, Game.XULBase.GetWidget("handle").Position);
            });
        }

        [Fact]
        public void ASizeWidgetGrowsWithThePointer()
        {
            Host.Run("<widget><size name='grip' x='500' y='100' width='20' height='20'/></widget>", Game =>
            {
                XULWidget Grip = Game.XULBase.GetWidget("grip");
                // The press at (505,105) grabs the 20 by 20 grip. The hover to (535,125) is 30
                // right and 20 down, giving a size of 50 by 40. Moving a further 10 right widens
                // it to 60, and the height stays 40.
                Host.Send(Game, TriggerEventType.TriggerPress, 505, 105, true);
                Host.Send(Game, TriggerEventType.TriggerHover, 535, 125, true);
                Assert.Equal(new Vector2(50, 40), Grip.Size);
                Host.Send(Game, TriggerEventType.TriggerHover, 545, 125, true);
                Assert.Equal(new Vector2(60, 40), Grip.Size);
            });
        }

        [Fact]
        public void WidgetsReactToThePointerInsideThem()
        {
            Host.Run("<widget><highlightimage name='light' src='XUL/Up128' x='10' y='10' width='50' height='50'/></widget>", Game =>
            {
                XULImageWidget Light = (XULImageWidget)Game.XULBase.GetWidget("light");
                // With the pointer inside, the highlight image turns White, and it turns LightGray
                // once the pointer is outside.
                Host.Send(Game, TriggerEventType.TriggerHover, 20, 20, false);
                Assert.Equal(Color.White, Light.Color);
                Host.Send(Game, TriggerEventType.TriggerHover, 200, 200, false);
                Assert.Equal(Color.LightGray, Light.Color);

                XULWidget Top = Game.XULBase.RootWidget.Widgets[0];
                XULStretchBox Stretch = new XULStretchBox();
                Stretch.Position = new Vector2(100, 10);
                Stretch.Size = new Vector2(100, 50);
                Top.AddChild(Stretch);
                // The stretch box is added after loading, so its content is loaded here by hand.
                Stretch.LoadChildrenContent();
                XULBoxColorWidget Box = new XULBoxColorWidget();
                Box.Position = new Vector2(300, 10);
                Box.Size = new Vector2(100, 50);
                Top.AddChild(Box);

                // A press inside the 50-high stretch box sets its height to 75. A later press
                // outside it leaves 75 unchanged.
                Host.Send(Game, TriggerEventType.TriggerPress, 150, 20, true);
                Assert.Equal(75, Stretch.Size.Y);
                Host.Send(Game, TriggerEventType.TriggerPress, 150, 100, true);
                Assert.Equal(75, Stretch.Size.Y);

                // The point (350,30) in XUL units lies inside the colour box, which spans 300 to
                // 400 across. A press there changes the pixel from AntiqueWhite.
                int X = (int)Game.XULBase.XULToScreen(350), Y = (int)Game.XULBase.XULToScreen(30);
                Assert.Equal(Color.AntiqueWhite, Host.Pixel(Game, X, Y));
                Host.Send(Game, TriggerEventType.TriggerPress, 350, 30, true);
                Assert.NotEqual(Color.AntiqueWhite, Host.Pixel(Game, X, Y));
            });
        }
    }
}
