/*
 * Collects a bind key, an email address and a full name, and hands them to the welcome handler
 * when the bind button is pressed. The activity puts itself in the static self field so that
 * WelcomeActivity can finish it. It also registers with Initializer as the thermostat binder, so
 * failures can come back through showErrorMessage, which shows the message and makes it blink.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Util;
using Android.Runtime;
using Android.Graphics;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Database.Sqlite;
using Android.Content;
using Android.Hardware;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;
using System;
using Java.Interop;
using System.Threading;

namespace EcoManageAndroid.Activities
{
    [Activity(Label = "Bind", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ThermostatBindActivity : Android.App.Activity, IUIThermostatBindHandler
    {
        public static ThermostatBindActivity self;
        TextView errorText;
        Timer blink; // the next step of the error's blink, held so that it is not collected before it fires
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            self = this;

            // Registers this view with Initializer before any handler call can need it.
            Initializer.initializeThermostatBinder(this);

            SetContentView(Resource.Layout.activity_scanner_permission);

            errorText = this.FindViewById<TextView>(Resource.Id.errorMessage);

            // Kept hidden, though still taking layout space, until showErrorMessage makes it
            // visible.
            errorText.Visibility = ViewStates.Invisible;

            var key = this.FindViewById<EditText>(Resource.Id.bindTextKey);

            var email = this.FindViewById<EditText>(Resource.Id.emailAddress);

            var name = this.FindViewById<EditText>(Resource.Id.fullName);

            var bindButton = this.FindViewById<Button>(Resource.Id.bindButton);

            bindButton.Click += (b,d) => {
                // Text is read at click time, so whatever is typed when the button is pressed is
                // what gets sent.
                Initializer.welcomeHandler.bindThermostat(key.Text, email.Text, name.Text);
            };

        }

        public void showErrorMessage(String message)
        {
            // Every step of the blink shares these two animations. Each run lasts 500 ms, the same
            // as the timer delays, so one fade ends as the next one starts.
            var fadeInAnimation = new AlphaAnimation(0, 1);
            fadeInAnimation.Duration = 500;

            var fadeOutAnimation = new AlphaAnimation(1, 0);
            fadeOutAnimation.Duration = 500;

            // Sets visibility and full opacity before animating, so the view is shown whatever
            // state an earlier call left it in.
            this.RunOnUiThread(() => {
                errorText.Visibility = ViewStates.Visible;
                errorText.Alpha = 1;

                errorText.Text = message;

                errorText.StartAnimation(fadeInAnimation);

                // Each timer is one-shot, since its period is infinite, and starts the next timer
                // from inside its own callback. The steps therefore run as fade-in at 0 ms, out at
                // 500, in at 1000, out at 1500 and in at 2000, ending with the text shown. Timer
                // callbacks run off the UI thread, hence each RunOnUiThread.
                blink = new Timer(o =>
                {

                    this.RunOnUiThread(() => {
                        errorText.StartAnimation(fadeOutAnimation);
                    });

                    blink = new Timer(oo =>
                    {
                        this.RunOnUiThread(() => {
                            errorText.StartAnimation(fadeInAnimation);
                        });

                        blink = new Timer(ooo =>
                        {
                            this.RunOnUiThread(() => {
                                errorText.StartAnimation(fadeOutAnimation);
                            });

                            blink = new Timer(oooo =>
                            {
                                this.RunOnUiThread(() => {
                                    errorText.StartAnimation(fadeInAnimation);
                                });
                            }, null, TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);

                        }, null, TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);

                    }, null, TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);


                }, null, TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);
            });


        }
    }
}
