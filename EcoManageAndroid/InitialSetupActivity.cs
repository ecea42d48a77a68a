/*
 * First-run screen that asks about geolocation and notifications. Each of its four buttons writes
 * one preference and opens MainActivity. The geolocation buttons set "geolocation_checkbox", which
 * GeofenceBroadcastReceiver reads before starting services. The notification buttons set
 * "geolocation_notifications", which OnCreate first resets to false.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ZXing.Mobile;

using ZalvaDor;

using EcoManageLibs;
using AndroidLibs;
using CrossSQL;
using CrossSQL.SQLTables;

namespace EcoManageAndroid
{
    [Activity(Label = "InitialSetupActivity")]
    public class InitialSetupActivity : Activity
    {
        LinearLayout geoLocationLayout;
        LinearLayout notifyLayout;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Reset to false each time this screen is created, before the user answers.
            Initializer.uipreferenceHandler.setBool("geolocation_notifications", false);


            SetContentView(Resource.Layout.InitialSetup);


            geoLocationLayout = FindViewById<LinearLayout>(Resource.Id.GeoLocationButtons);
            notifyLayout = FindViewById<LinearLayout>(Resource.Id.NotificationButtons);


            Button geoAllowButton = FindViewById<Button>(Resource.Id.GeoAllowButton);
            Button geoDenyButton = FindViewById<Button>(Resource.Id.GeoDenyButton);

            Button notifyAllowButton = FindViewById<Button>(Resource.Id.NotifyAllowButton);
            Button notifyDenyButton = FindViewById<Button>(Resource.Id.NotifyDenyButton);



            // Allow and deny share one handler per question, which receives the choice as a flag.
            geoAllowButton.Click += (sender, e) =>
            {
                onGeolocationChange(true);
            };

            geoDenyButton.Click += (sender, e) =>
            {
                onGeolocationChange(false);
            };

            notifyAllowButton.Click += (sender, e) =>
            {
                onNotificationChange(true);
            };

            notifyDenyButton.Click += (sender, e) =>
            {
                onNotificationChange(false);
            };
        }



        /// <summary>
        /// Both branches store the choice and then open MainActivity, so the only difference is the
        /// saved value.
        /// </summary>
        void onGeolocationChange(bool isOn)
        {
            if (isOn)
            {
                Initializer.uipreferenceHandler.setBool("geolocation_checkbox", true);

                StartActivity(typeof(Activities.MainActivity));
            }
            else
            {
                Initializer.uipreferenceHandler.setBool("geolocation_checkbox", false);

                StartActivity(typeof(Activities.MainActivity));
            }
        }

        void onNotificationChange(bool isOn)
        {
            // Stores the choice directly and opens MainActivity, whichever answer was given.
            Initializer.uipreferenceHandler.setBool("geolocation_notifications", isOn);



            StartActivity(typeof(Activities.MainActivity));
        }
    }
}
