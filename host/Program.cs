// The example host: plays the engine's part and no more. It points the paths at the repo, creates
// the start object (or, with NAME, the view or component NAME), runs frames, prints log lines as
// they come, and reads commands from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Printed once at start and again for any unrecognised command word.
    /// </summary>
    const string Usage = "commands: click PATH | drag PATH DX DY | type PATH TEXT | pick PATH N | key NAME | wait SECONDS | pause | resume | screen | quit";

    static int Main(string[] args)
    {
        // Starts at the executable's directory and walks up one level per pass until a directory
        // holding Game.sln is found, so the host must run from somewhere below that directory.
        var repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Game.sln")))
        {
            // Trimming a trailing '/' first makes GetDirectoryName drop a whole directory level
            // instead of only the separator.
            repo = Path.GetDirectoryName(repo.TrimEnd('/'));
        }
        // Save data goes to GAME_DATA when that variable is set, otherwise to .save under the
        // repo.
        Engine.Setup(repo, Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(repo, ".save"));
        EngineConfig.LogSink = Print;
        if (Environment.GetEnvironmentVariable("GAME_LANG") is string lang)
        {
            // GAME_LANG must name a SystemLanguage member exactly; this runs outside the command
            // try, so a bad name ends the host before any frame runs.
            EngineConfig.Language = Enum.Parse<SystemLanguage>(lang);
        }
        Engine.Create(args.Length > 0 ? args[0] : typeof(GameStart).Name);
        // One second of frames runs before the usage line, so start-up log lines print first.
        Engine.Wait(1f);
        Console.WriteLine(Usage);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // A missing argument or a number that does not parse throws inside Run; it is printed
            // with "error:" and the next line is read.
            try
            {
                if (!Run(words, line.Trim()))
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// Returns false only for quit. Commands that act on the game fall through to a 0.2 second wait
    /// so their effects and logs appear; wait, screen and unknown words return before it.
    /// </summary>
    static bool Run(string[] w, string line)
    {
        switch (w[0])
        {
            case "click":
                Engine.Click(w[1]);
                break;
            case "drag":
                Engine.Drag(w[1], float.Parse(w[2]), float.Parse(w[3]));
                break;
            case "type":
                // TEXT is the rest of the raw line after PATH, so inner spaces survive; the search
                // starts at index 4 to skip the word "type". Example: "type ui/name  Ann Lee"
                // finds PATH at 5, cuts at 12 and trims to "Ann Lee".
                Engine.Type(w[1], line.Substring(line.IndexOf(w[1], 4) + w[1].Length).Trim());
                break;
            case "pick":
                Engine.Pick(w[1], int.Parse(w[2]));
                break;
            case "key":
                Engine.Key(w[1]);
                break;
            case "wait":
                Engine.Wait(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "pause":
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                break;
            case "screen":
                Console.Write(Engine.Screen());
                return true;
            case "quit":
                Engine.Quit();
                return false;
            default:
                Console.WriteLine(Usage);
                return true;
        }
        Engine.Wait(0.2f);
        return true;
    }

    /// <summary>
    /// Logs print bare, warnings and errors get prefixes, and exceptions add the first four stack
    /// trace lines; the default case catches every other LogType.
    /// </summary>
    static void Print(string condition, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Log:
                Console.WriteLine(condition);
                break;
            case LogType.Warning:
                Console.WriteLine("warning: " + condition);
                break;
            case LogType.Exception:
                Console.WriteLine("exception: " + condition + Environment.NewLine + string.Join(Environment.NewLine, stackTrace.Split('\n').Take(4)));
                break;
            default:
                Console.WriteLine("error: " + condition);
                break;
        }
    }
}
