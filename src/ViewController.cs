/*
 * Lists the characters of typed text that are neither in ignored Unicode blocks nor among the
 * kanji learned up to a chosen lesson. Startup runs a chain of calls. SetTextbooksList fills the
 * textbook menu and calls cbxTextbooks_OnChange. That method parses the textbook file into
 * ChapterItems, refills the lesson menu and calls cbxLesson_OnChange, which rebuilds KnownKanji
 * and rescans the text.
 */
using System;
using Foundation;
using AppKit;
using System.Collections.Generic;

namespace UnknownKanjiCatcher
{
	[Register("ViewController")]
	public class ViewController : NSViewController
	{
		/// <summary>
		/// Maps each chapter number to its characters; sorting by key makes the lesson menu list
		/// chapters in ascending order.
		/// </summary>
		SortedDictionary<int, SortedSet<Char>> ChapterItems = new SortedDictionary<int, SortedSet<Char>>();
		/// <summary>
		/// Union of every chapter from 1 up to the selected lesson, rebuilt on each lesson change.
		/// </summary>
		SortedSet<Char> KnownKanji = new SortedSet<Char>();

		public ViewController(IntPtr handle) : base (handle)
		{
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();

			SetTextbooksList();
			txtSentence.TextDidChange += txtSentence_TextDidChange;
		}

		void txtSentence_TextDidChange (object sender, EventArgs e)
		{
			txtUnknownKanji.StringValue = "Line 1: ";
			int lineNumber = 1;
			for (int i = 0; i < txtSentence.String.Length; i++)
			{
				Char thisChar = txtSentence.String[i];

				if (thisChar == '\n')
					txtUnknownKanji.StringValue += Environment.NewLine + "Line " + ++lineNumber + ": ";

				if (InIgnoredBlock(thisChar) || KnownKanji.Contains(thisChar))
					continue;
				txtUnknownKanji.StringValue += thisChar + ", ";
			}
		}

		void SetTextbooksList()
		{
			cbxTextbooks.AddItem("No textbooks found");
			// Relative to the working directory, so launching from elsewhere finds no textbooks.
			foreach (var file in System.IO.Directory.Exists("textbooks") ? System.IO.Directory.GetFiles("textbooks", "*.txt") : new string[0])
			{
				// Trim off folders
				var startOfFileName = file.IndexOf("/", StringComparison.Ordinal) + 1;

				// Trim off ".txt"
				var fileNameLength = file.LastIndexOf(".", StringComparison.Ordinal) - startOfFileName;

				// For "textbooks/book1.txt", the first slash gives start 10 and the last dot is at
				// 15, so the length is 5 and the result is "book1".
				cbxTextbooks.AddItem(file.Substring(startOfFileName, fileNameLength));
			}

			// The placeholder stays at index 0, so the first real textbook is selected when any
			// exist.
			if (cbxTextbooks.ItemCount > 1)
				cbxTextbooks.SelectItem(1);

			// The placeholder's built path has no file, so the handler returns early and leaves
			// the lesson menu unchanged.
			cbxTextbooks_OnChange(null);
		}

		protected static bool InKatakanaBlock(Char wchar)
		{
			return wchar >= 0x30A0 && wchar <= 0x30FF;
		}

		protected static bool InHiraganaBlock(Char wchar)
		{
			return wchar >= 0x3040 && wchar <= 0x309F;
		}

		protected static bool InHalfAndFullWidthBlock(Char wchar)
		{
			return wchar >= 0xFF00 && wchar <= 0xFFEF;
		}

		/// <summary>
		/// Covers ASCII and Latin-1, including newline and spaces, so these are never reported.
		/// </summary>
		protected static bool InExtendedASCIIBlock(Char wchar)
		{
			return wchar <= 0xFF;
		}

		protected static bool InSymbolBlock(Char wchar)
		{
			return wchar >= 0x3000 && wchar <= 0x303F;
		}

