/*
 * Holds the user on a waiting screen until the server reports their email as verified, checking
 * about every three seconds. OnCreate raises two preference flags, shows the stored address and
 * starts a one-shot timer. The timer's callback asks MobileRoomViewModel.checkVerification to
 * report back to this activity through handleConnectionFinished. Each failed or unverified reply
 * arms a fresh one-shot timer, so a new check starts only after the previous reply. A verified
 * reply finishes this screen and any open welcome or bind screen, while OnDestroy clears the flags
 * and the timer.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using ZalvaDor;
using ZalvaDor.MobileRoomViewModels;
using EcoManageLibs;
using EcoManageLibs.Backend;
using static Android.Views.View;

namespace EcoManageAndroid.Activities
{
	[Activity(Label = "Bind", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class AwaitingVerificationActivity : Activity, ConnectionHandler
	{
		private System.Threading.Timer verificationTimer;
		/// <summary>
		/// Static flag that is true while an instance of this screen exists, from OnCreate until
		/// OnDestroy.
		/// </summary>
		public static bool isActive = false;

		public string ErrorMessage { get { return ""; } set { } }
		private TextView verificationEmailText;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			isActive = true;
			Initializer.uipreferenceHandler.setBool("is_updating_email", true);
			Initializer.uipreferenceHandler.setBool("is_awaiting_email_verification", true);
			SetContentView(Resource.Layout.Verify);
			FindViewById<Button>(Resource.Id.edit_button).Click += delegate
				{
					editEmail();
				};
			FindViewById<Button>(Resource.Id.resend_button).Click += delegate
			{
				resendEmail();
			};
			verificationEmailText = FindViewById<TextView>(Resource.Id.verification_email);
			verificationEmailText.Text = "Verification email sent to " + Initializer.uipreferenceHandler.getString("email") + ".\n\nCheck your email for a request for verification and click on the link. If you're having a hard time finding the email, be sure to check your junk email folder.";
			beginVerificationLoop();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			isActive = false;
			// Nulling the timer is what stops polling after destruction, since
			// handleConnectionFinished reschedules only while the field is non-null.
			verificationTimer.Dispose();
			verificationTimer = null;
			Initializer.uipreferenceHandler.setBool("is_awaiting_email_verification", false);
			Initializer.uipreferenceHandler.setBool("is_updating_email", false);
		}

		private void editEmail()
		{
			Initializer.deviceHandler.killAutoRefreshTimer();
			AlertDialog.Builder alert = new AlertDialog.Builder(this);
			alert.SetTitle("Editing email address");
			View view = LayoutInflater.From(this).Inflate(Resource.Layout.UserManagementItemDialog, null);
			EditText editEmailText = view.FindViewById<EditText>(Resource.Id.emailText);
			editEmailText.Text = Initializer.uipreferenceHandler.getString("email");
			editEmailText.SetSelection(editEmailText.Text.Length);
			alert.SetView(view)
				.SetPositiveButton("Save", (sender, e) =>
				{
					// The stored nickname is sent unchanged, and the shown address updates at once
					// without waiting for a reply.
					Initializer.settingsHandler.updateUserInfo(editEmailText.Text, Initializer.uipreferenceHandler.getString("nickname"));
					verificationEmailText.Text = "Verification email sent to " + editEmailText.Text + ".\n\nCheck your email for a request for verification and click on the link. If you're having a hard time finding the email, be sure to check your junk email folder.";
				});
			alert.Create();
			alert.Show();
		}

		private void resendEmail()
		{
			// Re-sends the stored nickname and email unchanged to request a new verification
			// email.
			MobileRoomViewModel.updateUserInfo(RoomHandler.keyHash, 0, Initializer.uipreferenceHandler.getString("nickname"), Initializer.uipreferenceHandler.getString("email"), false, false);
			AndroidMethods.message("Success", "Email has been re-sent. Previously sent verification links will now be invalid.", "OK", this);
		}

		public override void OnBackPressed()
		{
			// Back sends the task to the background instead of closing this screen.
			MoveTaskToBack(true);
		}

		private void beginVerificationLoop()
		{
			if (verificationTimer != null)
			{
				verificationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			}

			// A 3000 ms due time with an infinite period fires once; repetition comes from
			// handleConnectionFinished calling this method again.
			verificationTimer = new System.Threading.Timer((o) =>
			{
                MobileRoomViewModel.checkVerification(RoomHandler.keyHash, this);
			}, null, TimeSpan.FromMilliseconds(3000), System.Threading.Timeout.InfiniteTimeSpan);
		}

		// Verified: the main screen; else the next check in 3 s.
		public void handleConnectionFinished(Connection connection)
		{
			// A null timer means OnDestroy already ran, so a failed or unverified reply after that
			// does not restart polling.
			if (connection.DidFail || !((ZalvaDor.JSONObjects.CheckVerification)connection.JSON).success)
			{
				if (verificationTimer != null)
				{
					beginVerificationLoop();
				}
				return;
			}
			Initializer.uipreferenceHandler.setBool("email_verified", true);
			RunOnUiThread(finishVerification);
		}

		public void showLoading()
		{

		}

		public void stopLoading()
		{
		}

		private void finishVerification()
		{
			// Closes this screen and, when their static self references are set, the welcome and
			// bind screens too.
			Finish();
			if (WelcomeActivity.self != null)
			{
				WelcomeActivity.self.Finish();
			}
			if (ThermostatBindActivity.self != null)
			{
				ThermostatBindActivity.self.Finish();
			}
		}
        
	}
}
