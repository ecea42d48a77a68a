/*
 * Models settings-screen rows as objects and renders them in a list. Each subclass decides the row
 * kind. The value-bearing subclasses load from the shared UI preference handler when constructed
 * and write back through it in their setters, so the handler holds the stored value and each
 * object keeps a cached copy. PreferenceAdapter inflates the layout that matches an object's exact
 * runtime type, fills in the title and description, and wires the row's control to those setters
 * or to a stored action.
 */
using System;
using System.ComponentModel;

using Android.App;
using Android.Views;
using Android.Widget;

using EcoManageLibs;

namespace EcoManageAndroid.Adapters
{
    public abstract class BasePreferenceObject
    {
		/// <summary>
		/// The title-only and blank rows pass null for key (and for description, and blank also for
		/// title), so code reading these fields must allow for null.
		/// </summary>
		protected string key;
		protected string title;
		protected string description;

        public string Title => title;

        public string Description => description;

        public BasePreferenceObject(string key, string title, string description)
        {
            this.key = key;
            this.title = title;
            this.description = description;
        }
    }

    public class CheckBoxPreferenceObject : BasePreferenceObject
    {
        bool value;

        public bool Value
        {
            get => value;
            set
            {
                // The store is written before the cached field, so once the setter returns, both
                // hold the same value.
                Initializer.uipreferenceHandler.setBool(key, value);
                this.value = value;
            }
        }

        public CheckBoxPreferenceObject(string key, string title, string description) : base(key, title, description)
        {
            // The initial state comes from the store. Each instance keeps its own cached field, so
            // two objects with the same key do not see each other's later changes.
            value = Initializer.uipreferenceHandler.getBool(key);
        }
    }

    public class StringPreferenceObject : BasePreferenceObject
    {
        string value;

        public string Value
        {
            get => value;
            set
            {
                Initializer.uipreferenceHandler.setString(key, value);
                this.value = value;
            }
        }

        public StringPreferenceObject(string key, string title, string description) : base(key, title, description)
        {
            value = Initializer.uipreferenceHandler.getString(key);
        }
    }

    /// <summary>
    /// Inherits the stored bool and its write-through setter, and adds the texts that the adapter
    /// shows as the description after a toggle.
    /// </summary>
    public class SwitchPreferenceObject : CheckBoxPreferenceObject
    {
        string textOn;
        string textOff;

        public string TextOn => textOn;

        public string TextOff => textOff;

        public SwitchPreferenceObject(string key, string title, string description, string textOn, string textOff) : base(key, title, description)
        {
            this.textOn = textOn;
            this.textOff = textOff;
        }
    }

    public class ActionPreferenceObject : BasePreferenceObject
    {
        Action action;

        public Action Action => action;

        public ActionPreferenceObject(string key, string title, string description, Action action) : base(key, title, description)
        {
            this.action = action;
        }
    }

    public class TitleOnlyPreferenceObject : BasePreferenceObject
    {
        public TitleOnlyPreferenceObject(string title) : base(null, title, null) { }
    }

    public class BlankPreferenceObject : BasePreferenceObject
    {
        public BlankPreferenceObject() : base(null, null, null) { }
    }

    public class PreferenceAdapter : BaseAdapter<string>
    {
        Activity activity;

        BasePreferenceObject[] preferences;

        public PreferenceAdapter(Activity activity, BasePreferenceObject[] preferences)
        {
            this.activity = activity;
            this.preferences = preferences;
        }

        /// <summary>
        /// Returns "" for every position; rows are built from the preferences array in GetView
        /// instead.
        /// </summary>
        public override string this[int position] => "";

        public override int Count => preferences.Length;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new view is inflated on every call and convertView is never reused, so event
            // handlers are attached only to fresh views and never pile up.
            View view = null;

            var pref = preferences[position];
            Type type = pref.GetType();
            // The types are compared for exact equality rather than with is, so a
            // SwitchPreferenceObject does not match the checkbox test even though it derives from
            // CheckBoxPreferenceObject.
            bool isCheckBox = type == typeof(CheckBoxPreferenceObject);
            bool isSwitch = type == typeof(SwitchPreferenceObject);
            bool isString = type == typeof(StringPreferenceObject);
            bool isAction = type == typeof(ActionPreferenceObject);
            bool isTitle = type == typeof(TitleOnlyPreferenceObject);
            bool isBlank = type == typeof(BlankPreferenceObject);

            if (isCheckBox)
                view = activity.LayoutInflater.Inflate(Resource.Layout.CheckBoxPrefView, null);
            else if (isSwitch)
                view = activity.LayoutInflater.Inflate(Resource.Layout.switchPrefView, null);
            else if (isString)
                view = activity.LayoutInflater.Inflate(Resource.Layout.stringPrefView, null);
            else if (isAction)
                view = activity.LayoutInflater.Inflate(Resource.Layout.actionPrefView, null);
            else if (isTitle)
                view = activity.LayoutInflater.Inflate(Resource.Layout.titlePrefView, null);
            else if (isBlank)
            {
                // Blank rows return before the title is filled in, since they carry no title.
                view = activity.LayoutInflater.Inflate(Resource.Layout.blankPrefView, null);
                return view;
            }

            view.FindViewById<TextView>(Resource.Id.titleView).Text = pref.Title;
            TextView description = null;
            // The string and title layouts have no description view, so description stays null for
            // them. For switch rows it is non-null, and the switch click handler below relies on
            // that.
            if (!isString && !isTitle)
            {
                description = view.FindViewById<TextView>(Resource.Id.descriptionView);
                description.Text = pref.Description;
            }

            if (isCheckBox)
            {
                var checkbox = view.FindViewById<CheckBox>(Resource.Id.settingCheckBox);
                checkbox.Checked = ((CheckBoxPreferenceObject)pref).Value;
                // Each change to the box goes straight through Value into the store.
                checkbox.CheckedChange += (b, d) => ((CheckBoxPreferenceObject)pref).Value = checkbox.Checked;
            }
            else if (isSwitch)
                view.FindViewById<LinearLayout>(Resource.Id.layout).Click += (b, d) =>
                {
                    ((SwitchPreferenceObject)pref).Value = !((SwitchPreferenceObject)pref).Value;
                    // After the flip, the description switches to TextOn or TextOff. Before the
                    // first click it shows the plain Description set above.
                    description.Text = ((SwitchPreferenceObject)pref).Value ? ((SwitchPreferenceObject)pref).TextOn : ((SwitchPreferenceObject)pref).TextOff;
                };
            else if (isString)
            {
                var editText = view.FindViewById<EditText>(Resource.Id.stringPref);
                editText.Text = ((StringPreferenceObject)pref).Value;
                // Every text change saves the whole current text through Value.
                editText.TextChanged += (b, d) => ((StringPreferenceObject)pref).Value = editText.Text;
            }
            else if (isAction)
                view.FindViewById<LinearLayout>(Resource.Id.actionLayout).Click += (b, d) => ((ActionPreferenceObject)pref).Action();

            return view;
        }
    }
}
