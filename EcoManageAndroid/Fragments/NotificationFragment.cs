/*
 * Shows notification preferences as a list. On creation the fragment registers itself with
 * Initializer as the notification handler, and during UI setup it asks that handler to fill the
 * screen. Each setNotificationCheckbox call adds a preference row to a private list, and that list
 * is bound to the ListView through a PreferenceAdapter on the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using EcoManageLibs;
using EcoManageLibs.UIInterfaces;
using EcoManageLibs.Backend;

using EcoManageAndroid.Adapters;

namespace EcoManageAndroid.Fragments
{
    public class NotificationFragment : BaseFragment, IUINotificationsHandler
    {
        private ListView table;
        /// <summary>
        /// These are the rows for the adapter. The only code that changes this list is
        /// setNotificationCheckbox, so it holds the title header followed by one checkbox row per
        /// call.
        /// </summary>
        private List<BasePreferenceObject> checkBoxPreferences= new List<BasePreferenceObject>();

        public static NotificationFragment NewInstance()
        {
            var frag1 = new NotificationFragment { Arguments = new Bundle() };
            return frag1;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // setUIElements reaches this fragment through Initializer.notificationHandler, so the
            // registration has to happen here first.
            Initializer.initializeNotificationHandler(this);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                         Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.NotificationLayout, null);
            return view;
        }


        protected override void setUIElements(){
            table=Activity.FindViewById<ListView>(Resource.Id.notifications_parent_table);
            Initializer.notificationHandler.setNotificationScreen();
            // ToArray runs inside the lambda, so it copies the rows present when the UI thread
            // executes it. Rows added after that need a new adapter to appear.
            Activity.RunOnUiThread(()=>{
                table.Adapter=new PreferenceAdapter(Activity, checkBoxPreferences.ToArray());
            });


        }
        protected override void setUIEvents(){
            
        }

        public void setNotificationCheckbox(string title,string description,string key, bool enabled)
        {
            // The header is inserted only when the list is empty. For example, three calls on an
            // empty list leave the header plus three checkbox rows, four entries in all.
            if (checkBoxPreferences.Count<1)
            {
                checkBoxPreferences.Add(new TitleOnlyPreferenceObject("Notification Types"));
            }
            CheckBoxPreferenceObject checkBoxObj = new CheckBoxPreferenceObject(key, title, description);
            checkBoxPreferences.Add(checkBoxObj);

        }
        public void clearNotificationScreen()
        {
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
