/*
 * Shows the impact grid layout and nothing more: every hook is empty, so no views are bound, no
 * events are attached and swipes are ignored.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace EcoManageAndroid.Fragments
{
    public class ImpactFragment : BaseFragment
    {
        public static ImpactFragment NewInstance()
        {
            var frag = new ImpactFragment { Arguments = new Bundle() };
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.impactgrid_fragment, null);
        }

        /// <summary>
        /// Nothing in the layout is looked up or wired, so it stays inert.
        /// </summary>
        protected override void setUIElements() { }
        protected override void setUIEvents() { }
        protected override void clearActionBarEvents() { }

        public override void handleSwipeDown() { }
        public override void handleSwipeUp() { }
    }
}
