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

            Initializer.uipreferenceHandler.setBool("geolocation_notifications", false);


            SetContentView(Resource.Layout.InitialSetup);


            geoLocationLayout = FindViewById<LinearLayout>(Resource.Id.GeoLocationButtons);
            notifyLayout = FindViewById<LinearLayout>(Resource.Id.NotificationButtons);


            Button allowButton1 = FindViewById<Button>(Resource.Id.GeoAllowButton);
            Button disallowButton1 = FindViewById<Button>(Resource.Id.GeoDenyButton);

            Button allowButton2 = FindViewById<Button>(Resource.Id.NotifyAllowButton);
            Button disallowButton2 = FindViewById<Button>(Resource.Id.NotifyDenyButton);



            allowButton1.Click += (sender, e) =>
            {
                onGeolocationChange(true);
            };

            disallowButton1.Click += (sender, e) =>
            {
                onGeolocationChange(false);
            };

            allowButton2.Click += (sender, e) =>
            {
                onNotificationChange(true);
            };

            disallowButton2.Click += (sender, e) =>
            {
                onNotificationChange(false);
            };
        }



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
            Initializer.uipreferenceHandler.setBool("geolocation_notifications", isOn);



            StartActivity(typeof(Activities.MainActivity));
        }
    }
}
