/*
 * A dimmed full-screen loading view: a black background with a large white spinner just above
 * center and a centered white message below it. The two constructors build the view at once, at
 * 0.80 or a given alpha. Show rebuilds the spinner and label on an existing instance and fades it
 * in over half a second. Hide fades the view out and lets UIKit detach it when the fade ends. Show
 * never adds the view to a superview, so it only becomes visible if a caller has already added it,
 * as InitialScreenViewController does.
 */
using System;
using CoreGraphics;
using UIKit;

namespace DRARITIA.Tools
{
    public class LoadingOverlay : UIView
    {
        #region Computed Properties
        /// <summary>
        /// Hold the spinner and label made last. Show replaces them with new ones, and Hide fades
        /// only the label stored here, along with the whole view.
        /// </summary>
        UIActivityIndicatorView activitySpinner;
        UILabel loadingLabel;
        #endregion

        #region Constructors
        public LoadingOverlay(CGRect frame, String loadingMessage) : base(frame)
        {
            // configurable bits
            BackgroundColor = UIColor.Black;
            // Alpha is fixed at 0.80 here; use the other constructor to choose it.
            Alpha = 0.80f;
            AutoresizingMask =
                UIViewAutoresizing.All;

            var labelHeight = 22;
            // The label spans the width less 10 points per side. For a 375 by 667 frame the label
            // is 355 wide at x 10 and y 353.5, while the spinner's bottom edge sits at 313.5, 20
            // points above center.
            var labelWidth = Frame.Width - 20;
            // derive the center x and y
            var centerX = Frame.Width / 2;
            var centerY = Frame.Height / 2;

            // create the activity spinner, center it horizontally and put it above center y
            activitySpinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
            activitySpinner.Frame =new CGRect(centerX - activitySpinner.Frame.Width / 2, centerY - activitySpinner.Frame.Height - 20, activitySpinner.Bounds.Size.Width, activitySpinner.Bounds.Size.Height);
            // Flexible margins on all sides keep the spinner centered when the overlay's bounds
            // change, without stretching it.
            activitySpinner.AutoresizingMask =
                UIViewAutoresizing.Bottom
                | UIViewAutoresizing.Left
                | UIViewAutoresizing.Right
                | UIViewAutoresizing.Top;
            AddSubview(activitySpinner);
            activitySpinner.StartAnimating();

            // create and configure the "Loading Data" label
            loadingLabel = new UILabel(new CGRect(centerX - (labelWidth / 2), centerY + 20, labelWidth, labelHeight));
            loadingLabel.BackgroundColor = UIColor.Clear;
            loadingLabel.TextColor = UIColor.White;
            loadingLabel.Text = loadingMessage;
            loadingLabel.TextAlignment = UITextAlignment.Center;
            loadingLabel.AutoresizingMask = UIViewAutoresizing.All;
            AddSubview(loadingLabel);
        }

        /// <summary>
        /// Same layout as the first constructor, but the starting alpha comes from the caller.
        /// </summary>
        public LoadingOverlay(CGRect frame, String loadingMessage,nfloat alpha) : base(frame)
        {
            // configurable bits
            BackgroundColor = UIColor.Black;
            Alpha = alpha;
            AutoresizingMask =
                UIViewAutoresizing.All;

            var labelHeight = 22;
            var labelWidth = Frame.Width - 20;
            // derive the center x and y
            var centerX = Frame.Width / 2;
            var centerY = Frame.Height / 2;

            // create the activity spinner, center it horizontally and put it above center y
            activitySpinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
            activitySpinner.Frame =new CGRect(centerX - activitySpinner.Frame.Width / 2, centerY - activitySpinner.Frame.Height - 20, activitySpinner.Bounds.Size.Width, activitySpinner.Bounds.Size.Height);
            activitySpinner.AutoresizingMask =
                UIViewAutoresizing.Bottom
                | UIViewAutoresizing.Left
                | UIViewAutoresizing.Right
                | UIViewAutoresizing.Top;
            AddSubview(activitySpinner);
            activitySpinner.StartAnimating();

            // create and configure the "Loading Data" label
            loadingLabel = new UILabel(new CGRect(centerX - (labelWidth / 2), centerY + 20, labelWidth, labelHeight));
            loadingLabel.BackgroundColor = UIColor.Clear;
            loadingLabel.TextColor = UIColor.White;
            loadingLabel.Text = loadingMessage;
            loadingLabel.TextAlignment = UITextAlignment.Center;
            loadingLabel.AutoresizingMask = UIViewAutoresizing.All;
            AddSubview(loadingLabel);
        }
        #endregion

        #region Custom Methods
        /// <summary>
        /// Each call replaces the spinner and label added before. The alpha argument is assigned
        /// first and then overridden by the fade, which always starts at 0 and ends at 0.80.
        /// </summary>
        public void Show(CGRect frame, string loadingMessage,nfloat alpha)
        {
            activitySpinner?.RemoveFromSuperview();
            loadingLabel?.RemoveFromSuperview();
            //time to create and configure the overlay
            // configurable bits
            BackgroundColor = UIColor.Black;
            Alpha = alpha;
            AutoresizingMask =
                UIViewAutoresizing.All;

            var labelHeight = 22;
            var labelWidth = Frame.Width - 20;
            // derive the center x and y
            var centerX = Frame.Width / 2;
            var centerY = Frame.Height / 2;

            // create the activity spinner, center it horizontally and put it above center y
            activitySpinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
            activitySpinner.Frame = new CGRect(centerX - activitySpinner.Frame.Width / 2, centerY - activitySpinner.Frame.Height - 20, activitySpinner.Bounds.Size.Width, activitySpinner.Bounds.Size.Height);
            activitySpinner.AutoresizingMask =
                UIViewAutoresizing.Bottom
                | UIViewAutoresizing.Left
                | UIViewAutoresizing.Right
                | UIViewAutoresizing.Top;
            AddSubview(activitySpinner);
            activitySpinner.StartAnimating();

            // create and configure the "Loading Data" label
            loadingLabel = new UILabel(new CGRect(centerX - (labelWidth / 2), centerY + 20, labelWidth, labelHeight));
            loadingLabel.BackgroundColor = UIColor.Clear;
            loadingLabel.TextColor = UIColor.White;
            loadingLabel.Text = loadingMessage;
            loadingLabel.TextAlignment = UITextAlignment.Center;
            loadingLabel.AutoresizingMask = UIViewAutoresizing.All;
            AddSubview(loadingLabel);

            //and finally animate it in to place
            loadingLabel.Alpha = 0;
            Alpha = 0;
            UIView.BeginAnimations("FadeIn");
            UIView.SetAnimationDuration(0.5);
            loadingLabel.Alpha = 1f;
            Alpha = 0.80f;
            UIView.CommitAnimations();
        }

        public void Hide()
        { //break down our animation
            UIView.BeginAnimations("FadeOut");
            UIView.SetAnimationDuration(0.5);
            UIView.SetAnimationDelegate(this);
            // The selector names UIView's native removeFromSuperview, which this view answers as
            // its own animation delegate, so the overlay leaves its superview once the 0.5 second
            // fade finishes.
            UIView.SetAnimationDidStopSelector(new ObjCRuntime.Selector("removeFromSuperview"));
            loadingLabel.Alpha = 0;
            Alpha = 0f;
            UIView.CommitAnimations();
        }


        /// <summary>
        /// Detaches the overlay immediately, with no fade.
        /// </summary>
        void removeFromSuperview()
        {
            RemoveFromSuperview();
        }
        #endregion
    }
} // LoadingOverlay
