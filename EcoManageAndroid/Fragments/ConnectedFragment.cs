/*
 * Shows the screen that follows a successful connection: it tints the status bar on Lollipop and
 * later. Its Next button loads the current room's property data before setup continues. When no
 * current room is set, the button does nothing. After loading, it shows an error if the fetch
 * failed, asks the user to retry while shadow profiles are still missing, and otherwise moves on
 * to the desired home temperature step.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EcoManageLibs;
using AndroidLibs;
using EcoManageAndroid.Activities;
using Android.Graphics;
using EcoManageLibs.Backend;

namespace EcoManageAndroid.Fragments
{
	public class ConnectedFragment : BaseFragment
	{
		public static ConnectedFragment NewInstance()
		{
			var frag = new ConnectedFragment { Arguments = new Bundle() };
			return frag;
		}
		Button nextButton;
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// SetStatusBarColor exists only from API 21, so older devices skip the tint.
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				this.Activity.Window.SetStatusBarColor(Color.ParseColor("#45C9E3"));
			}
			base.OnCreateView(inflater, container, savedInstanceState);
			return inflater.Inflate(Resource.Layout.ConnectedLayout, null);
		}

		public override void handleSwipeDown()
		{
		}

		public override void handleSwipeUp()
		{
		}

		protected override void clearActionBarEvents()
		{
		}

		protected override void setUIElements()
		{
			nextButton = Activity.FindViewById<Button>(Resource.Id.nextButton);
		}

		protected override void setUIEvents()
		{
			nextButton.Click += (b, d) =>
			{
				if (RoomHandler.CurrentRoom != null)
				{
					// The callback receives whether the fetch succeeded, and the shadow profiles
					// are read inside it, after loading has finished.
					MobilePropertyDataHandler.getMobilePropertyData(RoomHandler.CurrentRoom.PropertyID, e => {
						var shadowProfiles = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom();
						if (!e)
						{
							AndroidMethods.message("Error", "Please ensure you're connected to the Internet and try again.", "OK", Activity);
						}
						else if (shadowProfiles == null || shadowProfiles.Length < 1)
						{
							AndroidMethods.message("Oops", "Data is still being loaded. Please wait a few seconds and try again.", "OK", Activity);
							// Starts a room data refresh so that a later press can find the
							// profiles; the user has to press Next again.
							Initializer.roomHandler.refreshRoomData();
						}
						else
							((ConnectedActivity)Activity).switchToFragment(DesiredTempHomeFragment.NewInstance());
					});
				}
			};
		}
	}
}
