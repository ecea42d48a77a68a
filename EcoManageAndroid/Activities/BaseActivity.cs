/*
 * Gives subclasses a shared setup: OnCreate inflates the layout the subclass names through
 * LayoutResource, then looks for a view with the toolbar id and, if one is found, installs it as
 * the support action bar with the up button shown.
 */
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using EcoManageLibs.Backend;
using static EcoManageLibs.Backend.RoomHandler;
using Android.Content;
using EcoManageLibs.UIInterfaces;
using Java.Interop;
using EcoManageLibs;
using Android.Graphics.Drawables;
using Android.Graphics;
using Java.Util.Concurrent;
using Android.Graphics.Drawables.Shapes;

namespace EcoManageAndroid.Activities
{
    public abstract class BaseActivity : AppCompatActivity
    {
        protected abstract int LayoutResource { get; }

        public Toolbar Toolbar { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(LayoutResource);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);

                SupportActionBar.SetHomeButtonEnabled(true);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            }
        }

        /// <summary>
        /// Write-only, and it calls straight into Toolbar, so it can only be used after OnCreate
        /// has found a toolbar in the layout.
        /// </summary>
        protected int ActionBarIcon
        {
            set { Toolbar.SetNavigationIcon(value); }
        }
    }
}	
