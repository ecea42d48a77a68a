/*
 * Acts as the entry screen and offers two ways in: binding a thermostat in ThermostatBindActivity
 * or scanning a QR code once. It sets itself as the app's current activity and stores itself in
 * the static self field. On each resume it registers with Initializer as the verification looper,
 * whose callbacks open the awaiting-verification screen or close both welcome screens.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Hardware;

using Android.Content.PM;
using Android.Hardware.Display;

using EcoManageLibs;
using EcoManageLibs.UIInterfaces;
using EcoManageLibs.Backend;

namespace EcoManageAndroid.Activities
{
    [Activity(Label = "Welcome", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WelcomeActivity : AppCompatActivity, IUIVerificationLooper
    {
        public static WelcomeActivity self;

        LinearLayout thermostatButton;
        LinearLayout qrButton;

        TextView clearLocalDataText;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MainApplication.currentlyActiveActivity = this;
            self = this;
            this.SetContentView(Resource.Layout.activity_welcome);

            thermostatButton = FindViewById<LinearLayout>(Resource.Id.thermostatButton);
            qrButton = FindViewById<LinearLayout>(Resource.Id.qrButton);
            clearLocalDataText = FindViewById<TextView>(Resource.Id.clearLocalDataText);

            thermostatButton.Click += (b, d) => getThermostatCode();

            qrButton.Click += (b, d) => startQRScanner();

            // When the stored email_verified flag is true, the headings change to say that access
            // was revoked, replacing the layout's own text.
            if (Initializer.uipreferenceHandler.getBool("email_verified"))
            {
                FindViewById<TextView>(Resource.Id.titleTextView).Text = "Access Revoked";
                FindViewById<TextView>(Resource.Id.smallerTextView).Text = "It appears your access to all homes has been revoked. Please re-authenticate.";
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared so that dismissWelcomeViews skips a destroyed instance.
            self = null;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Done on every resume rather than once in OnCreate, so the looper points at this
            // instance again after the user returns from another screen.
            Initializer.initializeVerificationLooper(this);
        }

        private void startQRScanner()
        {
            QRCodeScannerActivity scanner = new QRCodeScannerActivity(this, true);
            scanner.scanOnce();            
        }

        private void getThermostatCode()
        {
            StartActivity(typeof(ThermostatBindActivity));
        }

        public void beginVerificationLoop()
        {
            StartActivity(typeof(AwaitingVerificationActivity));
        }

        public void dismissWelcomeViews()
        {
            // Goes through the static fields rather than this, so it works whichever instance
            // calls it and finishes only the screens that have set them.
            if(WelcomeActivity.self != null)
                WelcomeActivity.self.Finish();

            if (ThermostatBindActivity.self != null)
                ThermostatBindActivity.self.Finish();
        }

        public void launchWelcomeView()
        {
        }

        public bool welcomeViewIsActive()
        {
            return true;
        }

        public override void OnBackPressed()
        {
            //Can't go back
        }
    }
}
