/*
 * Builds and runs the widget tree of the XUL user interface library. XULBase is a game component:
 * it owns the root widget, the shared lookup tables, the input polling and the per-frame drawing.
 * XULWidget is the tree node that every widget type extends. Layout files are read with XmlReader,
 * and each element becomes a widget; the widget is attached to its parent before its attributes
 * are applied through SetParameter. After loading, content is loaded and AlignAll lays out the
 * tree from the top down. Each Update turns mouse and keyboard changes into events that
 * TriggerChildren passes from the topmost child downward, then applies queued deletions and
 * bring-to-front requests; Draw walks the tree with a shared BoxRenderer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;
using System.Xml;
using System.Reflection.Emit;

namespace XUL
{
    /* /////////////////////////////////////////////////
     * XUL widget library.
     * Simplifies designing nice game user interface.
     */

    /// <summary>
    /// event data packet, with event handler which will be bubbled up (default) or send to specific object.
    /// </summary>
    public class CXULEventData
    {
        /// <summary>
        /// For key events this holds the key code; SendEvent always sets it to 100.
        /// </summary>
        public uint Data;
        /// <summary>
        /// Position is in XUL units, not pixels. During dispatch, TriggerChildren moves it into the
        /// local coordinates of the widget being tested.
        /// </summary>
        public Vector2 Position = new Vector2();
        public string Name;
        public string Value;
        /// <summary>
        /// True for a press or key down and false for a release or key up. For hover events it
        /// reports whether the left button is held.
        /// </summary>
        public bool On = false;
        public bool Bubble;
    }

    /// <summary>
    /// Corresponds to the next declaration in XUL
    /// <variable name="Health" type="number"/>
    /// </summary>
    public class XULVariable
    {
        public virtual string ToString()
        {
            return "";
        }

        /// <summary>
        /// The subclasses hide this property instead of overriding it, so the base property casts
        /// to the runtime type to reach their version. For any other subclass the getter falls back
        /// to ToString and the setter does nothing.
        /// </summary>
        public string String
        {
            get
            {
                return ToString();
            }
            set
            {
                if (this is XULString)
                    ((XULString)this).String = value;
                if( this is XULSingle )
                    ((XULSingle)this).String = value ;
            }
        }

        /// <summary>
        /// Returns 0 for subclasses other than XULString and XULSingle, and the setter ignores
        /// them.
        /// </summary>
        public float Single
        {
            get
            {
                if (this is XULString)
                    return ((XULString)this).Single;
                if (this is XULSingle)
                    return ((XULSingle)this).Single;

                return 0;
            }

            set
            {
                if (this is XULString)
                    ((XULString)this).Single = value;
                if (this is XULSingle)
                    ((XULSingle)this).Single = value;
            }
        }
    }

    public class XULSingle : XULVariable
    {
        private float Value;

        public string String
        {
            get
            {
                return Value.ToString();
            }
            set
            {
                // This parses with the current thread culture, unlike XULWidget.ToSingle, which
                // uses the en-US number format.
                Value = Convert.ToSingle(value);
            }
        }

        public float Single
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
    
    
    public class XULString : XULVariable
    {
        public XULString()
        {
            Value = "";
        }

        public string String
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        public float Single
        {
            get
            {
                // Throws a FormatException if the text is not numeric, and that includes the empty
                // string a new XULString starts with.
                return Convert.ToSingle(Value);
            }
            set
            {
                Value = value.ToString();
            }
        }

        public XULString(string S)
        {
            Value = S;
        }

        public override string ToString()
        {
            return Value;
        }

        private string Value = "";
    }

    /// <summary>
    /// Base class for input device handlers registered in XULBase.DeviceTypes. Every hook here is
    /// empty, and EnumerateDevices returns an empty list.
    /// </summary>
    public class XULDeviceType
    {
        public string DeviceType = "default";

        protected XULBase Base;

        public XULDeviceType(XULBase Base)
        {
            this.Base = Base;
        }

        public virtual void StartDraw(BoxRenderer Renderer)
        {
        }

        public virtual void Draw(BoxRenderer Renderer)
        {
        }

        public virtual void EnumerateDevices(out List<string> DeviceNames)
        {
            DeviceNames = new List<string>();
        }
    }

    /* /////////////////////////////////////////////////////////////
     * This is the core of XUL library describing a widget.
     * It also supports containment (adding child widgets under the widget) 
     * For complicated stuff it should be derived 
     */
    public class XULWidget
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Loads XML layout from file.
        /// </summary>
        /// <param name="FileName"></param>
        public XULWidget LoadFromXML(string FileName)
        {
            // The error is cleared first, so a successful load removes any message left by an
            // earlier failed load.
            Base.XMLError = "";
            try
            {
                XmlReader xmlReader = XmlReader.Create(FileName);
                // Widgets from the file are added as children of this widget. The first top-level
                // widget in the file is returned.
                XULWidget Ret = Base.LoadFromXML(this, xmlReader);
                LoadContent();
                LoadChildrenContent();
                // Layout runs only after content loading, so widgets that size themselves in
                // LoadContent are already sized when they are positioned.
                Base.AlignAll(this);

                return Ret;
            }
            catch (Exception e)
            {
                // the game goes on and draws the error over the UI
                Base.XMLError = e.Message;
                // Widgets created before the exception stay attached to the tree. XULBase.Draw
                // shows XMLError as text.
                return null;
            }
        }

        /// <summary>
        /// Sets the parameter of a widget from a string
        /// </summary> 
        public virtual bool SetParameter(string Name, string Value)
        {
            // Returning true accepts the attribute and ignores it, so a comment attribute never
            // causes an unknown-attribute error.
            if (Name == "comment")
                return true;
            if (Name == "visible")
            {
                Visible = ToBool(Value);
                return true;
            }
            // WidgetNames maps each name to one widget. The widget's old name is removed first,
            // then any other widget holding the new name is removed, because Dictionary.Add would
            // throw on a duplicate key. The last widget to claim a name wins.
            if (Name == "name")
            {
                if (!string.IsNullOrEmpty(this.Name))
                    Base.WidgetNames.Remove(this.Name);

                this.Name = Value;
                Base.WidgetNames.Remove(this.Name);
                Base.WidgetNames.Add(this.Name, this);
                return true;
            }
            if (Name == "width")
            {
                Size.X = ToSingle(Value);
                return true;
            }
            if (Name == "height")
            {
                Size.Y = ToSingle(Value);
                return true;
            }
            if (Name == "x")
            {
                Position.X = ToSingle(Value);
                return true;
            }
            if (Name == "y")
            {
                Position.Y = ToSingle(Value);
                return true;
            }

            // An unrecognised value throws, and the exception reaches the catch in LoadFromXML.
            if (Name == "alignment")
            {
                switch( Value )
                {
                    case  "none": Alignment = XUL.Alignment.None; break;
                    case "html" : Alignment = XUL.Alignment.HTML; break;
                    case "layer": Alignment = XUL.Alignment.Layer; break;
                    case "horizontal": Alignment = XUL.Alignment.Horizontal; break;
                    case "vertical" : Alignment = XUL.Alignment.Vertical; break;
                    default:
                        throw new Exception("Invalid alignment type '" + Value + "'");                     
                }
                return true;
            }
            if (Name == "expand")
            {
                Expand = ToBool(Value);
                return true;
            }
            // A false result makes the XML loader throw an unknown-attribute error. Derived
            // SetParameter methods return this method's result for attribute names they do not
            // handle.
            return false;
        }

        public Vector2 GetCenter()
        {
            return new Vector2(Position.X + Size.X * 0.5f, Position.Y + Size.Y * 0.5f);
        }

        public void SetCenterPosition( Vector2 Center )
        {
            // Example: a widget of size 40x20 centred at (100, 50) gets Position (80, 40).
            Position = Center - Size / 2;
        }

        /// <summary>
        /// Converts value to single using correct formatting of the XUL widget
        /// </summary>
        public float ToSingle( string Value )
        {
            // Needs Base to be set, which AddChild does. The en-US format means "1.5" parses as
            // one and a half whatever the machine's culture.
            return Convert.ToSingle(Value, Base.LocaleFormat);
        }
        public byte ToByte( string Value )
        {
            return Convert.ToByte(Value, Base.LocaleFormat);
        }
        public bool ToBool( string Value )
        {
            // Only the exact strings "1" and "true" count as true; "True" or "yes" give false.
            return (Value == "1") || (Value == "true");
        }


        /// <summary>
        /// Is the pointer on this widget?
        /// </summary>
        public bool HitTest(CXULEventData EventData)
        {
            // Expects the position to be in this widget's local coordinates, as it is inside
            // Trigger called from TriggerChildren. Both edges are inclusive, so X must lie in
            // 0..Size.X.
            if (EventData.Position.X < 0 || EventData.Position.Y < 0)
                return false;
            if (EventData.Position.X > Size.X)
                return false;
            if (EventData.Position.Y > Size.Y)
                return false;
            
            return true ;
        }

        /// <summary>
        /// Standard widget children handling code
        /// </summary>
        public void RemoveChild(XULWidget Child)
        {
            Widgets.Remove(Child);
            Child.Parent = null;
        }

        public void AddChild(XULWidget Child)
        {
            // A widget has at most one parent, so it is removed from its old parent's list before
            // it joins this one.
            if (Child.Parent != null)
                Child.Parent.RemoveChild(Child);
            Child.Parent = this;
            
            // The child inherits the root's XULBase. SetParameter, ToSingle and LoadContent all
            // reach shared state through it.
            Child.Base = Base;

            Widgets.Add(Child);
            // Initialize runs after Parent and Base are set, so an override can use both.
            Child.Initialize();
        }

        public void Clear()
        {
            Widgets.Clear();
            // After Clear, AlignChildren treats this widget like None alignment: children are
            // stretched only if Expand is set.
            Alignment = Alignment.Layer;
        }

        public void LoadChildrenContent()
        {
            LoadContent();
            foreach (XULWidget W in Widgets)
                W.LoadChildrenContent();
        }

        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Enumerates the widgets and check if any wants to handle the event
        /// </summary>
        public virtual bool TriggerChildren(uint Event, CXULEventData EventData)
        {
            // Makes the position relative to this widget before the children see it. Each level
            // subtracts its own Position, so a child gets coordinates relative to its parent's
            // origin.
            EventData.Position = EventData.Position - Position;

            // Children are tried from last to first. The last child is drawn on top, so the
            // topmost widget gets the first chance to consume the event. Hidden children and their
            // subtrees are skipped.
            for (int Index = Widgets.Count - 1; Index >= 0; Index--)
            {
                XULWidget Widget = Widgets[Index];
                if (!Widget.Visible)
                    continue;
                if (Widget.TriggerChildren(Event, EventData))
                    return true;
            }
            // This widget handles the event only after none of its children consumed it.
            if (Trigger(Event, EventData))
                return true;

            // The shift is undone only on the false path, so the parent keeps working in its own
            // coordinates. When the event is consumed, EventData is left holding the local
            // position.
            EventData.Position = EventData.Position + Position;

            return false;
        }
        
        public virtual bool Trigger(uint Event, CXULEventData EventData)
        {
            return false;
        }

        /// <summary>
        /// Draws the gui. Usually the different widgets would override this function to implement the different behavior 
        /// </summary>
        public virtual void Draw(BoxRenderer Renderer)
        {
            DrawChildren(Renderer);
        }

        public void CalculateRectangle(BoxRenderer Renderer)
        {
            // Renderer.Rectangle is shared state that Draw methods read, so it must be computed
            // just before each widget draws. Example: with Scale 1.44, window position (10, 0),
            // Position (5, 20) and Size (10, 10), the result is X = (int)21.6 = 21, Y = (int)28.8
            // = 28, and width and height (int)(14.4 + 0.499) = 14.
            Renderer.Rectangle = new Rectangle((int)(Base.XULToScreen(Renderer.CurrentWindowPosition.X + Position.X)),
                (int)(Base.XULToScreen(Renderer.CurrentWindowPosition.Y + Position.Y)), 
                (int)(Base.XULToScreen(Size.X) + 0.499f),
                (int)(Base.XULToScreen(Size.Y) + 0.499f));
        }

        /// <summary>
        /// Draw all visible subwidgets, offset by this widget's position and scroll
        /// </summary>
        /// <param name="Renderer">Engine that draws the widgets</param>
        public void DrawChildren(BoxRenderer Renderer)
        {
            // CurrentWindowPosition accumulates the origin of each ancestor, offset by its Scroll.
            // It is restored afterwards so that siblings further up the tree draw from the right
            // origin.
            Renderer.CurrentWindowPosition = Renderer.CurrentWindowPosition + Position - Scroll;
            
            foreach (XULWidget Widget in Widgets)
            {
                if (Widget.Visible == false)
                    continue;
                
                // A child's Draw that calls DrawChildren overwrites Renderer.Rectangle for its own
                // children. A widget must therefore draw its own box before calling DrawChildren.
                Widget.CalculateRectangle(Renderer);
                Widget.Draw(Renderer);
            }
            Renderer.CurrentWindowPosition = Renderer.CurrentWindowPosition - Position + Scroll;
        }


        public void ArrangeChildren()
        {
        }

        public void ContrainPositionToParent()
        {
            // Clamps the position into 0..Parent.Size - Size on each axis. If the widget is larger
            // than its parent, the second check can leave the position negative.
            if (Position.X < 0)
                Position.X = 0;
            if (Position.Y < 0)
                Position.Y = 0;
            if (Parent == null)
                return;
            if (Position.X + Size.X > Parent.Size.X)
                Position.X = Parent.Size.X - Size.X;
            if (Position.Y + Size.Y > Parent.Size.Y)
                Position.Y = Parent.Size.Y - Size.Y;
        }

        public void AlignVertical()
        {
            // Stacks the children top to bottom with Spacer between them. Example: heights 20 and
            // 30 with Spacer 5 give Y positions 0 and 25. With Expand set, every child also takes
            // this widget's full width.
            float Offset = 0;
            foreach (XULWidget Widget in Widgets)
            {
                Widget.Position.Y = Offset;
                Offset += Widget.Size.Y + Spacer;
                if (Expand)
                {
                    Widget.Position.X = 0;
                    Widget.Size.X = Size.X;
                }
            }
        }

        public void AlignHorizontal()
        {
            float Offset = 0;
            foreach (XULWidget Widget in Widgets)
            {
                Widget.Position.X = Offset;
                Offset += Widget.Size.X + Spacer;
                if (Expand)
                {
                    Widget.Position.Y = 0;
                    Widget.Size.Y = Size.Y;
                }
            }
        }

        /// <summary>
        /// Flow layout, like inline HTML: children are placed left to right and wrap to a new row
        /// when the next one would pass this widget's width. Each row is as tall as its tallest
        /// child.
        /// </summary>
        public void AlignHTML()
        {
            float MaxSize = 0;
            float MoveX = 0;
            float MoveY = 0;

            foreach (XULWidget Widget in Widgets)
            {
                // A widget is never wrapped when it is first in a row (MoveX is 0), so a child
                // wider than the parent is still placed, alone on its row. Example: width 100,
                // child widths 40, 40, 40 and Spacer 0 put the third child at (0, row height).
                if (MoveX > 0)
                {
                    if (MoveX + Widget.Size.X > Size.X)
                    {
                        MoveX = 0;
                        MoveY = MoveY + MaxSize + Spacer;
                        MaxSize = 0;
                    }
                }

                if (Widget.Size.Y > MaxSize)
                    MaxSize = Widget.Size.Y;
                Widget.Position.X = MoveX;
                Widget.Position.Y = MoveY;
                MoveX += Widget.Size.X + Spacer ;
            }
        }

        public void AlignExpand()
        {
            foreach (XULWidget W in Widgets)
            {
                // Every child is placed at the origin with this widget's full size, stacked on top
                // of each other.
                W.Position = Vector2.Zero;
                W.Size = Size;
            }
        }

        public void AlignNone()
        {
            if (Expand == false)
                return;
            AlignExpand();
        }

        /// <summary>
        /// Layer and None share the same layout: children keep their positions unless Expand
        /// stretches them to fill this widget.
        /// </summary>
        public void AlignChildren()
        {
            switch (Alignment)
            {
                case XUL.Alignment.None:
                    AlignNone();
                    break;

                case XUL.Alignment.HTML:
                    AlignHTML();
                    break;

                case XUL.Alignment.Layer:
                    AlignNone();
                    break;

                case XUL.Alignment.Horizontal:
                    AlignHorizontal();
                    break;

                case XUL.Alignment.Vertical:
                    AlignVertical();
                    break;
            }
        }
        
        /// <summary>
        /// Default size is 10x10 XUL units with no alignment, so until attributes change it,
        /// children keep the positions they were given.
        /// </summary>
        public XULWidget()
		{
			Widgets = new List<XULWidget>() ;
            Size.X = 10;
            Size.Y = 10;
            Alignment = Alignment.None;
        }

        public XULWidget(int X, int Y, int Width, int Height)
        {
			Widgets = new List<XULWidget>() ;
            Size.X = Width;
            Size.Y = Height;
            Position.X = X;
            Position.Y = Y;
        }

		public Vector2 Size;
		public Vector2 Position;
        /// <summary>
        /// Subtracted from the children's drawing origin in DrawChildren, so a positive value moves
        /// the content up or left.
        /// </summary>
        public Vector2 Scroll;

        public bool Visible = true;

		public uint Type;

		public string Name;
        private string ID;
        
        public XULBase Base;
        public List<XULWidget> Widgets;
        public Alignment Alignment;
        public bool Expand;
        /// <summary>
        /// When set, the bring-to-front pass in Update leaves this widget's children in their
        /// current order.
        /// </summary>
        public bool OrderLock;
        /// <summary>
        /// Gap in XUL units that the horizontal, vertical and HTML layouts put between children and
        /// between HTML rows.
        /// </summary>
        public float Spacer;

		public XULWidget Parent;
    }

    public class XULDeviceWiget : XULWidget
    {
        public XULDeviceType DeviceType;

        public XULDeviceWiget()
        {
        }
    }
    

    /// <summary>
    /// Root Widget 
    /// </summary>
    public class XULBase : DrawableGameComponent
    {
        /// <summary>
        /// If no cursor should be as default cursor state of 'display'
        /// </summary>
        public bool CursorsEnabled = true;

        /// <summary>
        /// Creates a base for XUL widgets to happen
        /// </summary>
        public XULBase(Game Game, ContentManager Content)
            : base(Game)
        {
            // Numbers in layout files are parsed with the en-US number format, so the decimal
            // separator is always a dot.
            CultureInfo = new CultureInfo("en-US");
            LocaleFormat = CultureInfo.NumberFormat;
            this.Content = Content;
            Clear();
        }

        private void Clear()
        {
            BringToFront.Clear();
            // XUL space is 500 units tall, and Scale converts it to pixels. Example: a 1280x720
            // window gives Scale 1.44, and the root width becomes (int)(1280 / 1.44) = 888 units.
            Scale = Game.Window.ClientBounds.Height / 500.0f;
            // The root covers the whole window in XUL units. Layer alignment with Expand stretches
            // each top-level child to the full screen.
            RootWidget = new XULWidget(0, 0, (int)(Game.Window.ClientBounds.Width / Scale), 500);
            RootWidget.Alignment = XUL.Alignment.Layer;
            RootWidget.Expand = true;
            RootWidget.Base = this;

            ViewHandlers = new Dictionary<string, XULView>();
            EventHandlers = new Dictionary<string, XULEvent>();
            WidgetNames = new Dictionary<string, XULWidget>();
            CustomTypes = new Dictionary<string, XULFactory>();
            DeviceTypes = new Dictionary<string, XULDeviceType>();
            Variable = new Dictionary<string, XULVariable>();

            // Tags that the XML loader does not know are looked up in CustomTypes, so factories
            // added here or later extend the set of tags.
            CustomTypes.Add("fade", new XULFactory(XULFadeWidget.Factory));
            CustomTypes.Add("variable", new XULFactory(XULVariableWidget.Factory));
        }

        public void SetVariable(string Name, XULVariable NewVariable)
        {
            // Removing first replaces an existing entry instead of letting Dictionary.Add throw.
            Variable.Remove(Name);
            Variable.Add(Name, NewVariable);
        }

        public void AddView(string Name, XULView View)
        {
            ViewHandlers.Remove(Name);
            ViewHandlers.Add(Name, View);
        }
        
        public void RemoveView(string Name)
        {
            ViewHandlers.Remove(Name);
        }

        public XULVariable GetStringVariable(string Name)
        {
            if (Variable.ContainsKey(Name))
                return Variable[Name];
            // A missing variable is created as an empty XULString and stored, so every later
            // lookup of the name shares that same object.
            XULString Ret = new XULString();
            Variable.Add(Name, Ret);
            return Ret;
        }

        /// <summary>
        /// Loads XML layout from file. 
        /// Layout is attached to the root widget of this class object.
        /// </summary>
        /// <param name="FileName"></param>
        public XULWidget LoadFromXML(string FileName)
        {
            // Clearing removes every widget from the previous layout before the new file is
            // attached to the root.
            RootWidget.Clear();
            return RootWidget.LoadFromXML(FileName);
        }

        public string GetXMLPositionString(XmlReader Reader)
        {
            IXmlLineInfo LineInfo = (IXmlLineInfo)Reader;
            return string.Format("at line {0}, position {1}", LineInfo.LineNumber, LineInfo.LinePosition);
        }

        /// <summary>
        /// Gets a widget by its name.
        /// </summary>
        public XULWidget GetWidget(string WidgetName)
        {
            if (WidgetNames.ContainsKey(WidgetName) == false)
                return null;
            return WidgetNames[WidgetName];
        }

        public XULDeviceType FindDevice(string DeviceTypeName)
        {
            if (DeviceTypes.ContainsKey(DeviceTypeName) == false)
                return null;
            return DeviceTypes[DeviceTypeName];
        }



        /// <summary>
        /// Recursive descent over the reader. Each call reads the children of Widget until their
        /// matching end element and returns the first widget it created, or null if there were
        /// none. Unknown tags and attributes throw, with the line and position in the message.
        /// </summary>
        public XULWidget LoadFromXML(XULWidget Widget, XmlReader Reader)
        {
            XULWidget Ret = null;
            while (Reader.Read())
            {
                switch (Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Must be read before the attribute loop, because MoveToNextAttribute
                        // moves the reader onto attribute nodes, which do not report the element's
                        // emptiness.
                        bool EmptyElement = Reader.IsEmptyElement;
                        XULWidget NewWidget;
                        switch (Reader.Name)
                        {
                            case "img":
                                NewWidget = new XULImageWidget();
                                break;
                            case "anyimg":
                                NewWidget = new XULAnyImageWidget();
                                break;

                            case "highlightimage":
                                {
                                    NewWidget = new XULHighlightImageWidget();
                                    break;
                                }


                            case "widget":
                                NewWidget = new XULWidget();
                                break;
                            case "button":
                                NewWidget = new XULButton();
                                break;
                            case "view":
                                NewWidget = new XULViewWidget();
                                break;
                                
                             case "key":
                                NewWidget = new XULKey();
                                break;
                            case "box":
                                NewWidget = new XULBoxWidget();
                                break;
                            case "drag":
                                NewWidget = new XULDragWidget();
                                break;
                            case "size":
                                NewWidget = new XULSizeWidget();
                                break;
                            case "label":
                                NewWidget = new XULLabelWidget();
                                break;
                            default:
                                if (CustomTypes.ContainsKey(Reader.Name))
                                    NewWidget = CustomTypes[Reader.Name]();
                                else
                                    throw new Exception("Unknown tag: " + Reader.Name + " " + GetXMLPositionString(Reader));
                                break;
                        }
                        // Only the first element at this level is returned; its siblings are still
                        // added to Widget.
                        if (Ret == null)
                            Ret = NewWidget;
                        // The widget is attached before its attributes are parsed, so Base is
                        // already set when SetParameter needs the locale format or WidgetNames.
                        Widget.AddChild(NewWidget);

                        while (Reader.MoveToNextAttribute())
                            if (NewWidget.SetParameter(Reader.Name, Reader.Value) == false)
                                throw new Exception(string.Format("Unknown attribute '{0}' for widget '{1}' {2}", Reader.Name, NewWidget.GetType(), GetXMLPositionString(Reader)));

                        // A non-empty element reads its own children; the recursive call returns
                        // at that element's end tag and leaves the reader after it.
                        if (EmptyElement == false)
                            LoadFromXML(NewWidget, Reader);
                        break;

                    case XmlNodeType.Text:
                        XULLabelWidget TextWidget = new XULLabelWidget();
                        Widget.AddChild(TextWidget);
                        // Text between tags becomes a label with a fixed height of 15 units and a
                        // width measured from its trimmed text.
                        TextWidget.Label = Reader.Value.Trim();
                        float FontSize = 15;
                        TextWidget.Size.Y = FontSize;
                        TextWidget.Size.X = TextWidget.GetFontWidth(FontSize);
                        break;

                    case XmlNodeType.None:
                        break;
                    case XmlNodeType.Attribute:
                        break;
                    case XmlNodeType.EndElement:
                        // The end of the element that opened this call ends this level of
                        // recursion.
                        return Ret;
                    case XmlNodeType.Entity:
                        break;
                    case XmlNodeType.EntityReference:
                        break;
                    case XmlNodeType.EndEntity:
                        break;
                    case XmlNodeType.ProcessingInstruction:
                        break;
                    case XmlNodeType.Comment:
                        break;
                    case XmlNodeType.Document:
                        break;
                    case XmlNodeType.DocumentType:
                        break;
                    case XmlNodeType.DocumentFragment:
                        break;
                    case XmlNodeType.Notation:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        break;
                    case XmlNodeType.XmlDeclaration:
                        break;
                }
            }
            return Ret;
        }

        public void AppEvent(string AppName, int EventID, string Data)
        {
            // Dictionary keys are unique, so at most one handler, the one registered under
            // AppName, receives the event.
            foreach (KeyValuePair<string, XULEvent> Handler in EventHandlers)
            {
                if( AppName == Handler.Key )
                    Handler.Value.Invoke(EventID, Data);
            }
        }

        public void AlignAll()
        {
            AlignAll(RootWidget);
        }

        public void AlignAll(XULWidget Widget)
        {
            // The parent is laid out before its children, so a size given by an Expand parent is
            // already in place when the child arranges its own children.
            Widget.AlignChildren();
            foreach (XULWidget W in Widget.Widgets)
                AlignAll(W);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The renderer needs the graphics device, which exists only from LoadContent on, so it
            // is created here rather than in the constructor.
            Renderer = new BoxRenderer(GraphicsDevice);
            if (RootWidget != null)
                RootWidget.LoadChildrenContent();
            Renderer.LoadContent(Content);
        }

        bool Trigger()
        {
            return false;
        }

        void KeyDown(Keys Key)
        {
            // Key events carry the key code and no position; Position stays at zero.
            CXULEventData EventData = new CXULEventData();
            EventData.Data = (uint)Key;
            EventData.On = true;
            RootWidget.TriggerChildren(TriggerEventType.EventKey, EventData);
        }

        void KeyUp(Keys Key)
        {
            CXULEventData EventData = new CXULEventData();
            EventData.Data = (uint)Key;
            EventData.On = false;
            RootWidget.TriggerChildren(TriggerEventType.EventKey, EventData);
        }

        public float ScreenToXUL(float Val)
        {
            return Val / Scale;
        }

        public float XULToScreen(float Val)
        {
            return Val * Scale;
        }

        public MouseState GetMouseState()
        {
            // Uses the Cursor object's state when one is set and enabled; otherwise it reads the
            // system mouse.
            if (Cursor != null && Cursor.CursorEnabled)
                return Cursor.GetState();
            return Mouse.GetState();
        }

        public override void Update(GameTime gameTime)
        {
            if (RootWidget == null)
                return;

            MouseState MouseState = GetMouseState();

            // A press or release is sent only when the button state changes. It is also sent when
            // the game is inactive if the button was down, so a release after the window loses
            // focus still reaches the widgets.
            if ((LastMouseState.LeftButton == ButtonState.Pressed) || (Game.IsActive))
            {
                if (MouseState.LeftButton != LastMouseState.LeftButton)
                {
                    CXULEventData EventData = new CXULEventData();
                    EventData.Position.X = this.ScreenToXUL(MouseState.X);
                    EventData.Position.Y = this.ScreenToXUL(MouseState.Y);
                    EventData.On = MouseState.LeftButton == ButtonState.Pressed;
                    RootWidget.TriggerChildren(TriggerEventType.TriggerPress, EventData);
                }
            }
			
			if (Game.IsActive)
			{
                // Hover events are sent only when the pointer moves and the game is active, with
                // the position converted from pixels to XUL units.
                if (MouseState.X != LastMouseState.X || MouseState.Y != LastMouseState.Y)
                {
                    CXULEventData EventData = new CXULEventData();
                    EventData.Position.X = this.ScreenToXUL(MouseState.X);
                    EventData.Position.Y = this.ScreenToXUL(MouseState.Y);
                    EventData.On = MouseState.LeftButton == ButtonState.Pressed;
                    RootWidget.TriggerChildren(TriggerEventType.TriggerHover, EventData);
                }
			
			}
            // Stored after both checks so that the next frame compares against this frame.
            LastMouseState = MouseState;

            KeyboardState KeyboardState = Keyboard.GetState();
            if (Game.IsActive)
            {
                // Comparing with the previous frame's keyboard state gives one KeyDown per new
                // press and one KeyUp per release, not a repeat on every frame the key is held.
                foreach (Keys Key in KeyboardState.GetPressedKeys())
                    if (LastKeyboardState.IsKeyUp(Key))
                        KeyDown(Key);
                foreach (Keys Key in LastKeyboardState.GetPressedKeys())
                    if (KeyboardState.IsKeyUp(Key))
                        KeyUp(Key);
            }
            LastKeyboardState = KeyboardState;

            // Removals queued by DeleteWidget happen here, after event dispatch, so no children
            // list changes while it is being walked. Each queued widget must still have a parent
            // at this point.
            foreach (XULWidget Widget in WidgetsToDelete)
                Widget.Parent.RemoveChild(Widget);
            WidgetsToDelete.Clear();

            // Now bring to front all the widgets that should be 
            foreach (XULWidget W in BringToFront)
            { 
                XULWidget Parent = W.Parent;
                if (Parent != null)
                {
                    if (Parent.OrderLock == false)
                    {
                        // Moving the widget to the end of its parent's list makes it draw last, on
                        // top, and be tested first by TriggerChildren.
                        Parent.Widgets.Remove(W);
                        Parent.Widgets.Add(W);
                    }
                }
            }
            
            // Requests last one frame; anything added during the next frame is handled by the next
            // Update.
            BringToFront.Clear();
        }

        public override void Draw(GameTime gameTime)
        {
            if (RootWidget != null)
            {
                // Begin uses Immediate mode, so widgets can change device sampler states between
                // their own draws.
                Renderer.Begin();
                RootWidget.CalculateRectangle(Renderer);
                RootWidget.Draw(Renderer);
                Renderer.End();
            }

            if (XMLError != "")
            {
                // The error text is drawn even when there is no root widget: a black copy offset
                // by one pixel, then a white copy on top, at 0.8 scale.
                Renderer.SpriteBatch.Begin();
                Renderer.SpriteBatch.DrawString(Renderer.Font, XMLError, Vector2.One, Color.Black, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                Renderer.SpriteBatch.DrawString(Renderer.Font, XMLError, Vector2.Zero, Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
                Renderer.SpriteBatch.End();
                    
            }
        }

        void Reshape()
        {
        }

        /// <summary>
        /// Queues the widget for removal at the next update
        /// </summary>
        public void DeleteWidget(XULWidget Widget)
        {
            // Removal is deferred to Update; the widget stays in the tree and keeps drawing until
            // then.
            WidgetsToDelete.Add(Widget);
        }

        public void SendEvent(int Event, string Data)
        {
            CXULEventData XULEventData = new CXULEventData();
            // Data is always 100 for these events; the caller's text goes in Value, and Position
            // stays at zero.
            XULEventData.Data = 100;
            XULEventData.Value = Data;

            RootWidget.TriggerChildren((uint)Event, XULEventData);
        }
        
        public CultureInfo CultureInfo;
        public IFormatProvider LocaleFormat;
        public string LastExceptionString = null;

        public Cursor Cursor;

        public Dictionary<string, XULView> ViewHandlers;
        public Dictionary<string, XULEvent> EventHandlers;
        public Dictionary<string, XULWidget> WidgetNames;
        public Dictionary<string, XULFactory> CustomTypes;
        public Dictionary<string, XULDeviceType> DeviceTypes;
        public Dictionary<string, XULVariable> Variable;

        /// <summary>
        /// Pixels per XUL unit, set in Clear from the window height; ScreenToXUL divides by it and
        /// XULToScreen multiplies.
        /// </summary>
        public float Scale;
        public ContentManager Content;
        public MouseState LastMouseState;
        public KeyboardState LastKeyboardState;

        public string DefaultAppName = "";

        /// <summary>
        /// This root widget fills the entire screen after being loaded
        /// </summary>
        public XULWidget RootWidget = null;

        public BoxRenderer Renderer = null;
        /// <summary>
        /// An empty string means no error. Any other value is drawn over the interface every frame
        /// until a load succeeds.
        /// </summary>
        public string XMLError = "";

        /// <summary>
        /// This list is used to test which widgets has to be sent to front.
        /// </summary>
        public List<XULWidget> BringToFront = new List<XULWidget>();

        public List<XULWidget> WidgetsToDelete = new List<XULWidget>();
    };
}
