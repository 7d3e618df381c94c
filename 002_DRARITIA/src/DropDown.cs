/*
 * Each tap rebuilds the list as a new view of stacked buttons below the anchor button, and Hide
 * removes it, so one instance shows at most one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using UIKit;

namespace DRARITIA
{
    /// <summary>
    /// A list of choices that opens under a button when it is tapped; choosing one raises
    /// SelectedIndexChanged with its text and closes the list.
    /// </summary>
    public class DropDown
    {
        UIButton button;
        List<string> items;
        UIView list;

        public event EventHandler<string> SelectedIndexChanged;

        public DropDown(UIButton button, IEnumerable<string> items)
        {
            this.button = button;
            this.items = items.ToList();
            button.TouchUpInside += (sender, e) => Show();
        }

        public void Show()
        {
            // Clearing first makes a second tap replace the open list instead of stacking another
            // on top of it.
            Hide();
            var frame = button.Frame;
            // For a button at y 100 with height 40 and 3 items, the list starts at y 140 and is
            // 120 high, with rows at 0, 40 and 80.
            list = new UIView(new CGRect(frame.X, frame.Y + frame.Height, frame.Width, frame.Height * items.Count));
            for (int i = 0; i < items.Count; i++)
            {
                // Copied into a per-iteration local so each handler reports its own text rather
                // than reading the shared loop index.
                var item = items[i];
                var choice = new UIButton(UIButtonType.Custom);
                choice.Frame = new CGRect(0, frame.Height * i, frame.Width, frame.Height);
                choice.SetTitle(item, UIControlState.Normal);
                choice.TouchUpInside += (sender, e) =>
                {
                    Hide();
                    if (SelectedIndexChanged != null)
                    {
                        SelectedIndexChanged(this, item);
                    }
                };
                list.AddSubview(choice);
            }
            // The button's frame is in its superview's coordinates, so the list is added there to
            // line up under it.
            button.Superview.AddSubview(list);
        }

        public void Hide()
        {
            if (list != null)
            {
                list.RemoveFromSuperview();
                list = null;
            }
        }
    }
}
