using UIKit;

namespace DRARITIA
{
    /// <summary>
    /// Border drawing for the menu buttons and chart panels.
    /// </summary>
    public static class CustomCoreGraphic
    {
        /// <summary>
        /// Gives the view a border of that colour and width; the corners stay as drawn.
        /// </summary>
        public static void DrawCustomBorderForView(UIView view, UIColor color, int width, UIRectCorner corners)
        {
            view.Layer.BorderColor = color.CGColor;
            view.Layer.BorderWidth = width;
        }
    }
}
