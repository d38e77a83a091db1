/*
 * Four simple widgets: a drag handle that moves a target widget with the pointer, a size handle
 * that resizes one, a plain black box, and a box that reddens when pressed. The drag and size
 * handles share one pattern: a press inside starts tracking and records the pointer position,
 * hovers while tracking change the target, and a release ends it. Their target is the widget named
 * by the dragname parameter, or the handle itself when that name is empty or not found, and it is
 * queued in Base.BringToFront when a drag starts. Both handles draw a solid box only when they
 * have no children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace XUL
{
    public class XULDragWidget : XULWidget
    {
        /// <summary>
        /// True between a press inside the handle and the next release.
        /// </summary>
        protected bool IsDragging = false;
        /// <summary>
        /// Pointer position recorded when the press began.
        /// </summary>
        Vector2 MousePosition;
        string DragWidgetName = "";
        protected XULDrawBox Box;

        public XULDragWidget()
        {
            Box = new XULBoxSolid(Color.Aquamarine);
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "dragname")
            {
                DragWidgetName = Value;
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event == TriggerEventType.TriggerHover | Event == TriggerEventType.TriggerPress)
            {
                this.HitTest(EventData);
            }

            XULWidget Widget = this;

            // The target is looked up on every event, so a widget added after the parameter was
            // set is still found; an unknown name falls back to this handle.
            if (DragWidgetName != "")
            {
                Widget = Base.GetWidget(DragWidgetName);
                if (Widget == null)
                {
                    Widget = this;
                }
            }
            if (Event == TriggerEventType.TriggerPress)
            {
                // Only a press must land on the handle; a release anywhere ends the drag because
                // IsDragging takes On without a hit test.
                if (EventData.On == true)
                {
                    if (this.HitTest(EventData) == false)
                    {
                        return false;
                    }
                }
                IsDragging = EventData.On;
                if (EventData.On)
                {
                    MousePosition = EventData.Position;
                    // then, move it
                    Base.BringToFront.Add(Widget);
                    return true;
                }
            }
            if (Event == TriggerEventType.TriggerHover)
            {
                if (IsDragging == true)
                {
                    // Moves the target by the pointer's offset from MousePosition, then calls
                    // ContrainPositionToParent on it.
                    Widget.Position = Widget.Position + (EventData.Position - MousePosition);
                    Widget.ContrainPositionToParent();
                }
            }

            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            // The aquamarine box is drawn only when there are no children to draw instead.
            if (this.Widgets.Count() == 0)
            {
                Box.Draw(Renderer);
            }
            DrawChildren(Renderer);
        }
    }

    public class XULSizeWidget : XULWidget
    {
        bool IsDragging = false;
        Vector2 MousePosition;

        string DragWidgetName = "";
        protected XULDrawBox Box;

        public XULSizeWidget()
        {
            Box = new XULBoxSolid(Color.Aquamarine);
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "dragname")
            {
                DragWidgetName = Value;
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event == TriggerEventType.TriggerHover | Event == TriggerEventType.TriggerPress)
            {
                this.HitTest(EventData);
            }

            XULWidget Widget = this;

            if (DragWidgetName != "")
            {
                Widget = Base.GetWidget(DragWidgetName);
                if (Widget == null)
                {
                    Widget = this;
                }
            }
            if (Event == TriggerEventType.TriggerPress)
            {
                if (EventData.On == true)
                {
                    if (this.HitTest(EventData) == false)
                    {
                        return false;
                    }
                }
                // Same start and stop rules as the drag handle: a release anywhere clears
                // IsDragging.
                IsDragging = EventData.On;
                if (EventData.On)
                {
                    MousePosition = EventData.Position;
                    // then, move it
                    Base.BringToFront.Add(Widget);
                    return true;
                }
            }
            if (Event == TriggerEventType.TriggerHover)
            {
                if (IsDragging == true)
                {
                    // Size grows by the pointer movement since the last hover, and MousePosition
                    // then moves on: a pointer going from (100,100) to (110,105) adds (10,5).
                    // Children are realigned to the new size.
                    Widget.Size = Widget.Size + (EventData.Position - MousePosition);
                    Widget.AlignChildren();
                    MousePosition = EventData.Position;
                }
            }

            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            if (this.Widgets.Count() == 0)
            {
                Box.Draw(Renderer);
            }
            DrawChildren(Renderer);
        }
    }

    public class XULBoxWidget : XULWidget
    {
        Color BoxColor = Color.Black;

        public XULBoxWidget()
        {
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            // Ignores every event.
            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            // Fills the whole rectangle with black using the single-colour texture, before
            // children draw over it.
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, Renderer.Rectangle, BoxColor);

            this.DrawChildren(Renderer);
        }
    }

    public class XULBoxColorWidget : XULWidget
    {
        Color BoxColor = Color.AntiqueWhite;

        public XULBoxColorWidget()
        {
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event != TriggerEventType.TriggerPress)
                return false;

            if (this.HitTest(EventData) == false)
                return false;
            
            // Each press on it adds 50 to the red channel; a release changes nothing, and every
            // event returns false.
            if (EventData.On)
                BoxColor.R += 50;

            return false;
        }

        public override void Draw(BoxRenderer Renderer)
        {
            Renderer.SpriteBatch.Draw(Renderer.SingleColor, Renderer.Rectangle, BoxColor); 

            this.DrawChildren(Renderer);
        }
    }
}
