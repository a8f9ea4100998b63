// Stand-in for Xamarin.Mac's AppKit (macOS only): just what src/ calls. NSApplication.Main plays
// the host, building the window from Main.storyboard and running it in the terminal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Does nothing here, unlike Xamarin.Mac, where Init sets up the runtime before Main runs.
	/// </summary>
	public class NSApplication : NSObject
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

		public static NSApplication SharedApplication { get; } = new NSApplication();

		public NSApplicationDelegate Delegate { get; set; }

		public static void Init() { }

		public static void Main(string[] args)
		{
			var types = typeof(NSApplication).Assembly.GetTypes().Where(t => t.IsDefined(typeof(RegisterAttribute)))
				.ToDictionary(t => t.GetCustomAttribute<RegisterAttribute>().Name);
			var storyboard = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Main.storyboard"));
			var objects = new Dictionary<string, object>();
			foreach (var element in storyboard.Descendants().Where(element => element.Attribute("id") != null))
				objects[(string)element.Attribute("id")] = types.GetValueOrDefault((string)element.Attribute("customClass") ?? "") is Type type
					? type.GetConstructor(new[] { typeof(IntPtr) })?.Invoke(new object[] { IntPtr.Zero }) ?? Activator.CreateInstance(type)
					: element.Name.LocalName switch
					{
						"application" => SharedApplication,
						"popUpButton" => new NSPopUpButton(),
						"textView" => new NSTextView(),
						"textField" => new NSTextField(),
						_ => null
					};

			var outlets = new List<(string Name, object Control)>();
			foreach (var connection in storyboard.Descendants("outlet"))
			{
				var owner = objects[(string)connection.Parent.Parent.Attribute("id")];
				var name = (string)connection.Attribute("property");
				var control = objects[(string)connection.Attribute("destination")];
				owner.GetType().GetProperty(name, Members).SetValue(owner, control);
				if (owner is NSViewController)
					outlets.Add((name, control));
			}
			foreach (var connection in storyboard.Descendants("action"))
			{
				var target = objects[(string)connection.Attribute("target")];
				var method = target.GetType().GetMethods(Members)
					.First(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == (string)connection.Attribute("selector"));
				((NSPopUpButton)objects[(string)connection.Parent.Parent.Attribute("id")]).Activated +=
					(sender, e) => method.Invoke(target, new[] { sender });
			}

			var controllers = objects.Values.OfType<NSViewController>().ToList();
			controllers.ForEach(controller => controller.ViewDidLoad());
			SharedApplication.Delegate.DidFinishLaunching(new NSNotification());
			// The first pass, with no line read, shows the window as it starts.
			for (var line = ""; line != null; line = Console.ReadLine())
			{
				// Unlike Xamarin.Mac's Main, which runs the Cocoa event loop, this loop reads
				// standard input until it ends. Each line names a view controller outlet and then
				// gives text. A pop-up picks the item of that title, and a text view takes the
				// text with \n turned into line breaks. After each line, every outlet prints as
				// "name: value".
				var words = line.Split(' ', 2);
				var text = words.Length > 1 ? words[1] : "";
				switch (outlets.Find(outlet => outlet.Name == words[0]).Control)
				{
					case NSPopUpButton popUp: popUp.Pick(text); break;
					case NSTextView textView: textView.Type(text.Replace("\\n", "\n")); break;
				}
				foreach (var (name, control) in outlets)
					Console.WriteLine(name + ": " + control);
			}
			controllers.ForEach(controller => { controller.ViewWillDisappear(); controller.ViewDidDisappear(); });
		}

		// Main returns once the window is closed, which ends the program.
		public void Terminate(NSObject sender) => Delegate.WillTerminate(new NSNotification());
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification) { }

		public virtual void WillTerminate(NSNotification notification) { }
	}

	public class NSViewController : NSObject
	{
		/// <summary>
		/// The handle is ignored here, unlike Xamarin.Mac, where it ties the controller to its
		/// native object.
		/// </summary>
		public NSViewController(IntPtr handle) { }

		public virtual NSObject RepresentedObject { get; set; }

		public virtual void ViewDidLoad() { }

		public virtual void ViewWillDisappear() { }

		public virtual void ViewDidDisappear() { }
	}

	public class NSMenuItem : NSObject
	{
		public string Title { get; set; }
	}

	public class NSPopUpButton : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem>();
		int selected = -1;

		public event EventHandler Activated;

		public int ItemCount => items.Count;

		public NSMenuItem SelectedItem => selected < 0 ? null : items[selected];

		// A pop-up's title is that of its selected item: setting it selects the item of that title.
		public string Title
		{
			set => selected = items.FindIndex(item => item.Title == value);
		}

		public void AddItem(string title)
		{
			items.Add(new NSMenuItem { Title = title });
			selected = Math.Max(selected, 0);
		}

		public void RemoveAllItems()
		{
			items.Clear();
			selected = -1;
		}

		public void SelectItem(int index) => selected = index;

		internal void Pick(string title)
		{
			if (items.Exists(item => item.Title == title))
			{
				Title = title;
				Activated?.Invoke(this, EventArgs.Empty);
			}
		}

		public override string ToString() =>
			string.Join(" | ", items.Select((item, index) => index == selected ? "[" + item.Title + "]" : item.Title));
	}

	public class NSTextView : NSObject
	{
		public string String { get; set; } = "";

		public event EventHandler TextDidChange;

		internal void Type(string text)
		{
			String = text;
			TextDidChange?.Invoke(this, EventArgs.Empty);
		}

		public override string ToString() => String;
	}

	public class NSTextField : NSObject
	{
		public string StringValue { get; set; } = "";

		public override string ToString() => StringValue;
	}
}
