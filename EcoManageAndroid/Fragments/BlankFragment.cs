/*
 * A placeholder fragment that inflates the BlankScreen layout and implements every BaseFragment
 * hook as a no-op. It shows a view without looking up elements, attaching events, clearing the
 * action bar or reacting to swipes.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using CrossSQL.SQLTables;
using CrossSQL;

namespace EcoManageAndroid.Fragments
{
    public class BlankFragment : BaseFragment
    {
        public static BlankFragment NewInstance()
        {
            // Created with an empty argument bundle, as the other fragments are.
            var frag = new BlankFragment { Arguments = new Bundle() };

            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root; the view is not attached until the fragment is added.
            base.OnCreateView(inflater, container, savedInstanceState);

            //Look at the::setUIElements() simmilar/equivelent method here
            return inflater.Inflate(Resource.Layout.BlankScreen, null);
        }

        protected override void setUIElements()
        {
            //Nothing
        }

        protected override void setUIEvents()
        {
            //Nothing
        }

        protected override void clearActionBarEvents()
        {
            //Nothing
        }

        public override void handleSwipeDown()
        {
            //Nothing
        }

        public override void handleSwipeUp()
        {
            // Nothing
        }
    }
}
