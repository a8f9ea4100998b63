// Stand-in for Xamarin.Mac's Foundation (macOS only): just what src/ calls.
using System;

namespace Foundation
{
	public class NSObject
	{
		public void Dispose() { }
	}

	public class NSNotification : NSObject
	{
	}

	public class RegisterAttribute(string name) : Attribute
	{
		public string Name => name;
	}

	public class OutletAttribute : Attribute
	{
	}

	public class ActionAttribute(string selector) : Attribute
	{
		public string Selector => selector;
	}
}
