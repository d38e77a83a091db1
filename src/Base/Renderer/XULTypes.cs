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
    public delegate void XULView(BoxRenderer Renderer);
    public delegate XULWidget XULFactory();
    public delegate void XULEvent(int Id, string Data);
}
