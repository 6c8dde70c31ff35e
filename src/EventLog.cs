/*
 * Collects log entries and page markers in a queue and drains it on each app_update event,
 * appending colored lines to a scrolling text view. Non-Log entries also open a dialog, and
 * printWaitNext then holds the queue until that dialog closes. BeginPage and EndPage nest through
 * a reference count; callback-free entries inside a page are buffered and shown together by
 * PrintPage. Repeated lines are folded into counts, and the text is cut to its tail when it grows
 * past maxLogLen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Framework;
using Framework.AlsaTia;

public class EventLog : SingletonScript<EventLog>
{
	Queue<object[]> printQueue = new Queue<object[]>();
	ReferenceCount printingPage = new ReferenceCount ();
	string pageText = string.Empty;
	string pageTitle = string.Empty;

	public TextCtrl textCtrl;
	public RectTransform content;
	public ScrollRect scrollRect;

	LogType logType;

	bool printWaitNext;
	bool pageHasNonLog;

	public static void Log(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null)
	{
		Instance.Print(LogType.Log, text, title, left, cb0, right, cb1);
	}

	public static void Bad(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null)
	{
		Instance.Print(LogType.Bad, text, title, left, cb0, right, cb1);
	}

	public static void Good(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null)
	{
		Instance.Print(LogType.Good, text, title, left, cb0, right, cb1);
	}

	public static void Warn(string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null)
	{
		Instance.Print(LogType.Warn, text, title, left, cb0, right, cb1);
	}

	public static void Begin()
	{
		SingletonScript<EventLog>.Instance.BeginPage();
	}

	public static void End()
	{
		SingletonScript<EventLog>.Instance.EndPage();
	}

	public void BeginPage()
	{
		Print(LogType.BeginPage);
	}

	public void EndPage()
	{
		Print(LogType.EndPage);
	}

	/// <summary>
	/// Entries stay in the queue until processed; PrintNext only peeks, and _Print removes the head
	/// when it is done.
	/// </summary>
	public void Print(params object[] args)
	{
		printQueue.Enqueue(args);
	}

	#region private methods
	public UIDialog _Print(LogType type, string text, string title, string left = "", VoidDelegate cb0 = null, string right = null, VoidDelegate cb1 = null)
	{
		UIDialog d = null;
		logType = type;
		var color = GetLogColor (logType);
		var textAppend = string.Format("<color={0}>[{1}]{2}</color>\n", color, title, text);
		if(printingPage)
		{
			// Delegate equality compares target and method, so this holds only for entries that
			// PrintNext gave EndPrintWait because they had no callbacks; these are merged into the
			// page buffer. Entries with callbacks flush the page first and then print on their
			// own.
			if(cb0 == new VoidDelegate(EndPrintWait))
			{
				if(pageTitle.Length == 0)
				{
					pageTitle = title;
				}
				pageText += textAppend;
				if(!pageHasNonLog && type != LogType.Log)
				{
					pageHasNonLog = true;
				}

				// Removes the entry PrintNext peeked, since this entry is finished once buffered.
				if(printQueue.Count > 0) printQueue.Dequeue();
				return null;
			}else
			{
				PrintPage();
				// If the flushed page opened a dialog, the entry stays at the head and is tried
				// again once the dialog closes; by then pageText is empty, so the second flush
				// does nothing.
				if(printWaitNext) return null;
			}
		}

		var oldText = textCtrl.t.text;
		oldText += textAppend;
		oldText = FoldString(oldText, true);
		textCtrl.t.text = oldText;
		var contentSize = content.GetSize();
		contentSize.y = textCtrl.t.preferredHeight;
		content.SetSize(contentSize);
		scrollRect.MoveToMax();

		// Log entries only go to the text view; other types also get a dialog.
		if(logType != LogType.Log)
		{
			text = G.F("<color={0}>{1}</color>\n", color, text);
			if(right == null)
			{
				d = UIDialog.ShowDialog1(text, title, left, cb0);
			}else
			{
				d = UIDialog.ShowDialog2(text, title, left, cb0, right, cb1);
			}
		}
		if(logType == LogType.Warn)
		{
			d.SetTouchHide(false);
			App.Sound.PlayEffect(6);
		}
		logType = LogType.Log;

		if(d)
		{
			// The queue stops draining until the dialog's hide callback reopens it.
			printWaitNext = true;
			d.SetHideCallback(EndPrintWait);
		}

		if (printQueue.Count > 0) printQueue.Dequeue();
		return d;
	}

	void UpdatePrint(object[] args)
	{
		var game = GameBase.active;
		// In normal play, entries are printed in order until one opens a dialog.
		if (!game || !game.Over)
		{
			while (!printWaitNext && printQueue.Count > 0)
			{
				PrintNext();
			}
		}else
		{
			// At game over, page markers and entries with a right-hand callback are dropped; the
			// rest are printed in a forced page so that callback-free entries appear together in
			// one final page.
			var needTragicPrints = new List<object[]>();
			while(printQueue.Count > 0)
			{
				args = printQueue.Dequeue();
				var type = (LogType)args[0];
				if(type == LogType.BeginPage || type == LogType.EndPage)
				{
					continue;
				}

				var next = args.Length > 6 ? (VoidDelegate)args[6] : null;
				if (next != null)
				{
					continue;
				}
				needTragicPrints.Add(args);
			}
			if(!printingPage)
			{
				printingPage ++;
			}
			foreach(var tragicPrint in needTragicPrints)
			{
				PrintNext(tragicPrint);
			}
			PrintPage();
			printingPage.Clear();
		}
	}

	void PrintNext(object[] args = null)
	{
		if (args == null)
		{
			// Without an argument, reads the queue head without removing it.
			args = printQueue.Peek();
		}
		var type = (LogType)args[0];
		if (type == LogType.BeginPage)
		{
			printingPage ++;
			printQueue.Dequeue();
		}
		else if (type == LogType.EndPage)
		{
			printingPage --;
			printQueue.Dequeue();
			if (!printingPage)
			{
				PrintPage();
			}
		}
		else
		{
			// Optional trailing arguments default when missing; page markers are enqueued with
			// only the type.
			var left = args.Length > 3 ? (string)args[3] : string.Empty;
			var onLeft = args.Length > 4 ? (VoidDelegate)args[4] : null;
			var right = args.Length > 5 ? (string)args[5] : null;
			var onRight = args.Length > 6 ? (VoidDelegate)args[6] : null;
			// Wrapping reopens the queue after the user's own callback runs.
			if(onLeft != null)
			{
				onLeft = delegate
				{
					((VoidDelegate)args[4])();
					printWaitNext = false;
				};
			}
			if(onRight != null)
			{
				onRight = delegate
				{
					((VoidDelegate)args[6])();
					printWaitNext = false;
				};
			}
			if(onLeft == null && onRight == null)
			{
				// Acts as the marker _Print uses to recognise an entry that can be merged into a
				// page.
				onLeft = EndPrintWait;
			}

			_Print((LogType)args[0], (string)args[1], (string)args[2], left, onLeft, right, onRight);
		}
	}

	void EndPrintWait()
	{
		printWaitNext = false;
	}

	/// <summary>
	/// Runs of equal lines collapse into one with a count, for example three "a" lines become
	/// "3*a", and a further "a" makes it "4*a"; empty lines are dropped.
	/// </summary>
	string FoldString(string s, bool slice = false)
	{
		var ret = string.Empty;
		var lines = s.Split('\n');
		int foldCount, count;
		// Split always yields at least one element, and a trailing newline yields a final empty
		// line that flushes the last run.
		var last = Unfold(lines[0], out foldCount);
		for (int i = 1; i < lines.Length; i++)
		{
			var line = Unfold(lines[i], out count);
			if (line == last)
			{
				// Adding the line's count keeps folded text stable when refolded: a stored "2*a"
				// followed by "a" becomes 3.
				foldCount += count;
			}
			else
			{
				if (!string.IsNullOrEmpty(last))
				{
					if (foldCount > 1)
					{
						ret += G.F(foldStringFormat, last, foldCount) + "\n";
					}
					else
					{
						ret += last + "\n";
					}
				}
				foldCount = count;
				last = line;
			}
		}
		if (!string.IsNullOrEmpty(last))
		{
			if (foldCount > 1)
			{
				ret += G.F(foldStringFormat, last, foldCount) + "\n";
			}
			else
			{
				ret += last + "\n";
			}
		}
		if (slice)
		{
			ret = SliceString(ret);
		}
		return ret;
	}

	/// <summary>
	/// A line folded before gives back its text and its count.
	/// </summary>
	string Unfold(string line, out int count)
	{
		var m = foldedLine.Match(line);
		// Lines that do not match the folded format count as 1 and keep their text.
		count = m.Success ? int.Parse(m.Groups[1].Value) : 1;
		return m.Success ? m.Groups[2].Value : line;
	}

	string SliceString(string s)
	{
		if (s.Length > maxLogLen)
		{
			// Keeps only the last 1024 characters; for a 3000-character log this starts at index
			// 1976.
			var slicePos = s.Length - 1024;
			s = s.Substring(slicePos);
			var fromPos = s.IndexOf("\n");
			// Drops the partial first line, unless the only newline is the final character.
			if (fromPos != -1 && fromPos != s.Length - 1)
			{
				s = s.Substring(fromPos + 1); 
			}
			s = sliceStringFormat + s;
		}
		return s;
	}

	void PrintPage()
	{
		if (pageText.Length == 0)
		{
			return;
		}
		// The page text is folded on its own, and the combined log is only trimmed, so lines are
		// not refolded across pages.
		pageText = FoldString(pageText, true);

		var oldText = textCtrl.t.text;
		oldText += pageText;
		oldText = SliceString(oldText);
		textCtrl.t.text = oldText;
		var contentSize = content.GetSize();
		contentSize.y = textCtrl.t.preferredHeight;
		content.SetSize(contentSize);
		scrollRect.MoveToMax ();

		// A page made only of Log entries goes to the text view without a dialog.
		if(pageHasNonLog)
		{
			var d = UIDialog.ShowDialog1(pageText, pageTitle, string.Empty, EndPrintWait);
			printWaitNext = true;
			d.SetHideCallback(EndPrintWait);
			d.textContent.t.alignment = TextAnchor.MiddleLeft;
		}

		pageText = string.Empty;
		pageTitle = string.Empty;
		pageHasNonLog = false;
	}

	string GetLogColor(LogType logType)
	{
		if (logTypeColors.ContainsKey(logType))
		{
			return logTypeColors[logType];
		}else
		{
			// Types with no configured color, such as the page markers, fall back to white.
			return "white";
		}
	}
	#endregion

	void OnGameReset(object[] p)
	{
		textCtrl.t.text = string.Empty;
		printQueue.Clear();
		printWaitNext = false;
		printingPage.Clear();
	}

	protected override void Init()
	{
		base.Init();

		foreach(LogTypeConfig logTypeConfig in logTypeConfigs)
		{
			var logType = logTypeConfig.logType;
			var color = logTypeConfig.color;
			// Colors are stored as hex strings for rich-text color tags, in a static dictionary
			// shared by all instances.
			logTypeColors[logType] = "#" + Common.EncodeColor(color);
		}

		Common.OnEvent("game_reset", OnGameReset);
		Common.OnEvent("app_update", UpdatePrint);
	}

	protected override void Remove()
	{
		base.Remove();

		Common.OffEvent("game_reset", OnGameReset);
		Common.OffEvent("app_update", UpdatePrint);
	}

	#region entity
	public enum LogType
	{
		Log, Bad,
		Good, Warn,
		BeginPage, EndPage
	}

	[System.Serializable]
	public class LogTypeConfig
	{
		public LogType logType;
		public Color color;

		public LogTypeConfig(LogType logType, Color color)
		{
			this.logType = logType;
			this.color = color;
		}
	}

	static Dictionary<LogType, string> logTypeColors = new Dictionary<LogType, string>();

	public LogTypeConfig[] logTypeConfigs = new LogTypeConfig[]
	{
		new LogTypeConfig(LogType.Log, Color.white),
		new LogTypeConfig(LogType.Bad, Color.red),
		new LogTypeConfig(LogType.Good, Color.green),
		new LogTypeConfig(LogType.Warn, Color.yellow),
	};
	#endregion

	#region constant
	const int maxLogLen = 2048;
	const string foldStringFormat = "<b><i><color=magenta>{1}*</color></i></b>{0}";
	/// <summary>
	/// Matches text produced by foldStringFormat: group 1 is the count and group 2 the line text.
	/// </summary>
	static readonly System.Text.RegularExpressions.Regex foldedLine = new System.Text.RegularExpressions.Regex("^<b><i><color=magenta>(\\d+)\\*</color></i></b>(.*)$");
	const string sliceStringFormat = "<color=magenta>...</color>\n";
	#endregion
}
