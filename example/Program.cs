// The example host: runs the app's scenes on the engine stand-in in real time and takes the user's part from typed lines.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityHost;

static class Program {
	const string Help = @"commands (one a line; the screen is printed after each):
  tap <name>             tap the button or toggle of that name
  type <name> <text>     type text (spaces allowed, may be empty) into that input field and end the edit
  press <name>           pointer down on it (hold)
  release <name>         pointer up on it
  back                   the Back key
  wait <seconds>         let the app run
  print                  print the screen
  help                   this list
  quit                   quit (also at the end of input)
The name in type may be written in double quotes when it holds spaces.";

	static int Main(string[] args) {
		Engine.LogSink = s => Console.WriteLine("log: " + s);
		Scenes.RegisterAll();
		Console.WriteLine(Help);
		var lines = new ConcurrentQueue<string>();
		bool eof = false;
		var reader = new Thread(() => {
			string l;
			while ((l = Console.In.ReadLine()) != null) lines.Enqueue(l);
			eof = true;
		}) { IsBackground = true };
		reader.Start();
		Engine.Start(args.Length > 0 ? args[0] : null);
		Engine.Step(Kit.FrameTime());
		Console.Write(Kit.Print());
		var clock = Stopwatch.StartNew();
		bool quit = false;
		while (!quit && !Engine.QuitRequested) {
			float dt = Kit.FrameTime();
			double next = clock.Elapsed.TotalSeconds + dt;
			Engine.Step(dt);
			while (!quit && !Engine.QuitRequested && lines.TryDequeue(out string line)) {
				if (line.Trim() == "") continue;
				Console.WriteLine("$ " + line);
				quit = Apply(line.Trim());
				if (!quit) Console.Write(Kit.Print());
			}
			if (eof && lines.IsEmpty) quit = true;
			double rest = next - clock.Elapsed.TotalSeconds;
			if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
		}
		Engine.Quit();
		lock (Engine.Records) foreach (var r in Engine.Records) Console.WriteLine("> " + r);
		Console.WriteLine("(quit)");
		return 0;
	}

	// A name: the next word, or a double-quoted run of words.
	static string Word(ref string rest) {
		rest = rest.TrimStart();
		int end;
		string w;
		if (rest.StartsWith("\"") && (end = rest.IndexOf('"', 1)) > 0) { w = rest.Substring(1, end - 1); end++; }
		else { end = rest.IndexOf(' '); if (end < 0) end = rest.Length; w = rest.Substring(0, end); }
		rest = end < rest.Length ? rest.Substring(end + 1) : "";
		return w;
	}

	// The rest of the line as a name (quotes optional).
	static string Name(string rest) { rest = rest.Trim(); return rest.Length > 1 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest; }

	// Half a second of frames after an action, so pops and moves finish and quick answers arrive before the print.
	static void Settle() { Kit.Wait(0.5f); }

	// Applies one typed line; true when it asks to quit.
	static bool Apply(string line) {
		string rest = line;
		string cmd = Word(ref rest).ToLowerInvariant();
		switch (cmd) {
			case "tap": Kit.Tap(Name(rest)); Settle(); break;
			case "type": { string name = Word(ref rest); Kit.Type(name, rest); Settle(); break; }
			case "press": Kit.Press(Name(rest)); Settle(); break;
			case "release": Kit.Release(Name(rest)); Settle(); break;
			case "back": Kit.Back(); Settle(); break;
			case "wait":
				if (float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) Kit.Wait(s);
				else Console.WriteLine("wait <seconds>");
				break;
			case "print": break;
			case "help": Console.WriteLine(Help); break;
			case "quit": case "exit": return true;
			default: Console.WriteLine("unknown command: " + cmd + " (help lists them)"); break;
		}
		return false;
	}
}
