/*
 * Shows the comfort step of the setup screens: up to four rows, one per shadow profile of the
 * selected room, each labelled with that profile's set point and a degree sign. OnCreateView only
 * inflates the layout. BaseFragment later calls setUIElements and then setUIEvents, so the views
 * are found through Activity.FindViewById once the view is attached. The next button hands control
 * to AllSetupElocateFragment through the hosting ConnectedActivity. Swipes and action-bar cleanup
 * do nothing here.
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
using EcoManageLibs.Backend;
using AndroidLibs;

namespace EcoManageAndroid.Fragments
{
    public class AllSetupComfortFragment : BaseFragment
    {
        /// <summary>
        /// Assigned in setUIElements; setUIEvents subscribes to it, so it must be found first.
        /// </summary>
        Button nextButton;

        /// <summary>
        /// Row containers, one per profile slot; a row whose index has no profile is set to Gone.
        /// </summary>
        LinearLayout profile1Layout;
        LinearLayout profile2Layout;
        LinearLayout profile3Layout;
        LinearLayout profile4Layout;

        /// <summary>
        /// Labels inside the rows that receive the set point text.
        /// </summary>
        TextView profile1Text;
        TextView profile2Text;
        TextView profile3Text;
        TextView profile4Text;


        /// <summary>
        /// Creates the fragment with an empty argument bundle, so no state is passed in.
        /// </summary>
        public static AllSetupComfortFragment NewInstance()
        {
            var frag = new AllSetupComfortFragment { Arguments = new Bundle() };

            return frag;
        }

        /// <summary>
        /// The layout is inflated with a null root, so its views are only reachable through the
        /// activity after the fragment's view is added; that is why the lookups wait for
        /// setUIElements.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            //Look at the::setUIElements() simmilar/equivelent method here
            return inflater.Inflate(Resource.Layout.AllSetupComfortScreen, null);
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
            nextButton = Activity.FindViewById<Button>(Resource.Id.AllSetupNextButton);

            
            profile1Layout = Activity.FindViewById<LinearLayout>(Resource.Id.Profile1);
            profile2Layout = Activity.FindViewById<LinearLayout>(Resource.Id.Profile2);
            profile3Layout = Activity.FindViewById<LinearLayout>(Resource.Id.Profile3);
            profile4Layout = Activity.FindViewById<LinearLayout>(Resource.Id.Profile4);


            profile1Text = Activity.FindViewById<TextView>(Resource.Id.Profile1Text);
            profile2Text = Activity.FindViewById<TextView>(Resource.Id.Profile2Text);
            profile3Text = Activity.FindViewById<TextView>(Resource.Id.Profile3Text);
            profile4Text = Activity.FindViewById<TextView>(Resource.Id.Profile4Text);



            // Profiles of the currently selected room; the array length decides how many rows
            // show.
            var shadowProfiles = Initializer.shadowProfileHandler.getShadowProfilesForSelectedRoom();

            // A row is visible only if a profile exists at its index; for example, 2 profiles
            // leave rows 1 and 2 visible and rows 3 and 4 Gone, and an empty array hides all four.
            profile1Layout.Visibility = shadowProfiles.Length > 0 ? ViewStates.Visible : ViewStates.Gone;
            profile2Layout.Visibility = shadowProfiles.Length > 1 ? ViewStates.Visible : ViewStates.Gone;
            profile3Layout.Visibility = shadowProfiles.Length > 2 ? ViewStates.Visible : ViewStates.Gone;
            profile4Layout.Visibility = shadowProfiles.Length > 3 ? ViewStates.Visible : ViewStates.Gone;

            for (int i = 0; i < shadowProfiles.Length; i++)
            {
                var profile = shadowProfiles[i];
                // Reads this profile's SetPoint setback value as an integer.
                int temp = Initializer.shadowProfileHandler.getValueFromSetbackValue(SetbackValue.SetPoint, profile);


                // A set point of 21 becomes the label "21°".
                string tempText = temp + "°";


                // The index picks the label; profiles past the fourth match no branch and are not
                // shown.
                if (i == 0)
                {
                    profile1Text.Text = tempText;
                }
                else if (i == 1)
                {
                    profile2Text.Text = tempText;
                }
                else if (i == 2)
                {
                    profile3Text.Text = tempText;
                }
                else if (i == 3)
                {
                    profile4Text.Text = tempText;
                }
            }
        }


        protected override void setUIEvents()
        {
            // Moves on to AllSetupElocateFragment. The cast needs the host to be a
            // ConnectedActivity, and throws InvalidCastException otherwise.
            nextButton.Click += (sender, e) =>
            {
                ((Activities.ConnectedActivity)Activity).switchToFragment(AllSetupElocateFragment.NewInstance());
            };
        }
    }
}
