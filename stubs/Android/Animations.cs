// Stand-in for Mono.Android's Android.Views.Animations (an animation ends after its duration, on the UI
// thread) and Android.Views.InputMethods (the soft keyboard, which the stand-in phone does not draw).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;

namespace Android.Views.Animations
{
	public interface IInterpolator { }

	public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { }

	public class AccelerateInterpolator : Java.Lang.Object, IInterpolator { }

	public class Transformation : Java.Lang.Object { }

	public abstract class Animation : Java.Lang.Object
	{
		public long Duration { get; set; }
		public IInterpolator Interpolator { get; set; }
		public int RepeatCount { get; set; }

		protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
		public virtual bool WillChangeBounds() => false;

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal virtual long Length => Duration;

		internal void Start(View view)
		{
			var device = Device.Current;
			// Unlike Android, which calls ApplyTransformation on every frame with the interpolated
			// time, this stub calls it once, with 1, after the duration times the number of runs
			// has passed.
			Task.Delay(TimeSpan.FromMilliseconds(Length * (RepeatCount + 1))).ContinueWith(_ => device.Post(() =>
			{
				ApplyTransformation(1, new Transformation());
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs());
			}));
		}

		public class AnimationEndEventArgs : EventArgs { }
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation(float fromAlpha, float toAlpha) { }
	}

	public class AnimationSet : Animation
	{
		readonly List<Animation> animations = new List<Animation>();
		public AnimationSet(bool shareInterpolator) { }
		public void AddAnimation(Animation a) => animations.Add(a);
		internal override long Length => animations.Select(a => a.Length).DefaultIfEmpty(Duration).Max();
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction { Go = 2, Search = 3, Done = 6 }

	[Flags]
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

	[Flags]
	public enum ShowFlags { Forced = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
		public bool ShowSoftInput(View view, ShowFlags flags) => true;
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
	}
}
