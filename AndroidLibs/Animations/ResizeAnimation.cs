/*
 * Grows or shrinks a view's height by writing an interpolated value into its layout parameters on
 * every frame, then requesting a new layout.
 */
using Android.Views.Animations;
using Android.Views;
namespace AndroidLibs.Animations
{
    public class ResizeAnimation : Animation
    {
        private readonly int startHeight;
        private readonly int targetHeight;
        private readonly View view;

        public ResizeAnimation(int startHeight, int targetHeight, View view)
        {
            this.startHeight = startHeight;
            this.targetHeight = targetHeight;
            this.view = view;
        }

        protected override void ApplyTransformation(float interpolatedTime,
            Transformation t)
        {
            // Linear blend: start 100, target 300 and time 0.5 give 100 + 200 * 0.5 = 200, and the
            // int cast truncates.
            var newHeight = (int)(startHeight + (targetHeight - startHeight) * interpolatedTime);
            view.LayoutParameters.Height = newHeight;
            view.RequestLayout();
        }

        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
