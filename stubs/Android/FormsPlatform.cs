// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android, Forms.Init,
// ExportRendererAttribute). Xamarin.Forms itself is the real package; this hands it the phone's
// main thread, a ticker whose animations end at once (there is no screen), and the renderers.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}

	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new PlatformServices();
			Ticker.SetDefault(null);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		// There is no screen to draw on: running animations end at the main thread's next turn.
		class NoScreenTicker : Ticker
		{
			bool running;

			protected override void EnableTimer()
			{
				running = true;
				Phone.Current.Post(Tick);
			}

			protected override void DisableTimer() => running = false;

			void Tick()
			{
				SendFinish();
				if (running)
					Phone.Current.Post(Tick);
			}
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !Phone.Current.IsMainThread;
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;
			public void BeginInvokeOnMainThread(Action action) => Phone.Current.Post(action);
			public Ticker CreateTicker() => new NoScreenTicker();
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			public string GetHash(string input) => input.GetHashCode().ToString("x");
			/// <summary>
			/// The MD5 hash here is the same string.GetHashCode hex as GetHash, not an MD5 digest,
			/// and on .NET Core that hash changes from one process to the next.
			/// </summary>
			public string GetMD5Hash(string input) => GetHash(input);
			/// <summary>
			/// Every named font size is 14 here, whatever the size or element.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
			public Color GetNamedColor(string name) => Color.Default;
			/// <summary>
			/// Streams from URIs and isolated storage are not available here: both calls throw
			/// NotSupportedException.
			/// </summary>
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
			/// <summary>
			/// Opening a URI does nothing here, where Android opens it in another app.
			/// </summary>
			public void OpenUriAction(Uri uri) { }
			public void QuitApplication() => Phone.Current.End();
			/// <summary>
			/// Every native view measures 100 by 100 here, whatever the constraints.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 100));

			public void StartTimer(TimeSpan interval, Func<bool> callback) =>
				Task.Delay(interval).ContinueWith(_ => Phone.Current.Post(() => { if (callback()) StartTimer(interval, callback); }));
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement NewElement { get; }
		public TElement OldElement { get; }
	}

	public interface IVisualElementRenderer : IRegisterable
	{
		void SetElement(VisualElement element);
	}

	public class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }

		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

		protected void SetNativeControl(TNativeView control) => Control = control;
	}

	public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView> { }

	public class FormsApplicationActivity : Activity
	{
		Application application;

		protected void LoadApplication(Application application)
		{
			this.application = application;
			Application.Current = application;
			Phone.Current.Show(application.MainPage);
		}

		protected override void OnStart()
		{
			base.OnStart();
			application?.SendStart();
		}

		public override void OnBackPressed()
		{
			if (application?.MainPage?.SendBackButtonPressed() == true)
				return;
			base.OnBackPressed();
		}
	}
}
