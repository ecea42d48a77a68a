/*
 * Common base for the app's fragments. When the host activity is created, it registers itself as
 * the current fragment on both MainActivity and ConnectedActivity. It then runs setUIElements
 * followed by setUIEvents on the UI thread, and runs clearActionBarEvents when destroyed.
 * Subclasses must also supply swipe handlers.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ZalvaDor;
using ZalvaDor.JSONObjects;
using CrossSQL.SQLTables;
using CrossSQL;
using AndroidLibs;
using EcoManageAndroid.Activities;

namespace EcoManageAndroid.Fragments
{
    public abstract class BaseFragment : Android.Support.V4.App.Fragment
    {
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);



            // Both static slots point at the newest fragment, whichever activity hosts it.
            MainActivity.currentBaseFragment = this;
            ConnectedActivity.currentBaseFragment = this;



            // Views are looked up before events are attached, because subclasses subscribe to the
            // fields that setUIElements assigns.
            Activity.RunOnUiThread(() =>
            {
                setUIElements();
                setUIEvents();
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();


            clearActionBarEvents();
        }


        protected abstract void setUIElements();
        protected abstract void setUIEvents();

        protected abstract void clearActionBarEvents();


        public abstract void handleSwipeDown();
        public abstract void handleSwipeUp();


        /// <summary>
        /// A plain cast of the host, so it throws InvalidCastException when the fragment sits in
        /// another activity type.
        /// </summary>
        public MainActivity MainActivity
        {
            get
            {
                return (MainActivity)Activity;
            }
        }
    }
}
