/*
 * Invisible widget that sends its event id and data to Base.AppEvent when a chosen key goes down.
 * SetParameter stores the key and the target, and Trigger watches key events only.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace XUL
{
    public class XULKey : XULWidget
    {
        string Data = "";
        string AppName = "";
        int MyEvent;

        uint TriggerKey;

        public XULKey()
        {
        }

        public override bool SetParameter(string Name, string Value)
        {
            if (Name == "appname")
            {
                this.AppName = Value;
                if (this.AppName == "default")
                {
                    this.AppName = Base.DefaultAppName;
                }
                return true;
            }
            if (Name == "key")
                {
                    // Only the first character is kept, as its character code; an empty value is
                    // not taken and falls through to the base widget.
                    if (Value.Count() > 0)
                    {
                        TriggerKey = (uint)Value[0];
                        return true;
                    }
                }

            if (Name == "eventid")
            {
                MyEvent = System.Convert.ToInt32(Value);
                return true;
            }

            return base.SetParameter(Name, Value);
        }

        public override bool Trigger(uint Event, CXULEventData EventData)
        {
            if (Event != TriggerEventType.EventKey)
                return false;

            // Only a key-down whose Data equals that code fires; key-ups and other keys are
            // ignored, and every event returns false.
            if (EventData.On && (EventData.Data == TriggerKey))
            {
                this.Base.AppEvent(this.AppName, MyEvent, this.Data);
            }

            return false;
        }

        public override void LoadContent()
        {
        }
    }
}
