/*
 * Drives the settings screen, where the user edits the device nickname and email, toggles the
 * temperature unit, opens the default-mode screen, or wipes local data. OnCreate registers the
 * fragment as the settings handler's IUISettingsHandler. setUIElements looks up the views and then
 * asks the backend to fill the screen, which arrives as setSettingsRow calls keyed by row type.
 * Typing in the nickname or email field shows a submit bar whenever the text differs from the
 * stored preferences. Clicking a shadow-profile value opens a radio-group or seek-bar dialog. OK
 * on that dialog writes the chosen value into the profile, saves it through SQLActions, passes it
 * to the shadow profile handler and redraws the table.
 */
using System;

using CrossSQL;
using CrossSQL.SQLTables;

using ZalvaDor.JSONObjects;

using EcoManageAndroid.Activities;

using EcoManageLibs;
using EcoManageLibs.Backend;
using EcoManageLibs.UIInterfaces;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidLibs;

namespace EcoManageAndroid.Fragments
{
	public class SettingsFragment : BaseFragment, IUISettingsHandler
    {
        LinearLayout submitLayout;
        Button submitButton;
        EditText deviceNameEdit;
        EditText emailEdit;
        Button deleteButton;
        LinearLayout bottomLine;
        LinearLayout defaultModeButton;
        /// <summary>
        /// Local copy of the "temp_units" preference, true for Celsius. It is read in OnCreate and
        /// re-read after each toggle in the temperature row.
        /// </summary>
        bool isCelsius;
        TextView textViewToUpdate;
        public static SettingsFragment NewInstance()
        {
            var fragment = new SettingsFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Hands this fragment to the backend as its IUISettingsHandler, the object on which
            // setSettingsRow, hideSubmit and handleShadowProfileRowClick are called back.
            Initializer.initializeSettingsHandler(this);
            base.OnCreate(savedInstanceState);

            isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.Settings, null);
        }

        protected override void setUIElements()
        {
            // Views are looked up through the Activity rather than the fragment's own view, so the
            // Settings layout must already be part of the activity's hierarchy when this runs.
            submitLayout = Activity.FindViewById<LinearLayout>(Resource.Id.settings_submit_layout);
            submitButton = Activity.FindViewById<Button>(Resource.Id.settings_submit_button);
            deviceNameEdit = Activity.FindViewById<EditText>(Resource.Id.settings_device_name_edit);
            // Turns off the keyboard suggestion strip for the nickname field. The email field gets
            // the same setting below.
            deviceNameEdit.SetRawInputType(InputTypes.TextFlagNoSuggestions);
            emailEdit = Activity.FindViewById<EditText>(Resource.Id.settings_email_edit);
            emailEdit.SetRawInputType(InputTypes.TextFlagNoSuggestions);
            defaultModeButton = Activity.FindViewById<LinearLayout>(Resource.Id.settings_default_mode_layout);
            deleteButton = Activity.FindViewById<Button>(Resource.Id.settings_delete_button);
            bottomLine = Activity.FindViewById<LinearLayout>(Resource.Id.settings_bottom_line);
            showOrHideRoomSelection();

            setShadowProfileTable();
            // Runs last, after every view field is assigned, because setSettingsRow writes into
            // deviceNameEdit, emailEdit and the other views looked up above.
            Initializer.settingsHandler.setSettingsScreen();
        }

        private void showOrHideRoomSelection()
        {
        }

        protected override void setUIEvents()
        {
            // Sends both text fields together, even if only one changed, and sets the
            // "is_updating_email" flag in preferences.
            submitButton.Click += (object b, EventArgs d) =>
            {
                Initializer.settingsHandler.updateUserInfo(emailEdit.Text, deviceNameEdit.Text);
                Initializer.uipreferenceHandler.setBool("is_updating_email", true);
                return;
            };

            // Default-mode navigation is allowed only when the device handler has profile names. A
            // null ProfileNames shows an error dialog instead.
            defaultModeButton.Click += (object b, EventArgs d) =>
            {
                if (Initializer.deviceHandler.ProfileNames != null)
                {
                    MainActivity.externalNavigation(7, 4);
                    return;
                }

                Initializer.uidialogHandler.message("Error", "This home does not have the configuration required to use this feature.", false);
            };

            // Asks for confirmation before wiping local data. Only "Yes" calls resetDatabases,
            // because "No" has a null callback and only closes the dialog.
            deleteButton.Click += (object b, EventArgs d) =>
            {   
                Initializer.uidialogHandler.createConfirmDialog("Warning",
                "All locally stored data will be deleted. If you have any home locations, you may have to reset them. Are you sure you want to do this?",
                "Yes", "No",
                () =>
                {
                    Initializer.resetDatabases();
                }, null, false);
            };
        }