		protected static bool InIgnoredBlock(Char wchar)
		{
			return InKatakanaBlock(wchar) || InHiraganaBlock(wchar) ||
			       InHalfAndFullWidthBlock(wchar) || InExtendedASCIIBlock(wchar) ||
			       InSymbolBlock(wchar);
		}

		public override void ViewWillDisappear()
		{
			base.ViewWillDisappear();
		}

		public override NSObject RepresentedObject
		{
			get
			{
				return base.RepresentedObject;
			}
			set
			{
				base.RepresentedObject = value;
			}
		}

		public override void ViewDidDisappear()
		{
			// HACK to close app. This might cause problem if other NSViewControllers call ViewDidDisappear
			base.ViewDidDisappear();
			NSApplication.SharedApplication.Terminate(this);
		}

		[Outlet]
		NSPopUpButton cbxLesson { get; set; }

		[Outlet]
		NSPopUpButton cbxTextbooks { get; set; }

		[Outlet]
		NSTextView txtSentence { get; set; }

		[Outlet]
		NSTextField txtUnknownKanji { get; set; }

		[Action("cbxLesson_OnChange:")]
		void cbxLesson_OnChange(NSObject sender)
		{
			KnownKanji.Clear();
			int numChapter;
			// A non-numeric title, such as the placeholder, yields 0, which leaves KnownKanji
			// empty.
			if (!int.TryParse(cbxLesson.SelectedItem.Title, out numChapter))
				numChapter = 0;
			// Counts down through the chapter numbers and skips the missing ones; selecting 3 with
			// only chapters 1 and 3 unions those two.
			while (numChapter > 0)
			{
				if (ChapterItems.ContainsKey(numChapter))
					KnownKanji.UnionWith(ChapterItems[numChapter]);
				numChapter--;
			}

			cbxLesson.Title = cbxLesson.SelectedItem.Title;

			txtSentence_TextDidChange (null, null);
		}

		[Action("cbxTextbooks_OnChange:")]
		void cbxTextbooks_OnChange(NSObject sender)
		{
			cbxTextbooks.Title = cbxTextbooks.SelectedItem.Title;

			var filePath = "textbooks/" + cbxTextbooks.SelectedItem.Title + ".txt";

			if (!System.IO.File.Exists(filePath))
			{
				return;
			}

			var lines = System.IO.File.ReadAllLines(filePath);

			// Reset known kanji dictionary
			ChapterItems.Clear();

			for (int i = 0; i < lines.Length; i++)
			{
				// The text before the first colon is the chapter number, and every character after
				// it belongs to that chapter; "2:日本" adds 日 and 本 to chapter 2.
				if (!lines[i].Contains(':'))
					continue;
				// Assume all lines start with a chapter number
				var chapter = Convert.ToInt32(lines[i].Substring(0, lines[i].IndexOf(':')));
				var items = lines[i].Substring(lines[i].IndexOf(':')+1).ToCharArray();
				// A chapter number that repeats merges its characters into the existing set.
				if (!ChapterItems.TryAdd(chapter, new SortedSet<Char>(items)))
					ChapterItems[chapter].UnionWith(items);
			}

			cbxLesson.RemoveAllItems();
			cbxLesson.AddItem("Lessons not found");
			foreach (var lesson in ChapterItems.Keys)
			{
				cbxLesson.AddItem(Convert.ToString(lesson));
			}

			if (cbxLesson.ItemCount > 1)
				cbxLesson.SelectItem(1);

			// Chains on so that KnownKanji and the output match the newly loaded textbook.
			cbxLesson_OnChange(null);
		}

		void ReleaseDesignerOutlets()
		{
			if (txtSentence != null) {
				txtSentence.Dispose ();
				txtSentence = null;
			}
			if (cbxLesson != null) {
				cbxLesson.Dispose ();
				cbxLesson = null;
			}
			if (cbxTextbooks != null) {
				cbxTextbooks.Dispose ();
				cbxTextbooks = null;
			}
			if (txtUnknownKanji != null) {
				txtUnknownKanji.Dispose ();
				txtUnknownKanji = null;
			}
		}
	}
}
