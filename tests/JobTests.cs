/*
 * Runs the app's entry point against the AppKit stub and checks the outlet dumps it prints. Run
 * makes a new temporary folder with textbooks as name.txt files and makes it the current
 * directory. It then feeds the input lines through Console and captures what is printed, and each
 * test matches that output or a part of it.
 */
using System;
using System.IO;
using UnknownKanjiCatcher;
using Xunit;

public class JobTests
{
	/// <summary>
	/// Holds whatever the last Run's entry point threw, or null; only the closing test reads it.
	/// </summary>
	Exception closing;

	// Runs the program in a new folder with textbooks given as name, text, ...; returns what it printed.
	string Run(string input, params string[] textbooks)
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		// Tests given no textbooks get no textbooks folder at all.
		if (textbooks.Length > 0)
			Directory.CreateDirectory(Path.Combine(folder, "textbooks"));
		for (int i = 0; i < textbooks.Length; i += 2)
			File.WriteAllText(Path.Combine(folder, "textbooks", textbooks[i] + ".txt"), textbooks[i + 1]);
		Directory.SetCurrentDirectory(folder);
		Console.SetIn(new StringReader(input));
		var window = new StringWriter();
		Console.SetOut(window);
		closing = Record.Exception(() => typeof(ViewController).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
		return window.ToString();
	}

	[Fact]
	public void Start_selects_the_first_textbook_and_lesson()
	{
		Assert.Equal("cbxTextbooks: No textbooks found | [A]\ncbxLesson: Lessons not found | [1] | 2\n" +
			"txtSentence: \ntxtUnknownKanji: Line 1: \n", Run("", "A", "1:一\n2:二"));
	}

	[Fact]
	public void Without_textbooks_every_kanji_is_unknown()
	{
		Assert.EndsWith("cbxTextbooks: [No textbooks found]\ncbxLesson: \ntxtSentence: 日本\ntxtUnknownKanji: Line 1: 日, 本, \n",
			Run("txtSentence 日本"));
	}

	[Fact]
	public void Choosing_a_textbook_lists_its_lessons()
	{
		Assert.EndsWith("cbxLesson: Lessons not found | [1] | 3\ntxtSentence: \ntxtUnknownKanji: Line 1: \n",
			Run("cbxTextbooks A\ncbxTextbooks B", "A", "1:一\n2:二", "B", "3:三\n1:一"));
	}

	[Fact]
	public void Choosing_a_lesson_knows_every_lesson_up_to_it()
	{
		// Lesson 4 knows lessons 1, 2 and 4, so only 三, from lesson 5, stays unknown; the "Lessons
		// not found" item knows none of them.
		var window = Run("txtSentence 一二三四\ncbxLesson 4\ncbxLesson Lessons not found", "A", "1:一\n2:二\n4:四\n5:三");
		Assert.Contains("[4] | 5\ntxtSentence: 一二三四\ntxtUnknownKanji: Line 1: 三, \n", window);
		Assert.EndsWith("Line 1: 一, 二, 三, 四, \n", window);
	}

	[Fact]
	public void Typing_lists_the_unknown_kanji_of_each_line()
	{
		Assert.EndsWith("txtUnknownKanji: Line 1: 月, 月, \nLine 2: 火, \n", Run("txtSentence ゟゞ月はカナaＡｶ、。月\\n一火", "A", "1:一"));
	}

	[Fact]
	public void Closing_the_window_ends_the_program()
	{
		Run("", "A", "1:一");
		Assert.Null(closing);
	}
}
