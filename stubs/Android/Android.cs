// Stand-in for Mono.Android (Android.*, Java.Lang): only the members that the app calls, doing
// what the phone (Phone.cs) needs to run the app here. There is no screen and no sound device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
	}

	public enum Result { Canceled = 0, Ok = -1 }

	public class Activity : Context
	{
		public Window Window { get; } = new Window();
		public Context ApplicationContext => this;

		/// <summary>
		/// SetTheme ignores the id in this stub; on Android it sets the activity's theme.
		/// </summary>
		public void SetTheme(int resid) { }
		public void Finish() => Phone.Current.End();

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnBackPressed() => Finish();

		// What Android calls; the phone uses these.
		internal void Launch() { OnCreate(null); OnStart(); OnResume(); }
		internal void Close() { OnPause(); OnStop(); OnDestroy(); }
		internal void SendActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
	}

	public class Dialog
	{
		readonly string message;
		internal Dialog(string message) { this.message = message; }
		public void Show() => Phone.Print("alert: " + message);
	}
}

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public class Context
	{
		public Resources Resources => new Resources(GetType().Assembly);
		/// <summary>
		/// PackageName is the lower-cased namespace of the object's class here, while Android gives
		/// the package name from the app's manifest.
		/// </summary>
		public string PackageName => GetType().Namespace.ToLowerInvariant();

		// Kept in a file per name in the phone's data folder, so values stay between runs.
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
			new SharedPreferences(Path.Combine(Phone.DataDir, name + ".json"));
	}

	public class Intent
	{
		readonly Dictionary<string, int> extras = new Dictionary<string, int>();
		public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
		public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) ? value : defaultValue;
	}

	public interface ISharedPreferences
	{
		bool Contains(string key);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}

	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, string> values;

		public SharedPreferences(string file)
		{
			this.file = file;
			values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}

		public bool Contains(string key) => values.ContainsKey(key);
		public string GetString(string key, string defValue) => values.TryGetValue(key, out var value) ? value : defValue;
		/// <summary>
		/// Edit hands back this same object, so PutString and Remove show in GetString before
		/// Commit; on Android an editor's changes reach the preferences only on commit or apply.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;
		public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
		public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }

		public bool Commit()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(values));
			return true;
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
	public enum ScreenOrientation { Landscape = 0 }
}

namespace Android.Content.Res
{
	public class Resources
	{
		readonly Assembly app;
		internal Resources(Assembly app) { this.app = app; }

		// A fixed landscape phone.
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1920, HeightPixels = 1080, Density = 3 };

		// The field name of the id in the app's Resource class.
		public string GetResourceEntryName(int resid) =>
			app.GetTypes().Where(t => t.DeclaringType?.Name == "Resource").SelectMany(t => t.GetFields())
				.First(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == resid).Name;
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
	}
}

namespace Android.OS
{
	public class Bundle
	{
		internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();
		public void PutString(string key, string value) => Values.Add(new KeyValuePair<string, object>(key, value));
		public void PutBoolean(string key, bool value) => Values.Add(new KeyValuePair<string, object>(key, value));
		public void PutDouble(string key, double value) => Values.Add(new KeyValuePair<string, object>(key, value));
		public override string ToString() => string.Join(" ", Values.Select(v => $"{v.Key}={v.Value}".Replace('\n', ' ')));
	}
}

namespace Android.Views
{
	public enum WindowFeatures { ActionBar = 8 }

	public class Window
	{
		/// <summary>
		/// Always answers true and changes nothing here; Android's requestFeature returns whether
		/// the feature is supported.
		/// </summary>
		public bool RequestFeature(WindowFeatures featureId) => true;
	}

	public enum MotionEventActions { Down = 0, Up = 1, Cancel = 3 }

	public class MotionEvent
	{
		public MotionEventActions Action { get; }
		internal MotionEvent(MotionEventActions action) { Action = action; }
	}

	public class View
	{
		public View() { }
		public View(Context context) { }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public virtual bool OnTouchEvent(MotionEvent e) => false;
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context) { }

		public class LayoutParams
		{
			public const int WrapContent = -2;
			/// <summary>
			/// The width and height are dropped here; Android keeps them in the params' width and
			/// height fields.
			/// </summary>
			public LayoutParams(int width, int height) { }
		}
	}
}

namespace Android.Widget
{
	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
	}
}

namespace Android.Media
{
	// Sounds nothing: starting a sound prints its resource's name.
	public class MediaPlayer
	{
		readonly Context context;
		readonly int resid;
		public bool IsPlaying { get; private set; }

		MediaPlayer(Context context, int resid) { this.context = context; this.resid = resid; }

		public static MediaPlayer Create(Context context, int resid) => new MediaPlayer(context, resid);

		public void Start()
		{
			// IsPlaying stays true until Stop or Release, as no sound ever ends here; on Android
			// it turns false once playback completes.
			IsPlaying = true;
			Phone.Print("sound: " + context.Resources.GetResourceEntryName(resid));
		}

		public void Stop() => IsPlaying = false;
		/// <summary>
		/// Release only clears IsPlaying; on Android a released player can no longer be used.
		/// </summary>
		public void Release() => IsPlaying = false;
	}
}

namespace Android
{
	public static class Resource
	{
		public static class Style
		{
			public const int ThemeHoloLight = 16973934;
		}
	}
}

namespace Java.Lang
{
	public class RuntimeException : System.Exception { }

	public class Class
	{
		public static Class FromType(Type type) => new Class();
	}
}
