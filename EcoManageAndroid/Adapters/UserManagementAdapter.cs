/*
 * Lists the users of a key beneath a first row for this device. Counts and positions are shifted
 * by one. Row 0 shows the nickname and email stored in preferences, and row n shows data[n - 1].
 * The first entry of data gets a white layout and the rest another.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using ZalvaDor.JSONObjects;
using EcoManageLibs;

namespace EcoManageAndroid.Adapters
{
	public class UserManagementAdapter : BaseAdapter<string>
	{
		private readonly Activity context;
		private readonly UserForKey[] data;
		private readonly ListView table;
		public UserManagementAdapter(Activity context, UserForKey[] data, ListView table)
		{
			this.context = context;
			this.data = data;
			this.table = table;
		}
		/// <summary>
		/// Row 0 has no entry in data, so it reads as an empty string; for example, row 2 yields
		/// data[1].Name.
		/// </summary>
		public override string this[int position] { get { return data == null || position == 0 ? "" : data[position - 1].Name; } }
		/// <summary>
		/// A null array still gives one row, the device's own.
		/// </summary>
		public override int Count { get { return data == null ? 1 : data.Length + 1; } }
		public override long GetItemId(int position)
		{
			return position;
		}
		public override View GetView(int position, View convertView,
			ViewGroup parent)
		{
			// After this shift, -1 means the device's own row and 0 the first user; row 3 becomes
			// index 3 - 1 = 2.
			position = position - 1;
			View view = null;
			if (position == -1)
			{
				if (view == null)
				{
					view = context.LayoutInflater.Inflate(Resource.Layout.UserManagementSelf, null);
				}
				TextView nickname = view.FindViewById<TextView>(Resource.Id.nickname);
				TextView email = view.FindViewById<TextView>(Resource.Id.email);
				nickname.Text = Initializer.uipreferenceHandler.getString("nickname") + " (this device)";
				email.Text = Initializer.uipreferenceHandler.getString("email");
			}
			else if (position == 0)
			{
				if (view == null)
				{
					view = context.LayoutInflater.Inflate(Resource.Layout.UserManagementSelfWhite, null);
				}
				TextView nickname = view.FindViewById<TextView>(Resource.Id.nickname);
				TextView email = view.FindViewById<TextView>(Resource.Id.email);
				UserForKey user = data[position];
				nickname.Text = user.Name + " (" + user.DeviceAgent + ")";
				email.Text = user.Email;
			}
			else
			{
				if (view == null)
				{
					view = context.LayoutInflater.Inflate(Resource.Layout.UserManagementOther, null);
				}
				TextView nickname = view.FindViewById<TextView>(Resource.Id.nickname);
				TextView email = view.FindViewById<TextView>(Resource.Id.email);
				UserForKey user = data[position];
				nickname.Text = user.Name + " (" + user.DeviceAgent + ")";
				email.Text = user.Email;
			}
			return view;
		}
	}
}
