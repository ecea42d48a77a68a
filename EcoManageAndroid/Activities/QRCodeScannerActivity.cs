/*
 * Wraps camera scanning and a pairing dialog for one Activity, and registers itself with
 * Initializer as the QR scanner when it is constructed. scanOnce passes decoded text, with the
 * isFromWelcomeActivity flag, to the welcome handler; a null result is dropped. handleEmailAndName
 * asks for an email address and a name, then hands both to one of two callbacks, chosen by that
 * same flag.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using EcoManageLibs;
using EcoManageLibs.UIInterfaces;
using ZXing.Mobile;

namespace EcoManageAndroid.Activities
{
    /// <summary>
    /// Scans a pairing QR code with the camera and hands its text to the WelcomeHandler, which pairs with it
    /// or asks for another scan.
    /// </summary>
    public class QRCodeScannerActivity : IUIQRScanner
    {
        readonly Activity activity;
        readonly bool isFromWelcomeActivity;

        public QRCodeScannerActivity(Activity activity, bool isFromWelcomeActivity)
        {
            this.activity = activity;
            this.isFromWelcomeActivity = isFromWelcomeActivity;
            Initializer.initializeQRScanner(this);
        }

        /// <summary>
        /// Because this is async void, callers cannot await the scan, and an exception thrown after
        /// the await does not reach them.
        /// </summary>
        public async void scanOnce()
        {
            var result = await new MobileBarcodeScanner().Scan();
            if (result != null)
                Initializer.welcomeHandler.didScanBarcode(result.Text, isFromWelcomeActivity);
        }

        public void handleEmailAndName(Action<string, string> ifIsFromWelcomeActivity, Action<string, string> otherwise)
        {
            // Inflating and showing the dialog are posted to the UI thread, so this method can be
            // called from any thread.
            activity.RunOnUiThread(() =>
            {
                View view = LayoutInflater.From(activity).Inflate(Resource.Layout.HomeKeyDialog2, null);
                view.FindViewById<TextView>(Resource.Id.TextCaption).Text = "Please enter your email address and name.";
                // The layout also has a key field, which is hidden here because only the email
                // address and name are asked for.
                view.FindViewById<EditText>(Resource.Id.EditTextKey).Visibility = ViewStates.Gone;
                var email = view.FindViewById<EditText>(Resource.Id.EditTextEmail);
                var name = view.FindViewById<EditText>(Resource.Id.EditTextNickname);
                // The OK handler passes the two fields' text, as it stands when OK is pressed, to
                // the callback chosen by isFromWelcomeActivity.
                DialogBuilder.createDialog(activity, "Pair with this home", "Cancel", "OK", view, new[] { email, name }, (s, e) =>
                    (isFromWelcomeActivity ? ifIsFromWelcomeActivity : otherwise)(email.Text, name.Text));
            });
        }
    }
}
