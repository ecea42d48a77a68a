/*
 * Builds and shows Android AlertDialogs for an Activity and returns them, most of them wrapping a
 * caller-supplied input view whose EditText fields get keyboard handling. Each createDialog
 * overload hooks its fields' FocusChange to focusChange, which shows the soft keyboard when a
 * field gains focus and hides it when focus leaves. Its button handlers hide the keyboard through
 * each field, dismiss the dialog, then call the caller's handler where one is given.
 * createConfirmDialog builds message-only dialogs with no keyboard handling. createCheckBoxDialog
 * builds a scrollable list of check boxes, hands it to a createDialog overload and reports the
 * checked indices when a button is pressed.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

namespace AndroidLibs
{
    /// <summary>
    /// Only static helpers, with no fields; the state of each dialog lives in the locals captured
    /// by its lambdas.
    /// </summary>
    public class DialogBuilder
    {
        /// <summary>
        /// Two-button dialog around a single text field that receives the given hint. Both buttons
        /// hide the keyboard and dismiss the dialog, and only the positive one calls
        /// positiveHandler.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string negativeButton, string positiveButton, View input, EditText textInput, string hint, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = false)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            // Declared before the builder so the button lambdas can capture it; Create assigns it
            // before Show, so by the time any button can be pressed the lambdas see the real
            // dialog.
            AlertDialog alert = null;
            // One manager is shared by the focus hook and both button lambdas.
            InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
            textInput.Hint = hint;  
            // Routes every focus change of the field through focusChange, so the keyboard follows
            // the field's focus.
            textInput.FocusChange += (sender, e) => {focusChange(manager, textInput);};
            builder.SetTitle(title)
                .SetView(input)

                .SetNegativeButton(negativeButton, (sender, e) => {
                    // The keyboard is hidden before Dismiss, while the field's window token still
                    // belongs to the showing dialog.
                    manager.HideSoftInputFromWindow (textInput.WindowToken, 0);
                    alert.Dismiss ();
                })
                .SetPositiveButton(positiveButton, (sender,e) => {
                    
                    manager.HideSoftInputFromWindow (textInput.WindowToken, 0);
                    alert.Dismiss ();
                    // Runs last, after the keyboard is hidden and the dialog is dismissed; it gets
                    // only the sender and event args, so it reads the field's text from its own
                    // reference.
                    positiveHandler (sender, e);
                });
            alert = builder.Create ();
            // Both flags follow cancelable, so with the default false neither the back key nor a
            // touch outside closes the dialog and only the buttons do.
            alert.SetCancelable (cancelable);
            alert.SetCanceledOnTouchOutside (cancelable);
            // Shown before returning, so callers always receive a dialog that is already visible.
            alert.Show ();
            return alert;
        }

        /// <summary>
        /// Single-button form of the overload above, with the same hint and keyboard wiring; unless
        /// cancelable is true, the positive button is the only way to close it.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string positiveButton, View input, EditText textInput, string hint, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = false)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            AlertDialog alert = null;
            InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
            textInput.Hint = hint;  
            textInput.FocusChange += (sender, e) => {focusChange(manager, textInput);};
            builder.SetTitle(title)
                .SetView(input)
                .SetPositiveButton(positiveButton, (sender,e) => {
                    manager.HideSoftInputFromWindow (textInput.WindowToken, 0);
                    alert.Dismiss ();
                    positiveHandler (sender, e);
                });
            alert = builder.Create ();
            alert.SetCancelable (cancelable);
            alert.SetCanceledOnTouchOutside (cancelable);
            alert.Show ();
            return alert;
        }

        /// <summary>
        /// On gaining focus it asks for the keyboard with both a forced show and a forced toggle;
        /// on losing focus it hides the keyboard bound to the field's window.
        /// </summary>
        private static void focusChange(InputMethodManager manager, EditText editText)
        {
            if (editText.HasFocus) {
                manager.ShowSoftInput (editText, ShowFlags.Forced);
                manager.ToggleSoftInput (ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            } else {
                manager.HideSoftInputFromWindow(editText.WindowToken, 0);
            }
        }


        /// <summary>
        /// Three-field form with no hints; each field gets its own focus hook, so the keyboard
        /// follows whichever of the three has focus.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string negativeButton, string positiveButton, View input, EditText textInput, EditText textInput2, EditText textInput3, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = false)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            AlertDialog alert = null;
            InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
            textInput.FocusChange += (e, o) => {focusChange(manager, textInput);};
            textInput2.FocusChange += (e, o) => {focusChange(manager, textInput2);};
            textInput3.FocusChange += (e, o) => {focusChange(manager, textInput3);};
            builder.SetTitle(title)
                .SetView(input)
                .SetNegativeButton(negativeButton, (sender, e) => {
                    // Any of the three fields may hold focus, so the keyboard is hidden through
                    // each one's token before the dialog closes.
                    manager.HideSoftInputFromWindow (textInput.WindowToken, 0);
                    manager.HideSoftInputFromWindow (textInput2.WindowToken, 0);
                    manager.HideSoftInputFromWindow (textInput3.WindowToken, 0);
                    alert.Dismiss ();
                })
                .SetPositiveButton(positiveButton, (sender,e) => {
                    
                    //click listener of customized button.
                    manager.HideSoftInputFromWindow (textInput.WindowToken, 0);
                    manager.HideSoftInputFromWindow (textInput2.WindowToken, 0);
                    manager.HideSoftInputFromWindow (textInput3.WindowToken, 0);
                    alert.Dismiss ();
                    positiveHandler (sender, e);
                });
            alert = builder.Create ();
            alert.SetCancelable (cancelable);
            alert.SetCanceledOnTouchOutside (cancelable);
            alert.Show ();
            return alert;
        }

        /// <summary>
        /// Array form: it returns null without building anything when activity is null, and it
        /// accepts a null textInputs, which leaves count at 0 so the button loops do nothing.
        /// createCheckBoxDialog depends on that when it passes null.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string negativeButton, string positiveButton, View input, EditText[] textInputs, EventHandler<DialogClickEventArgs> positiveHandler, bool cancelable = false)
        {
            if (activity != null)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                AlertDialog alert = null;
                InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
                // Captured by the button lambdas together with textInputs; it is fixed here, so
                // the loops cover exactly the fields present at creation.
                int count = 0;
                if (textInputs != null)
                {
                    count = textInputs.Length;
                    foreach (var textInput in textInputs)
                    {
                        // Since C# 5 each foreach iteration has its own textInput, so each lambda
                        // targets its own field rather than the last one.
                        textInput.FocusChange += (o, t) => {focusChange(manager, textInput);};
                    }
                }
                builder.SetTitle(title)
                    .SetView(input)

                    .SetNegativeButton(negativeButton, (sender, e) => {
                        for (int i = 0; i < count; i++)
                        {
                            manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                        }
                        alert.Dismiss ();
                    })
                    .SetPositiveButton(positiveButton, (sender,e) => {
                        
                        for (int i = 0; i < count; i++)
                        {
                            manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                        }
                        alert.Dismiss ();
                        // The caller's handler runs only after every field's keyboard is hidden
                        // and the dialog is gone.
                        positiveHandler (sender, e);
                    });
                alert = builder.Create ();
                alert.SetCancelable (cancelable);
                alert.SetCanceledOnTouchOutside (cancelable);
                alert.Show ();
                return alert;
            }
            return null;
        }

        /// <summary>
        /// Three-button array form, cancelable by default. Two of the buttons hide the keyboard,
        /// dismiss the dialog and then call a caller handler, and the third only hides the keyboard
        /// and dismisses. A null textInputs is handled as in the overload above.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string negativeButton, string positiveButton, string neutralButton, View input, EditText[] textInputs, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> neutralHandler, bool cancelable = true)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            AlertDialog alert = null;
            InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
            int count = 0;
            if (textInputs != null)
            {
                count = textInputs.Length;
                foreach (var textInput in textInputs)
                {
                    textInput.FocusChange += (o, t) => {focusChange(manager, textInput);};
                }
            }
            builder.SetTitle(title)
                .SetView(input)

                .SetNegativeButton(neutralButton, (sender, e) => {
                    for (int i = 0; i < count; i++)
                    {
                        manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                    }
                    alert.Dismiss ();
                    neutralHandler (sender, e);
                })
                .SetPositiveButton(positiveButton, (sender,e) => {
                        
                    for (int i = 0; i < count; i++)
                    {
                        manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                    }
                    alert.Dismiss ();
                    positiveHandler (sender, e);
                })
                .SetNeutralButton(negativeButton, (sender, e) => {
                    for (int i = 0; i < count; i++)
                    {
                        manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                    }
                    alert.Dismiss ();
                });
            alert = builder.Create ();
            alert.SetCancelable (cancelable);
            alert.SetCanceledOnTouchOutside (cancelable);
            alert.Show ();
            return alert;
        }
        /// <summary>
        /// Three-button message dialog with no input view, where each button dismisses the dialog
        /// and then calls one of the three handlers; it returns null when activity is null.
        /// </summary>
        public static AlertDialog createConfirmDialog(Activity activity, string title, string message, string negativeButton, string positiveButton, string neutralButton, EventHandler<DialogClickEventArgs> negativeHandler, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> neutralHandler, bool cancelable = false)
        {
            if (activity != null)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                AlertDialog alert = null;
                builder.SetTitle (title)
                    .SetMessage (message)
                    .SetNegativeButton (neutralButton, (sender, e) => {
                        alert.Dismiss ();
                        neutralHandler (sender, e);
                    })

                    .SetPositiveButton (positiveButton, (sender,e) => {
                        alert.Dismiss ();
                        positiveHandler(sender, e);
                    })
                    .SetNeutralButton (negativeButton, (sender, e) => {
                        alert.Dismiss ();
                        negativeHandler (sender, e);
                    });
                alert = builder.Create ();
                alert.SetCancelable (cancelable);
                alert.SetCanceledOnTouchOutside (cancelable);

                // GetButton only yields the button views once the dialog is shown, so the layout
                // change below comes after Show.
                alert.Show();
                // Any exception in the layout change, such as a parent that is not a LinearLayout,
                // is caught and ignored, which leaves the default button row in place.
                try {
                    // On API 21 and later each button gets wrap-content size with weight 1, and
                    // the positive button's parent LinearLayout becomes vertical and
                    // right-aligned, so the buttons stack in a column.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        var v = alert.GetButton((int)DialogButtonType.Positive);
                        v.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,ViewGroup.LayoutParams.WrapContent,1);
                        alert.GetButton((int)DialogButtonType.Neutral).LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,ViewGroup.LayoutParams.WrapContent,1);
                        alert.GetButton((int)DialogButtonType.Negative).LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,ViewGroup.LayoutParams.WrapContent,1);

                        LinearLayout parent = (LinearLayout)v.Parent;
                        parent.Orientation = Orientation.Vertical;
                        parent.SetGravity(GravityFlags.Right);

                    }
                } catch (Exception) {
                }

                return alert;
            }
            return null;
        }

        /// <summary>
        /// Two-button array form where both buttons call a handler; textInputs must be non-null,
        /// since its Length is read directly.
        /// </summary>
        public static AlertDialog createDialog(Activity activity, string title, string negativeButton, string positiveButton, View input, EditText[] textInputs, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> negativeHandler, bool cancelable = false)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity);
            AlertDialog alert = null;
            InputMethodManager manager = (InputMethodManager)activity.GetSystemService (Context.InputMethodService);
            int count = textInputs.Length;
            foreach (var textInput in textInputs)
            {
                textInput.FocusChange += (o, t) => {focusChange(manager, textInput);};
            }
            builder.SetTitle(title)
                .SetView(input)

                .SetNegativeButton(negativeButton, (sender, e) => {
                    for (int i = 0; i < count; i++)
                    {
                        manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                    }
                    alert.Dismiss ();
                    negativeHandler (sender, e);

                })
                .SetPositiveButton(positiveButton, (sender,e) => {

                    for (int i = 0; i < count; i++)
                    {
                        manager.HideSoftInputFromWindow (textInputs[i].WindowToken, 0);
                    }
                    alert.Dismiss ();
                    positiveHandler (sender, e);
                });
            alert = builder.Create ();
            alert.SetCancelable (cancelable);
            alert.SetCanceledOnTouchOutside (cancelable);
            alert.Show ();
            return alert;
        }

        /// <summary>
        /// Two-button message dialog; negativeHandler is optional, while the positive button always
        /// calls positiveHandler. It returns null when activity is null.
        /// </summary>
        public static AlertDialog createConfirmDialog(Activity activity, string title, string message, string negativeButton, string positiveButton, EventHandler<DialogClickEventArgs> positiveHandler, EventHandler<DialogClickEventArgs> negativeHandler = null, bool cancelable = false)
        {
            if (activity != null)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                AlertDialog alert = null;
                // run on ui thread to resolve error: "Can't create handler inside thread that has not called Looper.prepare()" that comes intermittently
                activity.RunOnUiThread(() => { 

                    builder.SetTitle (title)
                        .SetMessage (message)
                        .SetNegativeButton (negativeButton, (sender, e) => {
                            alert.Dismiss ();
                            // A null negativeHandler makes the negative button simply close the
                            // dialog.
                            if (negativeHandler != null) {
                                negativeHandler (sender, e);
                            }
                        })
                        .SetPositiveButton (positiveButton, (sender,e) => {
                            alert.Dismiss ();
                            positiveHandler(sender, e);
                        });

                    alert = builder.Create ();
                    alert.SetCancelable (cancelable);
                    alert.SetCanceledOnTouchOutside (cancelable);

                    alert.Show ();
                });
                // RunOnUiThread runs the action at once when called on the UI thread, so alert is
                // set by now; from another thread the action is queued, and this can still return
                // null.
                return alert;

            }
            return null;
        }

        /// <summary>
        /// Builds one CheckBox per title in a vertical container inside a ScrollView and shows it
        /// through the EditText[] createDialog overload. When the positive button is pressed,
        /// handleChecked is called once per checked index, in the order the boxes were checked. An
        /// empty titles array shows an empty list.
        /// </summary>
        public static void createCheckBoxDialog(Activity activity, string[] titles, string title, string negativeButton, string positiveButton, Action<int> handleChecked)
        {
            int count = titles.Length;
            // Holds the indices of the boxes currently checked, in checking order: checking 2,
            // then 0, then unchecking 2 leaves [0], so handleChecked(0) is the only call.
            System.Collections.Generic.List<int> numsChecked = new System.Collections.Generic.List<int>();
            ScrollView scrollView = new ScrollView (activity);
            LinearLayout container = new LinearLayout (activity);
            container.Orientation = Orientation.Vertical;
            container.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            container.SetPadding (5, 5, 5, 5);
            for (int i = 0; i < count; i++)
            {
                CheckBox cb = new CheckBox (container.Context);
                cb.Text = titles [i];
                // Copied each iteration because a for loop's i is one shared variable; capturing i
                // itself would make every handler see the value count left after the loop.
                int index = i;
                cb.CheckedChange += (sender, e) => {
                    if (e.IsChecked) {
                        numsChecked.Add (index);
                    } else {
                        // Removing the index on uncheck means only boxes still checked when the
                        // button is pressed are reported.
                        numsChecked.Remove (index);
                    }
                };
                container.AddView (cb);
            }
            scrollView.AddView(container);
            // Only the dialog creation is sent to the UI thread; the check-box views above are
            // built on the calling thread.
            activity.RunOnUiThread (() => {
                // With these argument types the call resolves to the EditText[] overload, whose
                // null check leaves the keyboard loops empty.
                DialogBuilder.createDialog (activity, title, negativeButton, positiveButton, scrollView, null, (e, o) => {
                    foreach (var num in numsChecked)
                    {
                        handleChecked(num);
                    }
                });
            
            });

        }

        /// <summary>
        /// Same check-box list shown through the three-button array overload. Both handler lambdas
        /// share one index list, so each reports the boxes checked at the moment its button is
        /// pressed.
        /// </summary>
        public static void createCheckBoxDialog(Activity activity, string[] titles, string title, string negativeButton, string positiveButton, string neutralButton, Action<int> positiveHandleChecked, Action<int> neutralHandleChecked)
        {
            int count = titles.Length;
            System.Collections.Generic.List<int> numsChecked = new System.Collections.Generic.List<int>();
            ScrollView scrollView = new ScrollView (activity);
            LinearLayout container = new LinearLayout (activity);
            container.Orientation = Orientation.Vertical;
            container.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            container.SetPadding (5, 5, 5, 5);
            for (int i = 0; i < count; i++)
            {
                CheckBox cb = new CheckBox (container.Context);
                cb.Text = titles [i];
                int index = i;
                cb.CheckedChange += (sender, e) => {
                    if (e.IsChecked) {
                        numsChecked.Add (index);
                    } else {
                        numsChecked.Remove (index);
                    }
                };
                container.AddView (cb);
            }
            scrollView.AddView(container);
            activity.RunOnUiThread (() => {
                // That overload defaults cancelable to true, so this dialog can also be closed by
                // the back key or an outside touch, and then no indices are reported.
                DialogBuilder.createDialog (activity, title, negativeButton, positiveButton, neutralButton, scrollView, null, (e, o) => {
                    foreach (var num in numsChecked)
                    {
                        positiveHandleChecked(num);
                    }
                }
, (e, o) => {
                    foreach (var num in numsChecked)
                    {
                        neutralHandleChecked(num);
                    }
                });

            });

        }
    }

}
