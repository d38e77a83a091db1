/*
 * Tests layout loading and drawing. It covers the widget each tag produces, XML error reporting,
 * child alignment, scaling to the window, views, variables, fades and deferred deletion. Each test
 * passes a layout to Host.Run, which loads it and runs one frame before the test body starts.
 * Checks read the widget tree through XULBase.GetWidget, the XMLError and LastExceptionString
 * strings, or back-buffer pixels read by Host.Pixel.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using XUL;
using Xunit;

namespace XUL.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void EveryTagBecomesItsWidgetAndTextBecomesALabel()
        {
            // The stretch tag resolves only because the BeforeLoad action passed last registers it
            // in CustomTypes, and that runs before the first frame loads the layout.
            Host.Run(@"<widget name='window'>
  <img name='img' src='XUL/Up128' x='5' y='6' width='70' height='80'/>
  <anyimg name='anyimg' src='Content/Title/TargetCursor.png'/>
  <highlightimage name='highlightimage' src='XUL/Up128'/>
  <button name='button' label='OK'/>
  <view name='view' viewname='scene'/>
  <key name='key' key='Q'/>
  <box name='box' visible='false'/>
  <drag name='drag'/>
  <size name='size'/>
  <label name='label' label='Hi'/>
  <fade name='fade'/>
  <variable name='variable' variable='clicks'/>
  <stretch name='stretch'/>
  Hello
</widget>", Game =>
            {
                XULBase Base = Game.XULBase;
                Assert.IsType<XULImageWidget>(Base.GetWidget("img"));
                Assert.IsType<XULAnyImageWidget>(Base.GetWidget("anyimg"));
                Assert.IsType<XULHighlightImageWidget>(Base.GetWidget("highlightimage"));
                Assert.IsType<XULButton>(Base.GetWidget("button"));
                Assert.IsType<XULViewWidget>(Base.GetWidget("view"));
                Assert.IsType<XULKey>(Base.GetWidget("key"));
                Assert.IsType<XULBoxWidget>(Base.GetWidget("box"));
                Assert.IsType<XULDragWidget>(Base.GetWidget("drag"));
                Assert.IsType<XULSizeWidget>(Base.GetWidget("size"));
                Assert.IsType<XULLabelWidget>(Base.GetWidget("label"));
                Assert.IsType<XULFadeWidget>(Base.GetWidget("fade"));
                Assert.Equal("XULVariableWidget", Base.GetWidget("variable").GetType().Name);
                Assert.IsType<XULStretchBox>(Base.GetWidget("stretch"));
                Assert.Null(Base.GetWidget("nothing"));

                XULImageWidget Image = (XULImageWidget)Base.GetWidget("img");
                Assert.Equal(new Vector2(5, 6), Image.Position);
                Assert.Equal(new Vector2(70, 80), Image.Size);
                // Both src forms give a texture: a content name for img, and a file path for
                // anyimg.
                Assert.NotNull(Image.Texture);
                Assert.NotNull(((XULImageWidget)Base.GetWidget("anyimg")).Texture);
                Assert.False(Base.GetWidget("box").Visible);

                XULWidget Window = Base.GetWidget("window");
                // The loose text "Hello" becomes a label added as the window's last child, 15
                // units high with a positive width.
                XULLabelWidget Text = Assert.IsType<XULLabelWidget>(Window.Widgets[Window.Widgets.Count - 1]);
                Assert.Equal("Hello", Text.Label);
                Assert.Equal(15, Text.Size.Y);
                Assert.True(Text.Size.X > 0);
            }, Game => Game.XULBase.CustomTypes.Add("stretch", () => new XULStretchBox()));
        }

        [Fact]
        public void LayoutErrorsGoToXMLErrorWithTheirPosition()
        {
            Host.Run("<widget/>", Game =>
            {
                XULBase Base = Game.XULBase;
                Assert.Null(Base.LoadFromXML(Host.Layout("<widget>\n  <bogus/>\n</widget>")));
                Assert.Contains("bogus", Base.XMLError);
                Assert.Contains("line 2", Base.XMLError);

                // An unknown attribute and an unknown alignment value are both named in the
                // message.
                Assert.Null(Base.LoadFromXML(Host.Layout("<widget colour='red'/>")));
                Assert.Contains("colour", Base.XMLError);

                Assert.Null(Base.LoadFromXML(Host.Layout("<widget alignment='diagonal'/>")));
                Assert.Contains("diagonal", Base.XMLError);

                // Missing art and a missing layout file also fail the load, without any fixed
                // message.
                Assert.Null(Base.LoadFromXML(Host.Layout("<img src='XUL/NoSuchArt'/>")));
                Assert.NotEqual("", Base.XMLError);

                Assert.Null(Base.LoadFromXML("/no/such/layout.xml"));
                Assert.NotEqual("", Base.XMLError);

                // A successful load clears XMLError back to the empty string.
                Assert.NotNull(Base.LoadFromXML(Host.Layout("<widget/>")));
                Assert.Equal("", Base.XMLError);
            });
        }

        [Fact]
        public void ChildrenAreAligned()
        {
            Host.Run(@"<widget>
  <widget name='row' width='100' height='20' alignment='horizontal' expand='true'>
    <widget width='30' height='5'/><widget width='40' height='5'/>
  </widget>
  <widget name='column' width='50' height='100' alignment='vertical'>
    <widget x='7' width='30' height='10'/><widget width='40' height='20'/>
  </widget>
  <widget name='flow' width='100' height='100' alignment='html'>
    <widget width='60' height='10'/><widget width='30' height='20'/><widget width='30' height='5'/>
  </widget>
  <widget name='fill' width='80' height='60' expand='true'>
    <widget x='5' y='5' width='10' height='10'/>
  </widget>
</widget>", Game =>
            {
                XULBase Base = Game.XULBase;
                Rectangle Window = Game.Window.ClientBounds;
                // The UI is 500 units high. For example, a window 1000 pixels high gives a Scale
                // of 2, and the root's width is the window width divided by 2, truncated.
                Assert.Equal(Window.Height / 500.0f, Base.Scale);
                Assert.Equal(new Vector2((int)(Window.Width / Base.Scale), 500), Base.RootWidget.Size);
                XULWidget Top = Base.RootWidget.Widgets[0];
                Assert.Equal(Vector2.Zero, Top.Position);
                Assert.Equal(Base.RootWidget.Size, Top.Size);

                // Horizontal alignment sets the children side by side, so the second child starts
                // at x 30. With expand on, each child takes the row's height of 20.
                var Row = Base.GetWidget("row").Widgets;
                Assert.Equal(new Vector2(0, 0), Row[0].Position);
                Assert.Equal(new Vector2(30, 0), Row[1].Position);
                Assert.Equal(new Vector2(40, 20), Row[1].Size);

                // Vertical alignment stacks the children, so the second child starts at y 10 below
                // the first, which is 10 high. The first child keeps its own x of 7, and sizes are
                // not expanded.
                var Column = Base.GetWidget("column").Widgets;
                Assert.Equal(new Vector2(7, 0), Column[0].Position);
                Assert.Equal(new Vector2(0, 10), Column[1].Position);
                Assert.Equal(new Vector2(40, 20), Column[1].Size);

                // The html flow fits 60 plus 30 units across in a width of 100. The third child
                // would reach 120, so it wraps to a new line at y 20, the height of the tallest
                // child on the first line.
                var Flow = Base.GetWidget("flow").Widgets;
                Assert.Equal(new Vector2(0, 0), Flow[0].Position);
                Assert.Equal(new Vector2(60, 0), Flow[1].Position);
                Assert.Equal(new Vector2(0, 20), Flow[2].Position);

                // With expand on the parent, the child fills the whole 80 by 60 and its own x and
                // y of 5 are dropped.
                XULWidget Fill = Base.GetWidget("fill").Widgets[0];
                Assert.Equal(Vector2.Zero, Fill.Position);
                Assert.Equal(new Vector2(80, 60), Fill.Size);
            });
        }

        [Fact]
        public void ABoxIsDrawnAtItsRectangleScaledToTheWindow()
        {
            Host.Run("<widget><box x='100' y='50' width='200' height='100'/></widget>", Game =>
            {
                // The position is truncated, while the size is rounded by adding 0.499 before
                // truncating. With a Scale of 2, Left is 200 and Top is 100, so Right is 600 and
                // Bottom is 300. The checks then test the inner corner pixels and one pixel past
                // each edge.
                float Scale = Game.Window.ClientBounds.Height / 500.0f;
                int Left = (int)(100 * Scale), Top = (int)(50 * Scale);
                int Right = Left + (int)(200 * Scale + 0.499f), Bottom = Top + (int)(100 * Scale + 0.499f);

                Assert.Equal(Color.Black, Host.Pixel(Game, Left, Top));
                Assert.Equal(Color.Black, Host.Pixel(Game, Right - 1, Bottom - 1));
                Assert.Equal(Color.White, Host.Pixel(Game, Left - 1, Top));
                Assert.Equal(Color.White, Host.Pixel(Game, Right, Bottom - 1));
                Assert.Equal(Color.White, Host.Pixel(Game, Left, Bottom));
            });
        }

        [Fact]
        public void AViewCallsItsHandlerAndKeepsWhatItThrows()
        {
            Host.Run(@"<widget>
  <view viewname='test' x='100' y='50' width='200' height='100'/>
  <view viewname='broken' x='400' y='50' width='100' height='100'/>
</widget>", Game =>
            {
                // Views are looked up by viewname at draw time, so handlers added after loading
                // still run.
                BoxRenderer Called = null;
                Rectangle View = Rectangle.Empty, Viewport = Rectangle.Empty;
                Game.XULBase.AddView("test", Renderer =>
                {
                    Called = Renderer;
                    View = Renderer.Rectangle;
                    Viewport = Renderer.GraphicsDevice.Viewport.Bounds;
                });
                Game.XULBase.AddView("broken", Renderer => { throw new InvalidOperationException("view failed"); });

                Host.Draw(Game);

                // The handler gets the base's own renderer. Its Rectangle is the view scaled to
                // screen pixels, rounded the same way as a box, and the graphics viewport is set
                // to that rectangle.
                Assert.Same(Game.XULBase.Renderer, Called);
                XULBase Base = Game.XULBase;
                Assert.Equal(new Rectangle((int)Base.XULToScreen(100), (int)Base.XULToScreen(50),
                    (int)(Base.XULToScreen(200) + 0.499f), (int)(Base.XULToScreen(100) + 0.499f)), View);
                Assert.Equal(View, Viewport);
                // The broken view's exception does not escape Host.Draw; its message is kept in
                // LastExceptionString instead.
                Assert.Contains("view failed", Game.XULBase.LastExceptionString);
            });
        }

        [Fact]
        public void VariablesReadAsTextAndAsNumber()
        {
            Host.Run(@"<widget><variable variable='clicks'/>
  <variable variable='clicks' childrenfirst='true' x='100' y='50' width='200' height='100'><box/></variable>
</widget>", Game =>
            {
                XULBase Base = Game.XULBase;
                // a child of a childrenfirst variable is drawn behind its text, wider than the text
                Assert.Equal(Color.Black, Host.Pixel(Game, (int)Base.XULToScreen(100) - 2, (int)Base.XULToScreen(100)));
                // Asking for an unknown name creates a XULString, and later calls return that same
                // object. Its text and number forms convert each way: "42" reads as 42, and 7
                // reads back as "7".
                XULVariable Name = Base.GetStringVariable("name");
                Assert.IsType<XULString>(Name);
                Assert.Same(Name, Base.GetStringVariable("name"));
                Name.String = "42";
                Assert.Equal(42, Name.Single);
                Name.Single = 7;
                Assert.Equal("7", Name.String);

                XULSingle Number = new XULSingle();
                // SetVariable replaces the stored variable, and a XULSingle converts between its
                // text and number forms in the same way.
                Base.SetVariable("name", Number);
                Assert.Same(Number, Base.GetStringVariable("name"));
                XULVariable Variable = Number;
                Variable.String = "3";
                Assert.Equal(3, Variable.Single);
                Variable.Single = 5;
                Assert.Equal("5", Variable.ToString());
            });
        }

        [Fact]
        public void AFadeWidgetFadesInAfterItsTimeAndOutAfterFadeOut()
        {
            // With fadetime at 0.1 seconds, a 200 ms sleep lets the fade finish. The fade state is
            // advanced by Draw, so each check comes after a draw.
            Host.Run("<widget><fade name='fade' fadetime='0.1'/></widget>", Game =>
            {
                XULFadeWidget Fade = (XULFadeWidget)Game.XULBase.GetWidget("fade");
                Assert.False(Fade.IsFadedIn());
                Thread.Sleep(200);
                Host.Draw(Game);
                Assert.True(Fade.IsFadedIn());

                // Right after FadeOut, one draw leaves the widget neither faded in nor faded out.
                Fade.FadeOut();
                Host.Draw(Game);
                Assert.False(Fade.IsFadedIn());
                Assert.False(Fade.IsFadedOut());
                Thread.Sleep(200);
                Host.Draw(Game);
                Assert.True(Fade.IsFadedOut());
            });
        }

        [Fact]
        public void DeleteWidgetTakesTheWidgetOutAtTheNextUpdate()
        {
            Host.Run("<widget><box name='box'/></widget>", Game =>
            {
                XULWidget Box = Game.XULBase.GetWidget("box");
                XULWidget Parent = Box.Parent;
                // Deletion is deferred: the widget stays in its parent's list until the next
                // Update removes it and clears its Parent.
                Game.XULBase.DeleteWidget(Box);
                Assert.Contains(Box, Parent.Widgets);

                Game.XULBase.Update(new GameTime());
                Assert.DoesNotContain(Box, Parent.Widgets);
                Assert.Null(Box.Parent);
            });
        }
    }
}
