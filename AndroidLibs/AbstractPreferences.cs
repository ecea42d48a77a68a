/*
 * Static typed access to one shared ISharedPreferences store, which callers must assign to
 * preferences first. Getters return the stored value, or an empty string, 0 or false when the key
 * is absent or no store is set. Setters do nothing when no store is set.
 */
using System.Text;
using Android.Content;
using Android.App;

namespace AndroidLibs
{
	public abstract class AbstractPreferences
	{
		/// <summary>
		/// Shared by every getter and setter; while it is null, reads return defaults and writes
		/// are dropped.
		/// </summary>
		public static ISharedPreferences preferences;

		public static string getString (string key)
		{
			if (preferences != null)
				return preferences.GetString (key, "");

			return "";
		}

		public static int getInt (string key)
		{
			if (preferences != null)
				return preferences.GetInt (key, 0);

			return 0;
		}
		public static long getLong (string key)
		{
			if (preferences != null)
				return preferences.GetLong (key, 0);

			return 0;
		}

		public static float getFloat (string key)
		{
			if (preferences != null)
				return preferences.GetFloat (key, 0);

			return 0;
		}

		public static bool getBool (string key)
		{
			if (preferences != null)
				return preferences.GetBoolean (key, false);

			return false;
		}

		public static void setString (string key, string value)
		{
			if (preferences == null)
				return;

			// Each setter opens its own editor and writes exactly one key.
			var editor = preferences.Edit ();
			editor.PutString (key, value);
			// Apply queues the write in the background, and Commit then writes it synchronously
			// before the setter returns.
			editor.Apply ();
			editor.Commit ();
		}

		public static void setInt (string key, int value)
		{
			if (preferences == null)
				return;

			var editor = preferences.Edit ();
			editor.PutInt (key, value);
			editor.Apply ();
			editor.Commit ();
		}

		public static void setLong (string key, long value)
		{
			if (preferences == null)
				return;

			var editor = preferences.Edit ();
			editor.PutLong (key, value);
			editor.Apply ();
			editor.Commit ();
		}

		public static void setFloat (string key, float value)
		{
			if (preferences == null)
				return;

			var editor = preferences.Edit ();
			editor.PutFloat (key, value);
			editor.Apply ();
			editor.Commit ();
		}

		public static void setBool (string key, bool value)
		{
			if (preferences == null)
				return;

			var editor = preferences.Edit ();
			editor.PutBoolean (key, value);
			editor.Apply ();
			editor.Commit ();
		}
	}
}
