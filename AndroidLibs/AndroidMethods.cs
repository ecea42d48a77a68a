/*
 * Static UI helpers for Android activities: alert dialogs that do not repeat, radio-group setup
 * and lookup, list row access, notifications, and keyboard, drawable and density utilities. The
 * dialog overloads share the messages list, which holds the text of each dialog on screen so the
 * same text is not shown twice. The animation helpers share animatingImageButtons:
 * setImageButtonToAnimate registers a button and starts a fade loop that keeps rescheduling
 * itself, and the clearAnimatingImages overloads unregister buttons and show them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.App;
using Android.Widget;
using Android.Views.Animations;
using Android.Graphics.Drawables;
using Android.Graphics;
using Java.Net;
using Android.Views;
using Android.Views.InputMethods;

namespace AndroidLibs {
    public class AndroidMethods {
        /// <summary>
        /// Shows a one-button alert unless the same message text is already showing. The text goes
        /// into messages before the post and leaves it when the button is pressed or the dialog is
        /// cancelled. A null context shows nothing. With cancelable false, neither back nor an
        /// outside touch dismisses it.
        /// </summary>
        public static void message(String title, String message, String button, Activity context, bool cancelable = false) {
            if (context == null)
                return;

            if (!messages.Contains(message)) {
                messages.Add(message);
                context.RunOnUiThread(()=> {
                    var alert = new AlertDialog.Builder(context);
                    alert.SetTitle(title).SetMessage(message).SetPositiveButton(button, (e, o) => {
                        messages.Remove(message);
                    });
                    var messageDialog = alert.Create();
                    messageDialog.SetCancelable(cancelable);
                    messageDialog.SetCanceledOnTouchOutside(cancelable);
                    messageDialog.CancelEvent += (e, o) => messages.Remove(message);
                    messageDialog.Show();
                });
            }
        }

        /// <summary>
        /// Like the first overload, but the caller's handler runs on the button. The removal from
        /// messages is chained onto that handler with +=, which builds a delegate local to this
        /// call.
        /// </summary>
        public static void message(String title, String message, String button, Activity context, EventHandler<DialogClickEventArgs> handler, bool cancelable = false) {
            if (context == null)
                return;

            if (!messages.Contains(message)) {
                messages.Add(message);
                context.RunOnUiThread(() => {
                    var alert = new AlertDialog.Builder(context);
                    handler += (e, o) => {
                        messages.Remove(message);
                    };
                    alert.SetTitle(title).SetMessage(message).SetPositiveButton(button, handler);
                    var messageDialog = alert.Create();
                    messageDialog.SetCancelable(cancelable);
                    messageDialog.SetCanceledOnTouchOutside(cancelable);
                    messageDialog.CancelEvent += (e, o) => messages.Remove(message);
                    messageDialog.Show();
                });
            }
        }

        /// <summary>
        /// Two-button variant: the positive and the negative handler both get the same removal
        /// appended, so either button frees the message text.
        /// </summary>
        public static void message(String title, String message, String button, string negativeButton, Activity context, EventHandler<DialogClickEventArgs> handler, EventHandler<DialogClickEventArgs> negativeHandler, bool cancelable = false) {
            if (context == null)
                return;

            if (!messages.Contains(message)) {
                messages.Add(message);
                context.RunOnUiThread(() => {
                    var alert = new AlertDialog.Builder(context);
                    handler += (e, o) => {
                        messages.Remove(message);
                    };
                    negativeHandler += (e, o) => {
                        messages.Remove(message);
                    };
                    alert.SetTitle(title).SetMessage(message).SetPositiveButton(button, handler)
                        .SetNegativeButton(negativeButton, negativeHandler);
                    var messageDialog = alert.Create();
                    messageDialog.SetCancelable(cancelable);
                    messageDialog.SetCanceledOnTouchOutside(cancelable);
                    messageDialog.CancelEvent += (e, o) => messages.Remove(message);
                    messageDialog.Show();
                });
            }
        }

        public static void addButton(Context context, string title, RadioGroup group) {
            if (context == null)
                return;

            var button = new RadioButton(context);
            button.Text = title;
            group.AddView(button);
        }

        /// <summary>
        /// Replaces every child of group with one RadioButton per title, in array order, so button
        /// index i matches titles[i].
        /// </summary>
        public static void setRadioButtons(Context context, string[] titles, RadioGroup group) {
            if (context == null)
                return;

            group.RemoveAllViews();
            int count = titles.Length;
            for (int i = 0; i < count; i++)
                addButton(context, titles[i], group);
        }

        /// <summary>
        /// Detaching the listener first keeps the programmatic check from firing it, and it is not
        /// restored here. A value of ChildCount or more falls back to the first button: value 5
        /// with three buttons checks index 0.
        /// </summary>
        public static void checkRadioButton(RadioGroup group, int value) {
            group.SetOnCheckedChangeListener(null);
            //clear all radiobuttons in the group, set the current value
            int count = group.ChildCount;
            if (count > value) {
                ((RadioButton)group.GetChildAt(value)).Checked = true;
            }
            else if (count > 0) {
                ((RadioButton)group.GetChildAt(0)).Checked = true;
            }
        }

        /// <summary>
        /// Checks the first button as a default, then checks the first button whose text equals
        /// value ignoring case. With no match, the first button stays checked.
        /// </summary>
        public static void checkRadioButton(RadioGroup group, string value) {
            group.SetOnCheckedChangeListener(null);
            //clear all radiobuttons in the group, set the current value
            if (group.ChildCount > 0)
                ((RadioButton)group.GetChildAt(0)).Checked = true;
            int count = group.ChildCount;
            for (int i = 0; i < count; i++) {
                var btn = (RadioButton)group.GetChildAt(i);
                if (btn.Text.ToLower() == value.ToLower()) {
                    btn.Checked = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Visible rows come back as the live child view. Other positions get a freshly built view
        /// from the adapter, not attached to the list. With FirstVisiblePosition 4 and 6 children,
        /// positions 4 to 9 map to children 0 to 5.
        /// </summary>
        public static View getViewByPosition(int pos, ListView listView) {
            int firstListItemPosition = listView.FirstVisiblePosition;
            int lastListItemPosition = firstListItemPosition + listView.ChildCount - 1;

            if (pos < firstListItemPosition || pos > lastListItemPosition) {
                return listView.Adapter.GetView(pos, null, listView);
            } else {
                int childIndex = pos - firstListItemPosition;
                return listView.GetChildAt(childIndex);
            }
        }

        public static int getRadioButtonIndex(RadioGroup group) {
            //identify the clicked button
            var radioButton = (RadioButton)group.FindViewById(group.CheckedRadioButtonId);

            //pull the index out of the button
            return group.IndexOfChild(radioButton);
        }

        public static string getRadioGroupCheckedText(RadioGroup group) {
            var radioButton = (RadioButton)group.FindViewById(group.CheckedRadioButtonId);
            return radioButton?.Text;
        }

        /// <summary>
        /// Turns a zero-based index into spreadsheet-style letters. Each pass prepends the letter
        /// for number % 26, then divides by 26 and subtracts one. Examples: 0 gives A, 25 gives Z,
        /// 26 gives AA, and 27 gives B then A, so AB. Negative input gives an empty string.
        /// </summary>
        public static string numberToAlpha(long number, bool isLower = false) {
            var alpha = "";
            char firstLetter = isLower ? 'a' : 'A';
            for (; number >= 0; number = number / 26, number--)
                alpha = ((char)(firstLetter + (number % 26))).ToString() + alpha;
            return alpha;
        }

        /// <summary>
        /// Null items are skipped, so the result can be shorter than Count and its indexes may not
        /// match adapter positions.
        /// </summary>
        public static string[] getStringArrayFromAdapter(ArrayAdapter adapter) {
            int count = adapter.Count;
            var list = new List<string>();
            for (int i = 0; i < count; i++) {
                var obj = adapter.GetItem(i);
                if (obj != null)
                    list.Add(obj.ToString());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds one line per address across all interfaces, each as host name, a space, then
        /// address text, joined by newlines. An exception ends the scan and returns the lines
        /// gathered so far.
        /// </summary>
        public static string getHostNames() {
            var interfaces = NetworkInterface.NetworkInterfaces;
            var host = "";
            try {
                while (interfaces.HasMoreElements) {
                    var interf = (NetworkInterface)interfaces.NextElement();
                    var addresses =
                        interf.InetAddresses;
                    if (addresses.HasMoreElements) {

                        while (addresses.HasMoreElements) {
                            InetAddress inetAddress
                                = (InetAddress)addresses.NextElement();

                            host += (host == "" ? "" : "\n") + inetAddress.HostName + " " + inetAddress.HostAddress;
                        }
                    }
                }
            } catch (System.Exception e) {
            }
            return host;
        }

        /// <summary>
        /// Text of each dialog currently shown by the message overloads.
        /// </summary>
        private static List<String> messages = new List<string>();
        /// <summary>
        /// Buttons in the repeating fade loop, shared by the animation and clear helpers.
        /// </summary>
        private static List<ImageButton> animatingImageButtons = new List<ImageButton>();

        /// <summary>
        /// Supplies notification ids when the caller passes 0.
        /// </summary>
        private static Random randNotificationID = new Random();
        /// <summary>
        /// Runs one fade pass over every registered button. Each button is hidden while a
        /// decelerating fade-in and an accelerating fade-out play in one set. When a set ends, a
        /// one-shot timer waits delay milliseconds and re-enters this method on the UI thread, so
        /// the passes continue while buttons remain registered.
        /// </summary>
        private static void animateImageTransition(Activity activity, int delay = 100, int fadeInDuration = 1000, int fadeOutDuration = 2000) {
            lock (animatingImageButtons) {
                foreach (var imageButton in animatingImageButtons) {
                    activity.RunOnUiThread(() => {
                        imageButton.Visibility = ViewStates.Invisible;

                        var fadeIn = new AlphaAnimation(0, 1);
                        fadeIn.Interpolator = new DecelerateInterpolator();
                        fadeIn.Duration = fadeInDuration;

                        var fadeOut = new AlphaAnimation(1, 0);
                        fadeOut.Interpolator = new AccelerateInterpolator();
                        fadeOut.Duration = fadeOutDuration;

                        var animation = new AnimationSet(false);
                        animation.AddAnimation(fadeIn);
                        animation.AddAnimation(fadeOut);
                        animation.RepeatCount = 1;
                        imageButton.StartAnimation(animation);
                        animation.AnimationEnd += (sender, e) => {
                            new System.Threading.Timer((o) => {
                                activity.RunOnUiThread(()=> {
                                    animateImageTransition(activity, delay, fadeInDuration, fadeOutDuration);   
                                });
                            }, null, TimeSpan.FromMilliseconds(delay), System.Threading.Timeout.InfiniteTimeSpan);
                        };
                    });
                }
            }
        }

        /// <summary>
        /// Shows every registered button and empties the list; timers still pending then re-enter
        /// the loop with nothing to animate.
        /// </summary>
        public static void clearAnimatingImages(Activity activity) {
            activity.RunOnUiThread(() => {
                foreach (var imageButton in animatingImageButtons)
                    imageButton.Visibility = ViewStates.Visible;

                lock (animatingImageButtons) {
                    animatingImageButtons.Clear();
                }
            });
        }

        /// <summary>
        /// Stops one button only: it is shown and unregistered while the others keep animating.
        /// </summary>
        public static void clearAnimatingImages(Activity activity, ImageButton imageButton) {
            activity.RunOnUiThread(() => {
                imageButton.Visibility = ViewStates.Visible;
                if (animatingImageButtons.Contains(imageButton)) {
                    lock (animatingImageButtons) {
                        animatingImageButtons.Remove(imageButton);
                    }
                }
            });
        }

        /// <summary>
        /// Registers the button once, ignoring duplicates, then starts a pass over all registered
        /// buttons, including ones already looping.
        /// </summary>
        public static void setImageButtonToAnimate(Activity activity, ImageButton imageButton, int delay = 100, int fadeInDuration = 1000, int fadeOutDuration = 2000) {
            lock (animatingImageButtons) {
                if (!animatingImageButtons.Contains(imageButton))
                    animatingImageButtons.Add(imageButton);
            }
            animateImageTransition(activity, delay, fadeInDuration, fadeOutDuration);
        }

        /// <summary>
        /// Posts a notification whose tap opens activity type T and which closes when tapped. A
        /// notificationID of 0 is replaced by a random id, so calls with 0 add separate
        /// notifications, while a repeated fixed id replaces the earlier one. extras, if given,
        /// runs before the PendingIntent is created.
        /// </summary>
        public static void createLocalNotification<T>(Android.Content.Context context, string title, string message, int image, Action extras = null, int notificationID = 0) {
            if (notificationID == 0)
                notificationID = randNotificationID.Next(0, int.MaxValue);

            var intent = new Android.Content.Intent(context, typeof(T));
            intent.SetFlags(ActivityFlags.PreviousIsTop);

            if (extras != null)
                extras();

            // Request code 0 with UpdateCurrent reuses one PendingIntent for matching intents and
            // updates its extras.
            PendingIntent pendingIntent = PendingIntent.GetActivity(context.ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);
            Notification notification = new Notification.Builder(context)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetContentTitle(title)
                    .SetContentText(message)
                    .SetSmallIcon(image).Build();

            NotificationManager notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(notificationID, notification);
        }

        /// <summary>
        /// Same as the generic overload, but the tap target is the class of context itself.
        /// </summary>
        public static void createLocalNotification(Android.Content.Context context, string title, string message, int image, Action extras = null, int notificationID = 0) {
            if (notificationID == 0)
                notificationID = randNotificationID.Next(0, int.MaxValue);

            var intent = new Android.Content.Intent(context, context.Class);
            intent.SetFlags(ActivityFlags.PreviousIsTop);

            if (extras != null)
                extras();

            PendingIntent pendingIntent = PendingIntent.GetActivity(context.ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);
            Notification notification = new Notification.Builder(context)
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetContentTitle(title)
                    .SetContentText(message)
                    .SetSmallIcon(image).Build();

            NotificationManager notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(notificationID, notification);
        }

        public static void hideKeyboard(Activity activity, View view) {
            activity.RunOnUiThread(() => {
                var im = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                im.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            });
        }

        /// <summary>
        /// A null activity yields a transparent drawable. Otherwise Activity.GetDrawable is tried,
        /// and Resources.GetDrawable is used if that throws.
        /// </summary>
        public static Drawable getDrawable(Activity activity, int resource) {
            Drawable drawable;

            if (activity != null) {
                try {
                    drawable = activity.GetDrawable(resource);
                } catch (System.Exception e) {
                    drawable = activity.Resources.GetDrawable(resource);
                }
            } else
                return new ColorDrawable(Color.Transparent);

            return drawable;
        }

        /// <summary>
        /// Multiplies dp by the screen density: 16 dp at density 2.0 gives 32 pixels. A null
        /// context gives 0.
        /// </summary>
        public static float getDPValue(Context context, float dp) {
            if (context != null) {
                float density = context.Resources.DisplayMetrics.Density;
                return dp * density;
            }
            return 0;
        }

        /// <summary>
        /// Starts a send intent carrying the address and subject, typed as an email message.
        /// </summary>
        public static void sendEmail(Activity activity, string emailAddress, string subject) {
            Intent emailIntent = new Intent(Android.Content.Intent.ActionSend);
            emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new String[] { emailAddress });
            emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            emailIntent.SetType("message/rfc822");
            activity.StartActivity(emailIntent);
        }
    }
}
