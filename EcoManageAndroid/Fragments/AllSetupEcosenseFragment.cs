/*
 * Shows the last setup screen, which is reached from AllSetupElocateFragment. It sets the status
 * bar color on Lollipop and later and inflates its layout. Its next button does not switch
 * fragments: it records that setup is complete and closes the hosting activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using CrossSQL.SQLTables;
using CrossSQL;
using EcoManageLibs;
using AndroidLibs;

namespace EcoManageAndroid.Fragments
{
    public class AllSetupEcosenseFragment : BaseFragment
    {
        Button nextButton;


        public static AllSetupEcosenseFragment NewInstance()
        {
            var frag = new AllSetupEcosenseFragment { Arguments = new Bundle() };

            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Applied only from API 21, where SetStatusBarColor exists.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Activity.Window.SetStatusBarColor(Color.ParseColor("#80bd6c"));
            }


            base.OnCreateView(inflater, container, savedInstanceState);

            //Look at the::setUIElements() simmilar/equivelent method here
            return inflater.Inflate(Resource.Layout.AllSetupEcosenseScreen, null);
        }

        public override void handleSwipeDown()
        {
            //Nothing
        }

        public override void handleSwipeUp()
        {
            // Nothing
        }


        protected override void clearActionBarEvents()
        {
            //Nothing
        }


        protected override void setUIElements()
        {
            // Found through the activity because the layout was inflated without a root.
            nextButton = Activity.FindViewById<Button>(Resource.Id.AllSetupNextButton);
        }


        protected override void setUIEvents()
        {
            nextButton.Click += (sender, e) =>
            {
                // Stores the completion flag under the key "did_compelte_setup" before the
                // activity closes.
                Initializer.uipreferenceHandler.setBool("did_compelte_setup", true);


                // Finish closes the whole hosting activity, and the setup fragments inside it go
                // with it.
                Activity.Finish();
            };
        }
    }
}
