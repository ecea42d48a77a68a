// Stand-in for Mono.Android's small namespaces: Android.Runtime, Android.OS, Android.Util,
// Android.Content.PM, Android.Content.Res and Android.Resource (the platform's built-in row layouts).
using System;
using Android.Graphics.Drawables;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	public static class Extensions
	{
		public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
	}
}

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object { }

	public interface IBinder { }

	public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23 }

	public class Build
	{
		public class VERSION
		{
			/// <summary>
			/// Fixed at API 23 here; Android reports the device's own level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet { }

	public enum ComplexUnitType { Sp = 2 }

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; } = 2f;
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		/// <summary>
		/// Any id yields a drawable here; Android throws NotFoundException for an unknown id.
		/// </summary>
		public Drawable GetDrawable(int id) => new Drawable(id);
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}
}

namespace Android
{
	public sealed class Resource
	{
		public sealed class Layout
		{
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
		}
	}
}
