using Microsoft.Xna.Framework;

namespace XUL
{
    public enum Alignment {
        None,
        HTML,
        Layer,
        Horizontal,
        Vertical
    }
    public enum Positioning {
        None,
        Expand,
        Center,
        Left,
        Right
    }
    /// <summary>
    /// Called by XULViewWidget with the batch ended and the viewport set to the widget's area
    /// unless fullscreen.
    /// </summary>
    public delegate void XULView(BoxRenderer Renderer);
    public delegate XULWidget XULFactory();
    public delegate void XULEvent(int Id, string Data);

    /// <summary>
    /// Event ids that XULBase sends to the widgets' Trigger
    /// </summary>
    public static class TriggerEventType
    {
        /// <summary>
        /// Trigger overrides compare these with ==, so each value must stay distinct.
        /// </summary>
        public const uint TriggerPress = 0; // LEFT_DOWN: press or release
        public const uint TriggerHover = 1; // MOUSE_OVER
        public const uint EventKey = 2;     // key down or up, Data is the key
    }
}
