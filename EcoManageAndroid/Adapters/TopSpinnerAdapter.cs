/*
 * Supplies spinner rows from a string array, each row inflated from the TopSpinner layout with a
 * text label and, for the first two rows only, an icon.
 */
namespace EcoManageAndroid.Adapters
{
	public class TopSpinnerAdapter : Android.Widget.BaseAdapter<string>
	{
		private Android.App.Activity context;
		private readonly string[] data;
		public TopSpinnerAdapter(Android.App.Activity context, string[] data)
		{
			this.context = context;
			this.data = data;
		}
		/// <summary>
		/// A null array acts as empty: Count is 0 and the indexer gives an empty string.
		/// </summary>
		public override string this[int position] { get { return data == null ? "" : data[position]; } }
		public override int Count { get { return data == null ? 0 : data.Length; } }
		public override long GetItemId(int position)
		{
			return position;
		}
		public override Android.Views.View GetView(int position, Android.Views.View convertView,
			Android.Views.ViewGroup parent)
		{
			Android.Views.View view = convertView;
			if (view == null)
			{
				view = context.LayoutInflater.Inflate(Resource.Layout.TopSpinner, null);
			}

			Android.Widget.TextView textView = view.FindViewById<Android.Widget.TextView>(Resource.Id.textView);
			Android.Widget.ImageView image = view.FindViewById<Android.Widget.ImageView>(Resource.Id.home_settings_image);
			// Visibility is reset first because a recycled view may come from a row past index 1
			// whose image was hidden.
			image.Visibility = Android.Views.ViewStates.Visible;
			if (position == 0)
			{
				image.SetImageResource(Resource.Drawable.Icon_Node_White);
			}
			else if (position == 1)
			{
				image.SetImageResource(Resource.Drawable.Icone_Node_Standard_White);
			}
			else
			{
				image.Visibility = Android.Views.ViewStates.Gone;
			}

			textView.Text = data[position];
			textView.SetTextColor(new Android.Graphics.Color(68, 201, 226));
			return view;
		}
	}
}
