/*
 * Exercises AndroidLibs helpers (message dialogs, a three-button confirm dialog, the drag-and-drop
 * list, the resize animation and the radio-group helpers). Each test boots its own Device, drives
 * it with text commands such as "start", "drag" and "dialog", and checks the text that Screen()
 * returns. The nested activities and adapters build a three-row list whose adapter reorders Items
 * on a drop. Both the activity and the adapter write each drop into Drops, so a test can see which
 * callbacks ran and in what order. The Collection attribute places every test here in the one
 * xUnit collection "App", so they do not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidLibs;
using AndroidLibs.Animations;
using Xunit;

namespace EcoManage.Tests
{
    // AndroidLibs' own code on the stand-in phone.
    [Collection("App")]
    public class AndroidLibsTests
    {
        /// <summary>
        /// An empty activity marked as main launcher, so the test assembly handed to Device.Boot
        /// declares a launcher activity with no content of its own.
        /// </summary>
        [Activity(MainLauncher = true)]
        public class TestActivity : Activity
        {
        }

        // A drag-and-drop list of Items; the activity is its listener, the adapter moves the dropped item.
        [Activity]
        public class DragActivity : Activity, DragNDropListView.OnItemDragNDropListener
        {
            /// <summary>
            /// Items is the list's data, and the Rows adapter reorders it in place. Drops logs each
            /// drop callback in call order as "listener start end" or "adapter start end".
            /// </summary>
            public readonly List<string> Items = new List<string> { "a", "b", "c" }, Drops = new List<string>();
            protected DragNDropListView list;

            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                list = new DragNDropListView(this);
                // Rows reads this activity's Items for every row, so after a drop the screen shows
                // Items in their new order.
                list.setDragNDropAdapter(new Rows(this));
                list.setOnItemDragNDropListener(this);
                SetContentView(list);
            }

            public void onItemDrag(DragNDropListView parent, View view, int position, long id) { }
            /// <summary>
            /// The listener only records the drop; moving the item is left to the adapter's
            /// onItemDrop.
            /// </summary>
            public void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id) => Drops.Add("listener " + startPosition + " " + endPosition);
        }

        // The same list behind a wrapper adapter, as a list with header or footer views has.
        [Activity]
        public class WrappedDragActivity : DragActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                // Replaces the list's adapter with a Wrapper around it. The DragNDropAdapter is
                // then reachable only through IWrapperListAdapter.WrappedAdapter.
                list.Adapter = new Wrapper(list.Adapter);
            }
        }

        /// <summary>
        /// Forwards count, items, ids and views unchanged to the wrapped adapter, so the list looks
        /// the same as without it.
        /// </summary>
        class Wrapper : BaseAdapter, IWrapperListAdapter
        {
            public Wrapper(IListAdapter wrapped) { WrappedAdapter = wrapped; }
            public IListAdapter WrappedAdapter { get; }
            public override int Count => WrappedAdapter.Count;
            public override Java.Lang.Object GetItem(int position) => WrappedAdapter.GetItem(position);
            public override long GetItemId(int position) => WrappedAdapter.GetItemId(position);
            public override View GetView(int position, View convertView, ViewGroup parent) => WrappedAdapter.GetView(position, convertView, parent);
        }

        class Rows : BaseAdapter<string>, DragNDropAdapter
        {
            readonly DragActivity activity;
            public Rows(DragActivity activity) { this.activity = activity; }

            public override int Count => activity.Items.Count;
            public override string this[int position] => activity.Items[position];
            public override long GetItemId(int position) => position;
            /// <summary>
            /// Builds a new TextView on every call and ignores convertView. Its Text is what
            /// Screen() lists as a row, for example [0] "a".
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(activity) { Text = activity.Items[position] };
            public int getDragHandler() => 0;
            public void onItemDrag(DragNDropListView parent, View view, int position, long id) { }

            /// <summary>
            /// Moves the item by removing it and then inserting it at endPosition, which is counted
            /// after the removal. For a drop from 0 to 2 on a, b, c: removing "a" leaves b, c, and
            /// inserting at 2 gives b, c, a, the order the drag test expects.
            /// </summary>
            public void onItemDrop(DragNDropListView parent, View view, int startPosition, int endPosition, long id)
            {
                activity.Drops.Add("adapter " + startPosition + " " + endPosition);
                var item = activity.Items[startPosition];
                activity.Items.RemoveAt(startPosition);
                activity.Items.Insert(endPosition, item);
            }
        }

        static Device Boot()
        {
            // A new Guid in the folder name gives each test its own directory under the temp path.
            var device = new Device(Path.Combine(Path.GetTempPath(), "androidlibs-" + Guid.NewGuid()));
            device.Boot(typeof(AndroidLibsTests).Assembly);
            return device;
        }

        [Fact]
        public void MessageIsShownOnceUntilItsButtonIsPressed()
        {
            var device = Boot();
            const string text = "Please fill out all required fields.";
            AndroidMethods.message("Error", text, "OK", device.Activity);
            // The same message is requested twice before the UI runs. After a single "dialog OK"
            // no dialog remains, so the second request must not have stacked a second dialog.
            AndroidMethods.message("Error", text, "OK", device.Activity);
            // Lets queued UI work run so the dialog exists before the screen is read.
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());

            Assert.Equal("ok", device.Command("dialog OK"));
            Assert.DoesNotContain("dialog", device.Screen());

            // Once dismissed, the same text can be shown again, so the duplicate check holds only
            // while the first message is still showing.
            AndroidMethods.message("Error", text, "OK", device.Activity);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());
            device.Command("dialog OK");

            // a cancelable message cancelled by back can be shown again too
            AndroidMethods.message("Error", text, "OK", device.Activity, true);
            device.Idle();
            Assert.DoesNotContain("dialog", device.Command("back"));
            AndroidMethods.message("Error", text, "OK", device.Activity, true);
            device.Idle();
            Assert.Contains("message \"" + text + "\"", device.Screen());
            device.Command("dialog OK");
        }

        [Fact]
        public void DraggedRowIsDroppedOnAnotherRow()
        {
            var device = Boot();
            device.Command("start DragActivity");
            var activity = (DragActivity)device.Activity;
            const string moved = "activity: DragActivity\n  [0] \"b\"\n  [1] \"c\"\n  [2] \"a\"";

            // Drags row 0 onto row 2. The listener is expected to be told before the adapter.
            Assert.Equal("ok", device.Command("drag screen 0 2"));
            Assert.Equal(new[] { "listener 0 2", "adapter 0 2" }, activity.Drops);
            Assert.Equal(moved, device.Screen());

            // The list has no row 3, so this drag must call neither callback and must leave the
            // order as it was.
            Assert.Equal("ok", device.Command("drag screen 1 3"));
            Assert.Equal(2, activity.Drops.Count);
            Assert.Equal(moved, device.Screen());
        }

        [Fact]
        public void DraggedRowOfAWrappedAdapterReachesTheAdapterItWraps()
        {
            var device = Boot();
            device.Command("start WrappedDragActivity");
            Assert.Equal("ok", device.Command("drag screen 0 2"));
            Assert.Equal(new[] { "listener 0 2", "adapter 0 2" }, ((DragActivity)device.Activity).Drops);
        }

        [Fact]
        public void ThreeButtonConfirmDialogShowsItsMessageAndEachButtonRunsItsOwnHandler()
        {
            var device = Boot();
            var pressed = new List<string>();
            // Show builds the dialog on the UI thread, and each button handler records its own
            // label. The test calls Show again after "Later" because pressing a button leaves no
            // dialog for the "No" command.
            void Show() => device.Activity.RunOnUiThread(() => DialogBuilder.createConfirmDialog(device.Activity, "Add a new ...", "Which one?", "No", "Yes", "Later",
                (s, e) => pressed.Add("No"), (s, e) => pressed.Add("Yes"), (s, e) => pressed.Add("Later")));
            Show();
            Assert.Contains("message \"Which one?\"", device.Screen());
            device.Command("dialog Later");
            Show();
            device.Command("dialog No");
            // One entry per press, in press order, proves that each button ran only its own
            // handler.
            Assert.Equal(new[] { "Later", "No" }, pressed);
        }

        [Fact]
        public void ResizeAnimationEndsAtItsTargetHeight()
        {
            var device = Boot();
            var view = new View(device.Activity) { LayoutParameters = new ViewGroup.LayoutParams(100, 50) };
            // Animates the view's height from 50 to 200 over 10 ms.
            view.StartAnimation(new ResizeAnimation(50, 200, view) { Duration = 10 });
            // Waits until the height leaves its starting 50, then requires the target height of
            // 200.
            Assert.True(device.WaitFor(() => view.LayoutParameters.Height != 50));
            Assert.Equal(200, view.LayoutParameters.Height);
        }

        [Fact]
        public void RadioGroupWithNoButtonCheckedHasNoCheckedText()
        {
            var device = Boot();
            var group = new RadioGroup(device.Activity);
            // Adds one button per label in array order, so child 1 is "Cool".
            AndroidMethods.setRadioButtons(device.Activity, new[] { "Heat", "Cool" }, group);
            // With no button checked, the helper gives null rather than an empty string.
            Assert.Null(AndroidMethods.getRadioGroupCheckedText(group));
            ((RadioButton)group.GetChildAt(1)).Checked = true;
            Assert.Equal("Cool", AndroidMethods.getRadioGroupCheckedText(group));
        }
    }
}
