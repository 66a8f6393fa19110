// The phone: does Android's part for the app here. It starts the activity marked MainLauncher,
// runs the main thread's message loop, shows pages (appearing, disappearing, renderers), takes
// taps as typed lines and prints what the phone shows and plays. The start program and the
// tests both drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace StandIn
{
	public class Phone : SynchronizationContext
	{
		public static new Phone Current { get; private set; }

		// The phone's setting for where apps keep their files; tests point it elsewhere.
		public static string DataDir { get; set; } = Environment.GetEnvironmentVariable("PHONE_DATA")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phone");

		static readonly object printLock = new object();
		static readonly object alertSubscriber = new object();
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
		readonly List<string> lines = new List<string>();
		readonly Assembly app;
		readonly TextWriter output;
		readonly Thread thread;
		Activity activity;
		bool ending;

		public Phone(Assembly app, TextWriter output)
		{
			this.app = app;
			this.output = output;
			Current = this;
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
			Post(Launch);
		}

		public bool IsMainThread => Thread.CurrentThread == thread;
		public bool Crashed { get; private set; }
		public Page ShownPage { get; private set; }
		public string[] Lines { get { lock (printLock) return lines.ToArray(); } }

		public static void Print(string line)
		{
			lock (printLock)
			{
				Current.lines.Add(line);
				Current.output.WriteLine(line);
			}
		}

		public void Post(Action action)
		{
			try
			{
				queue.Add(action);
			}
			catch (InvalidOperationException)
			{
				// The phone has ended.
			}
		}

		public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

		// A typed line: "tap NAME", "back" or "look".
		public void Enter(string line) => Post(() =>
		{
			var words = line.Trim().Split(' ', 2);
			if (words[0] == "tap" && words.Length == 2)
				Tap(words[1]);
			else if (words[0] == "back")
				activity.OnBackPressed();
			else if (words[0] == "look")
				Print($"look: {ShownPage.GetType().Name} {string.Join(" ", Names(ShownPage))}".TrimEnd());
			else if (words[0] != "")
				Console.Error.WriteLine($"phone: unknown line: {line}");
		});

		public void End() => Post(() =>
		{
			if (ending)
				return;
			ending = true;
			activity?.Close();
			queue.CompleteAdding();
		});

		public bool WaitForExit(int milliseconds = Timeout.Infinite) => thread.Join(milliseconds);

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					// As on Android, an uncaught exception ends the app.
					Crashed = true;
					Print("fatal: " + e.ToString().Replace('\n', ' '));
					queue.CompleteAdding();
				}
			}
		}

		void Launch()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
			MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, args) =>
			{
				Print("alert: " + (args.Title == null ? args.Message : $"{args.Title}: {args.Message}"));
				args.SetResult(false);
			});
			var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			activity = (Activity)Activator.CreateInstance(type);
			activity.Launch();
		}

		internal void Show(Page mainPage)
		{
			if (mainPage is INavigationPageController navigation)
			{
				var stack = mainPage.Navigation.NavigationStack;
				navigation.PushRequested += (sender, e) =>
				{
					Navigate(stack[stack.Count - 2], e.Page);
					// As on Android, a push ends with its transition, on a later turn.
					var ended = new TaskCompletionSource<bool>();
					Post(() => ended.SetResult(true));
					e.Task = ended.Task;
				};
				navigation.PopRequested += (sender, e) => Navigate(e.Page, stack[stack.Count - 2]);
			}
			Navigate(null, mainPage);
		}

		void Navigate(Page leaving, Page coming)
		{
			leaving?.SendDisappearing();
			ShownPage = coming;
			while (ShownPage is IPageContainer<Page> container)
				ShownPage = container.CurrentPage;
			Print("screen: " + ShownPage.GetType().Name);
			Attach(coming);
			coming.SendAppearing();
		}

		// The platform takes each element, with a renderer where one is registered for it.
		void Attach(Element element)
		{
			if (element is VisualElement visual)
			{
				visual.IsPlatformEnabled = true;
				var type = Registrar.Registered.GetHandlerType(element.GetType());
				if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type) && !renderers.TryGetValue(element, out _))
				{
					var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
					renderers.Add(element, renderer);
					renderer.SetElement(visual);
				}
			}
			foreach (var child in element.LogicalChildren)
				Attach(child);
		}

		static bool Takes(Element element) =>
			!(element is VisualElement visual) || (visual.IsVisible && visual.IsEnabled && !visual.InputTransparent);

		static IEnumerable<string> Names(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				yield break;
			if (element.StyleId != null)
				yield return element.GetType().GetProperty("Active")?.GetValue(element) is bool active
					? $"{element.StyleId}({(active ? "active" : "inactive")})" : element.StyleId;
			foreach (var name in element.LogicalChildren.SelectMany(Names))
				yield return name;
		}

		// The view with that x:Name, or the image with that file, among those that take touches.
		static Element Find(Element element, string name)
		{
			if (!Takes(element))
				return null;
			var source = (element as Image)?.Source ?? (element as ImageButton)?.Source;
			if (element.StyleId == name || (source as FileImageSource)?.File == name)
				return element;
			return element.LogicalChildren.Select(child => Find(child, name)).FirstOrDefault(found => found != null);
		}

		void Tap(string name)
		{
			var target = Find(ShownPage, name);
			if (target == null || !Touch(target))
				Console.Error.WriteLine($"phone: nothing takes a tap at {name}");
		}

		// Where Android sends a touch: the topmost child that takes it, else the view itself.
		bool Touch(Element element)
		{
			if (!Takes(element))
				return false;
			if (element.LogicalChildren.Reverse().Any(Touch))
				return true;
			if (renderers.TryGetValue(element, out var renderer) && renderer is Android.Views.View view
				&& view.OnTouchEvent(new MotionEvent(MotionEventActions.Down)))
			{
				view.OnTouchEvent(new MotionEvent(MotionEventActions.Up));
				return true;
			}
			var tap = (element as Xamarin.Forms.View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap != null)
				tap.SendTapped((Xamarin.Forms.View)element);
			else if (element is Button button)
				button.SendClicked();
			else if (element is ImageButton imageButton)
				imageButton.SendClicked();
			else
				return false;
			return true;
		}
	}
}