        /// <summary>
        /// Forwards the tapped setback value to the shadow profile handler and remembers the row's
        /// text view.
        /// </summary>
        void handleShadowProfileLayoutSelected(SetbackValue setbackValue, TextView textView)
        {
            Initializer.shadowProfileHandler.handleShadowProfileRowClick(setbackValue);
            textViewToUpdate = textView;
        }

        /// <summary>
        /// Shows the submit bar when either field differs from its stored preference, and hides it
        /// otherwise. For example, if the stored nickname is "Home" and the user types "Home2", the
        /// layout, button and bottom line become visible. Deleting back to "Home" hides them,
        /// provided the email also matches. Visibility changes go through RunOnUiThread, because
        /// hideSubmit can be called from outside the UI event path.
        /// </summary>
        void showSubmitIfNeeded()
        {
            if (deviceNameEdit.Text != Initializer.uipreferenceHandler.getString("nickname") || emailEdit.Text != Initializer.uipreferenceHandler.getString("email"))
            {
                Activity.RunOnUiThread(() =>
                {
                    submitLayout.Visibility = ViewStates.Visible;
                    submitButton.Visibility = ViewStates.Visible;
                    bottomLine.Visibility = ViewStates.Visible;
                });

                return;
            }

            Activity.RunOnUiThread(() =>
            {
                submitLayout.Visibility = ViewStates.Gone;
                submitButton.Visibility = ViewStates.Gone;
                bottomLine.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Fills one settings row, choosing what to do by the runtime type of value. A null value
        /// is treated as Int16, so it matches neither the string branch nor the bool branch and
        /// nothing happens. A row with only a title returns early. String rows are handled only for
        /// the keys "nickname" and "email", and any other key is ignored. Every bool row is treated
        /// as the temperature-unit row, whatever its key.
        /// </summary>
        public void setSettingsRow(string title, string description, string key, object value)
        {
            Activity.RunOnUiThread(() => 
            {
                Type type = value == null ? typeof(Int16) : value.GetType();

                if ((title != null && description == null && key == null && value == null))
                {
                    return;
                }

                if (type == typeof(string))
                {
                    if (key == "nickname")
                    {
                        Activity.FindViewById<TextView>(Resource.Id.settings_device_name_label).Text = title;
                        // The text comes from the stored preference, not from value. The
                        // TextChanged handler is attached after the text is set, so this initial
                        // fill does not trigger showSubmitIfNeeded.
                        deviceNameEdit.Text = Initializer.uipreferenceHandler.getString("nickname");
                        deviceNameEdit.TextChanged += delegate
                        {
                            showSubmitIfNeeded();
                        };
                    }
                    else if (key == "email")
                    {
                        Activity.FindViewById<TextView>(Resource.Id.settings_email_label).Text = title;
                        emailEdit.Text = Initializer.uipreferenceHandler.getString("email");
                        emailEdit.TextChanged += delegate
                        {
                            showSubmitIfNeeded();
                        };
                    }
                }
                else if (type == typeof(bool))
                {
                    Activity.FindViewById<TextView>(Resource.Id.settings_temp_label).Text = title;
                    TextView tempUnit = Activity.FindViewById<TextView>(Resource.Id.settings_temperature_value);
                    // true shows "Celsius" and false shows "Fahrenheit".
                    tempUnit.Text = Initializer.uipreferenceHandler.getBool("temp_units") ? "Celsius" : "Fahrenheit";

                    Activity.FindViewById<LinearLayout>(Resource.Id.settings_temp_layout).Click +=
                    (object b, EventArgs d) =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            // Flips the stored preference and reads it back to set the label and
                            // isCelsius. The shadow profile table is then rebuilt from the new
                            // setting.
                            Initializer.uipreferenceHandler.setBool("temp_units", !Initializer.uipreferenceHandler.getBool("temp_units"));
                            tempUnit.Text = Initializer.uipreferenceHandler.getBool("temp_units") ? "Celsius" : "Fahrenheit";
                            isCelsius = Initializer.uipreferenceHandler.getBool("temp_units");
                            setShadowProfileTable();
                        });
                    };
                }
            });
        }

