using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EcoManageLibs;
using EcoManageLibs.UIInterfaces;
using EcoManageAndroid.Fragments;

namespace EcoManageAndroid.Activities
{
    /// <summary>
    /// The launcher: registers the platform handlers, starts the backend and routes (not paired → Welcome,
    /// e-mail not verified → Verify, else the thermostat view). It hosts the main screens under its action bar;
    /// the toolbar's navigation button opens the navigation list.
    /// </summary>
    [Activity(Label = "EcoManage", MainLauncher = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity, IUIVerificationLooper
    {
        /// <summary>
        /// The screen that receives up/down swipes.
        /// </summary>
        public static BaseFragment currentBaseFragment;

        // The navigation list: position → screen.
        static readonly string[] screenNames = { "Thermostat", "Scenes", "Users", "Devices", "Settings", "Notifications", "Location",
            "Default Mode", "eSense", "Support", "Schedule", "Vacation", "Impact", "Blank" };
        /// <summary>
        /// Must stay in the same order and length as screenNames; one index selects from both.
        /// </summary>
        static readonly Func<BaseFragment>[] screens = { RoomFragment.NewInstance, ScenesFragment.NewInstance, UsersFragment.NewInstance,
            DeviceGroupFragment.NewInstance, SettingsFragment.NewInstance, NotificationFragment.NewInstance, LocationFragment.NewInstance,
            DefaultModeFragment.NewInstance, ESenseFragment.NewInstance, SupportFragment.NewInstance, ScheduleFragment.NewInstance,
            VacationFragment.NewInstance, ImpactFragment.NewInstance, BlankFragment.NewInstance };
        static readonly int MIN_DISTANCE = 150;

        public Button topButton;
        public Button navEditButton;
        public TextView title;
        public TextView propTitle;
        public Spinner topSpinner;
        public LinearLayout customActionView;
        public AlertDialog.Builder builder;

        BaseFragment screen;
        /// <summary>
        /// -1 means Back leaves through the base class.
        /// </summary>
        int parentItem = -1;
        float y1;

        protected override int LayoutResource => Resource.Layout.activity_main;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Initializer.initializeInterfaces(MainApplication.app, MainApplication.app, MainApplication.app);
            Initializer.igeolocationHandler = MainApplication.app;
            Initializer.initializeVerificationLooper(this);
            if (Initializer.deviceHandler == null) // one backend a process: a second MainActivity (InitialSetup starts one) keeps its data
                Initializer.initializeBackend();

            topButton = FindViewById<Button>(Resource.Id.topButton);
            navEditButton = FindViewById<Button>(Resource.Id.navEditButton);
            title = FindViewById<TextView>(Resource.Id.title);
            propTitle = FindViewById<TextView>(Resource.Id.propTitle);
            topSpinner = FindViewById<Spinner>(Resource.Id.topSpinner);
            customActionView = FindViewById<LinearLayout>(Resource.Id.customActionView);
            builder = new AlertDialog.Builder(this);

            propTitle.Click += (b, d) => builder.Show();
            FindViewById<ImageButton>(Resource.Id.navigationButton).Click += (b, d) =>
                new AlertDialog.Builder(this).SetItems(screenNames, (s, e) => externalNavigation(e.Which)).Show();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Registered again on each resume, so the looper is the resumed instance.
            Initializer.initializeVerificationLooper(this);
            // Before any screen is shown here, the previous value is kept.
            currentBaseFragment = screen ?? currentBaseFragment;
            if (!Initializer.uipreferenceHandler.getBool("is_authed"))
                launchWelcomeView();
            else if (!Initializer.uipreferenceHandler.getBool("email_verified"))
                beginVerificationLoop();
            else if (screen == null)
            {
                Initializer.roomHandler.refreshRoomData(); // the rooms and this phone's rights as the server holds them now
                externalNavigation(0);
            }
        }

        /// <summary>
        /// Shows the screen at position in the navigation list. item is the entry it is opened from (Default Mode from
        /// Settings, the Automate target from Scenes): Back returns there.
        /// </summary>
        public void externalNavigation(int position, int item = -1)
        {
            // A screen opened from itself gets no parent. Example: externalNavigation(7, 4) opens
            // Default Mode, and Back returns to Settings.
            parentItem = item == position ? -1 : item;
            screen = screens[position]();
            title.Text = screenNames[position];
            title.Visibility = ViewStates.Visible;
            propTitle.Visibility = ViewStates.Gone; // the screens that pick a room show it again
            // No back stack; Back is handled through parentItem.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.main_fragment_section, screen).Commit();
        }

        public override void OnBackPressed()
        {
            // One level only: externalNavigation(parentItem) resets parentItem to -1.
            if (parentItem >= 0)
                externalNavigation(parentItem);
            else
                base.OnBackPressed();
        }

        public void handleSwipeUpDown(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Down)
                y1 = e.Event.GetY();
            else if (e.Event.Action == MotionEventActions.Up && Math.Abs(e.Event.GetY() - y1) > MIN_DISTANCE && currentBaseFragment != null)
            {
                // Y grows downward, so a larger Y on Up is a swipe down. It must travel more than
                // 150 px.
                if (e.Event.GetY() > y1)
                    currentBaseFragment.handleSwipeDown();
                else
                    currentBaseFragment.handleSwipeUp();
            }
        }

        public void beginVerificationLoop()
        {
            StartActivity(typeof(AwaitingVerificationActivity));
        }

        public bool welcomeViewIsActive()
        {
            // Counts the verification screen too.
            return WelcomeActivity.self != null || AwaitingVerificationActivity.isActive;
        }

        public void launchWelcomeView()
        {
            StartActivity(typeof(WelcomeActivity));
        }

        public void dismissWelcomeViews()
        {
            WelcomeActivity.self?.dismissWelcomeViews();
        }
    }
}
