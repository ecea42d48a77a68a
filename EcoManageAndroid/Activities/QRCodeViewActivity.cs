/*
 * Shows a QR code for a room chosen from a spinner. On creation the activity registers itself with
 * Initializer as the QR view handler, sends spinner selections back to that handler, then calls
 * the handler's onCreate. The handler in turn fills the spinner through setRoomSpinner and gives
 * the text to draw through setImageBitmap. Both callbacks hand their view work to the UI thread.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;
using Android.Hardware;
using Android.Content.PM;
using Android.Preferences;
using Android.Locations;
using static Android.Widget.AdapterView;
using ZXing;
using ZXing.QrCode;
using ZXing.Common;
using ZXing.Mobile;
using EcoManageLibs;
using EcoManageLibs.UIInterfaces;
using EcoManageLibs.Backend;
using Geofence.Plugin;
using Geofence.Plugin.Abstractions;

namespace EcoManageAndroid.Activities
{
    [Activity(Label = "QR Codes", ScreenOrientation = ScreenOrientation.Portrait)]
    public class QRCodeViewActivity : Android.App.Activity, IUIQRCodeViewHandler
    {

        ImageView qrCode;

        Spinner spinner;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before any use of Initializer.qrCodeViewHandler below.
            Initializer.initializeQRCodeViewHandler(this);

            SetContentView(Resource.Layout.qr_list);

            qrCode = this.FindViewById<ImageView>(Resource.Id.imageview_image);
            spinner = this.FindViewById<Spinner>(Resource.Id.qr_spinner);

            spinner.ItemSelected += (b, d) =>
            {
                // Passes only the index, so it lines up with the order of the array last given to
                // setRoomSpinner.
                Initializer.qrCodeViewHandler.onSpinnerChange(spinner.SelectedItemPosition);
            };

            Initializer.qrCodeViewHandler.onCreate();

        }

        protected override void OnResume()
        {
            base.OnResume();

            EcoManageAndroid.MainApplication.currentlyActiveActivity = this;
        }

        public void setRoomSpinner(String[] rooms)
        {
            // A fresh adapter replaces the whole old list, and the order of the rooms array fixes
            // the positions reported back on selection.
            this.RunOnUiThread(() =>
            {
                spinner.Invalidate();

                 ArrayAdapter <String> spin_adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, rooms);

                spinner.Adapter = spin_adapter;

            });
        }

        public void setImageBitmap(String sesAndRoomID)
        {
            ZXing.Mobile.BarcodeWriter barcodeWriter = new ZXing.Mobile.BarcodeWriter();

            barcodeWriter.Format = ZXing.BarcodeFormat.QR_CODE;

            barcodeWriter.Options = new ZXing.Common.EncodingOptions
            {

                /* Assign Width = 300 and Height = 300 Pixels */

                Width = 300,
                Height = 300

            };

            // Encodes the key hash and the given id joined by a colon, e.g. hash "abc" and id "s1"
            // give "abc:s1", as a 300 by 300 bitmap on the calling thread.
            Android.Graphics.Bitmap barcode = barcodeWriter.Write(RoomHandler.keyHash + ":" + sesAndRoomID);

            this.RunOnUiThread(() =>
            {
                qrCode.SetImageBitmap(barcode);
            });
        }

        public void onBackPressed()
        {
            //do nothing
        }
    }
}
