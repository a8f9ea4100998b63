/*
 * Registers the AppKit application delegate under the name AppDelegate; its launch and termination
 * hooks and its outlet release do nothing.
 */
using Foundation;
using AppKit;

namespace UnknownKanjiCatcher
{
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public AppDelegate()
		{
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
		}

		public override void WillTerminate(NSNotification notification)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