        /// <summary>
        /// Does not hide the bar unconditionally. It repeats the comparison, so the bar stays
        /// visible while either field still differs from the stored values.
        /// </summary>
        public void hideSubmit()
        {
            showSubmitIfNeeded();
        }

        /// <summary>
        /// Always reports position 1, whatever is selected.
        /// </summary>
        public int getProfileSpinnerPosition()
        {
            return 1;
        }

        /// <summary>
        /// Builds the edit dialog for one shadow-profile value. The local variable value is
        /// captured by the change listeners and read when OK is pressed. It starts equal to start,
        /// so pressing OK without touching the control saves the current value. DefaultMode uses a
        /// radio group over deviceHandler.Modes. Every other setback value uses a seek bar whose
        /// range is shifted so that it begins at zero.
        /// </summary>
        public void handleShadowProfileRowClick(ShadowProfiles profile, SetbackValue setbackValue, int min, int max, int value, int start, string title)
        {
            View promptView = null;

            if (setbackValue == SetbackValue.DefaultMode)
            {
                promptView = Activity.LayoutInflater.Inflate(Resource.Layout.ModeRadioButtons, null);

                RadioGroup radioGroup = promptView.FindViewById<RadioGroup>(Resource.Id.mode_radio_button_group);
                AndroidMethods.setRadioButtons(Activity, Initializer.deviceHandler.Modes, radioGroup);
                // Pre-selects the radio button at index start, which is the current mode.
                AndroidMethods.checkRadioButton(radioGroup, start);

                radioGroup.CheckedChange += (object b, RadioGroup.CheckedChangeEventArgs d) =>
                {
                    // A new selection replaces value with the checked button's index.
                    value = AndroidMethods.getRadioButtonIndex(radioGroup);
                };
                value = start;
                start -= min;
            }
            else
            {
                promptView = Activity.LayoutInflater.Inflate(Resource.Layout.DialogSeekBar, null);

                TextView seekText = promptView.FindViewById<TextView>(Resource.Id.seek_bar_value_text);
                SeekBar seek = promptView.FindViewById<SeekBar>(Resource.Id.seek_bar_seek);

                // Both minutes-to-unoccupied values are displayed multiplied by 5. For example, a
                // stored 6 is shown as "30".
                if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied || setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
                {
                    seekText.Text = (start * 5).ToString();
                }
                else
                {
                    seekText.Text = start.ToString();
                }
                value = start;
                start -= min;

                // SeekBar progress starts at zero, so the range and position are offset by min.
                // For example, with min 55, max 85 and start 70, Max becomes 30 and Progress
                // becomes 15. Dragging to progress 20 sets value to 75.
                seek.Max = max - min;
                seek.Progress = start;
                seek.ProgressChanged += delegate
                {
                    value = seek.Progress + min;
                    Activity.RunOnUiThread(() =>
                    {
                        if (setbackValue == SetbackValue.DayTimeMinutesToUnoccupied || setbackValue == SetbackValue.NightTimeMinutesToUnoccupied)
                        {
                            seekText.Text = (value * 5).ToString();
                        }
                        else if (setbackValue == SetbackValue.DefaultMode)
                        {
                            if (value < Initializer.deviceHandler.Modes.Length)
                            {
                                seekText.Text = Initializer.deviceHandler.Modes[value];
                            }
                        }
                        else
                        {
                            seekText.Text = value.ToString();
                        }
                    });
                };
            }

            // Cancel discards the edit. The OK callback converts value into the profile, saves the
            // row with SQLActions.update, passes it to the shadow profile handler and then redraws
            // the table.
            DialogBuilder.createDialog(Activity, title, "Cancel", "OK", promptView, null,
                (object b, DialogClickEventArgs d) =>
                {
                    profile = Initializer.shadowProfileHandler.setProfileFromSetbackValue(setbackValue, profile, value);
                    SQLActions.update(profile);
                    Initializer.shadowProfileHandler.updateShadowProfile(profile);
                    setShadowProfileTable();
                });
        }

        public void setShadowProfileTable(int selection = 0, bool setSpinners = true)
        {
        }

        public void setTypeDescription(string description)
        {
            Activity.RunOnUiThread(() =>
            {
            });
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
