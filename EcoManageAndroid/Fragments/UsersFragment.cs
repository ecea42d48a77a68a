/*
 * Lists the users of the current home and lets master users open the QR-code screen. setUIElements
 * registers this fragment with the user handler before calling initialize, and the handler returns
 * its data through displayUsers. The add button is MainActivity's static topButton. OnResume shows
 * it only for master users, and OnDestroy hides it. Its click handler is a named method, so
 * clearActionBarEvents can detach exactly what setUIEvents attached.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using ZalvaDor.JSONObjects;

using EcoManageAndroid.Activities;
using EcoManageAndroid.Adapters;

using EcoManageLibs.UIInterfaces;

using Plugin.CurrentActivity;

using System;

using ZXing.Mobile;

namespace EcoManageAndroid.Fragments
{
    public class UsersFragment : BaseFragment, IUIUsersHandler
    {
        ListView table;

        public static UsersFragment NewInstance()
        {
            var fragment = new UsersFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.Users, null);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (EcoManageLibs.Initializer.qrCodeViewHandler.checkMasterUser())
            {
                MainActivity.topButton.Visibility = ViewStates.Visible;
            }
            else
            {
                MainActivity.topButton.Visibility = ViewStates.Gone;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            MainActivity.topButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Master users go to QRCodeViewActivity. Everyone else gets an explanatory message, so a
        /// button that is visible by mistake still cannot open the QR screen.
        /// </summary>
        private void onAddClicked(object sender, EventArgs e)
        {
            if (EcoManageLibs.Initializer.qrCodeViewHandler.checkMasterUser())
            {
                Context.StartActivity(typeof(QRCodeViewActivity));
                return;
            }

            EcoManageLibs.Initializer.uidialogHandler.message("You are not a master user", "You must have master access to a home to be able to display a QR code for others to scan.", true);
            return;
        }

        protected override void setUIElements()
        {
            // Registration comes first so the handler has this fragment to call back before
            // initialize runs.
            EcoManageLibs.Initializer.initializeUserHandler(this);

            table = Activity.FindViewById<ListView>(Resource.Id.users_list_view);
            EcoManageLibs.Initializer.userHandler.initialize();
        }

        protected override void setUIEvents()
        {
            // Positions are shifted down by one. Tapping the first row (position 0) calls
            // removeSelf. Any other row deletes the user at position minus one, so tapping
            // position 3 deletes user index 2.
            table.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                int pos = e.Position - 1;

                if(pos < 0)
                {
                    EcoManageLibs.Initializer.userHandler.removeSelf();
                    return;
                }

                EcoManageLibs.Initializer.userHandler.deleteUser(pos);
            };

            MainActivity.topButton.Click += onAddClicked;
        }

        public override void handleSwipeDown()
        {
        }

        public override void handleSwipeUp()
        {
        }

        protected override void clearActionBarEvents()
        {
            MainActivity.topButton.Click -= onAddClicked;
        }

        /// <summary>
        /// Runs on the UI thread and replaces the adapter with a new one built from jsonData, so
        /// each call redraws the whole list.
        /// </summary>
        public void displayUsers(UserForKey[] jsonData)
        {
            Activity.RunOnUiThread(() =>
            {
                table.InvalidateViews();
                table.Adapter = new UserManagementAdapter(Activity, jsonData, table);
            });
        }
    }
}
