/*
 * Shows the support screen, whose single contact button opens an email to the support address with
 * a fixed subject through AndroidMethods.sendEmail. NewInstance gives each fragment an empty
 * argument bundle. The remaining BaseFragment hooks are overridden without any behaviour.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidLibs;

using EcoManageAndroid.Activities;

namespace EcoManageAndroid.Fragments
{
    public class SupportFragment : BaseFragment
	{
        Button contactButton;

        public static SupportFragment NewInstance()
        {
            var fragment = new SupportFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.Support, null);
        }
        protected override void setUIElements()
        {
            // The button is found through the Activity, so the Support layout must already be
            // attached when this runs.
            contactButton = Activity.FindViewById<Button>(Resource.Id.support_contact_button);
        }

        protected override void setUIEvents()
        {
            // The recipient and subject are fixed strings. Activity is passed in so that sendEmail
            // has a context to start from.
            contactButton.Click += (object b, EventArgs d) =>
            {
                AndroidMethods.sendEmail(Activity, "mobile-support@example.com", "Support Needed for EcoSmart Mobile");
            };
        }

        protected override void clearActionBarEvents()
        {
        }

        public override void handleSwipeDown()
        {
        }

        public override void handleSwipeUp()
        {
        }
    }
}
