/*
 * Hosts a stack of fragments in one container and moves through the setup fragments on a leftward
 * swipe. switchToFragment replaces the container's fragment and records the change on the back
 * stack, starting with ConnectedFragment. OnBackPressed and OnTouchEvent both read the static
 * currentBaseFragment to decide what to do. On ConnectedFragment or AllSetupControlFragment a back
 * press does nothing; elsewhere it pops the stack.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Widget;
using System;
using System.Timers;
using Android.Runtime;
using Java.Interop;
using Android.Views.InputMethods;
using Android.Net.Wifi;
using AndroidLibs;
using Android.Webkit;
using Android.Views;
using Android.Util;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using EcoManageLibs;
using MRVM = ZalvaDor.MobileRoomViewModels.MobileRoomViewModel;
using ZXing.Mobile;
using ZXing;
using ZalvaDor;
using static Android.Views.GestureDetector;
using static Android.Widget.AdapterView;
using EcoManageLibs.Backend;
using EcoManageAndroid.Fragments;

namespace EcoManageAndroid.Activities
{
	[Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ConnectedActivity : AppCompatActivity
	{
		public static BaseFragment currentBaseFragment;

		float x1;
		float x2;
		/// <summary>
		/// Minimum horizontal travel for a swipe, in the pixel units that GetX returns.
		/// </summary>
		static readonly int MIN_DISTANCE = 150;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.Connected);
			switchToFragment(ConnectedFragment.NewInstance());
		}

		public void switchToFragment(Android.Support.V4.App.Fragment fragment)
		{
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.main_fragment_section, fragment).AddToBackStack(null).Commit();
		}

		public override void OnBackPressed()
		{
			// Pops only when the current fragment is neither ConnectedFragment nor
			// AllSetupControlFragment; a null current fragment pops too.
			if (currentBaseFragment == null || currentBaseFragment.GetType() != typeof(ConnectedFragment))
			{
				if (currentBaseFragment == null || currentBaseFragment.GetType() != typeof(AllSetupControlFragment))
				{
					SupportFragmentManager.PopBackStack();
				}
			}
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					{
						x1 = e.GetX();
						break;
					}

				case MotionEventActions.Up:
					{
						x2 = e.GetX();

						// Example: down at x=400 and up at x=200 gives -200; its size of 200
						// exceeds 150 and x2 < x1, so it counts as a leftward swipe. Rightward
						// swipes are ignored.
						float valueX = x2 - x1;
						if (Math.Abs(valueX) > MIN_DISTANCE)
						{
							if (x2 < x1)
							{
								// Leftward swipes advance Control to Comfort to Elocate to
								// Ecosense; on Ecosense or any other fragment nothing happens.
								if (currentBaseFragment != null && currentBaseFragment.GetType() == typeof(AllSetupControlFragment))
								{
									switchToFragment(AllSetupComfortFragment.NewInstance());
								}
								else if (currentBaseFragment != null && currentBaseFragment.GetType() == typeof(AllSetupComfortFragment))
								{
									switchToFragment(AllSetupElocateFragment.NewInstance());
								}
								else if (currentBaseFragment != null && currentBaseFragment.GetType() == typeof(AllSetupElocateFragment))
								{
									switchToFragment(AllSetupEcosenseFragment.NewInstance());
								}
							}
						}

						break;
					}
			}

			return false;
		}
	}
}
