// Stand-in for Plugin.CurrentActivity: holds the activity the app's lifecycle callbacks report.
namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Android.App.Activity Activity { get; set; }
	}

	public static class CrossCurrentActivity
	{
		public static ICurrentActivity Current { get; } = new CurrentActivity();

		class CurrentActivity : ICurrentActivity
		{
			public Android.App.Activity Activity { get; set; }
		}
	}
}
