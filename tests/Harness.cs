// Test harness: runs the Node stand-in server on a free port and boots the example's scenes in the engine stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Harness : IDisposable {
	public static readonly string Root = FindRoot();
	public readonly int Port;
	Process server;
	readonly List<string> lines = new List<string>();
	readonly HashSet<int> used = new HashSet<int>();

	public Harness() {
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + Port);
		Begin();
	}

	static string FindRoot() {
		var d = new DirectoryInfo(AppContext.BaseDirectory);
		while (d != null && !File.Exists(Path.Combine(d.FullName, "stubs/server/server.js"))) d = d.Parent;
		if (d == null) throw new Exception("stubs/server/server.js not found above " + AppContext.BaseDirectory);
		return d.FullName;
	}

	void Begin() {
		var psi = new ProcessStartInfo("node") {
			WorkingDirectory = Path.Combine(Root, "stubs/server"),
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		psi.ArgumentList.Add("server.js"); psi.ArgumentList.Add(Port.ToString());
		server = Process.Start(psi);
		server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		server.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add("stderr: " + e.Data); };
		server.BeginOutputReadLine(); server.BeginErrorReadLine();
		var until = DateTime.Now.AddSeconds(15);
		while (DateTime.Now < until) {
			if (server.HasExited) break;
			try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, Port); return; } }
			catch (SocketException) { Thread.Sleep(100); }
		}
		throw new Exception("stand-in server did not start:\n" + string.Join("\n", Output));
	}

	/// Every line the server printed so far (stdout, and stderr lines prefixed "stderr: ").
	public List<string> Output { get { lock (lines) return new List<string>(lines); } }

	public void Send(string line) { server.StandardInput.WriteLine(line); server.StandardInput.Flush(); }

	/// Waits for a not yet matched output line that matches; each line is matched once. Runs engine frames
	/// in real time meanwhile, so the phone's side keeps going.
	public bool WaitOutput(string regex, double seconds) {
		var re = new Regex(regex);
		return Engine.RunUntil(() => {
			lock (lines) for (int i = 0; i < lines.Count; i++)
				if (!used.Contains(i) && re.IsMatch(lines[i])) { used.Add(i); return true; }
			return false;
		}, (float)seconds);
	}

	/// Marks all output so far as matched.
	public void Clear() { lock (lines) for (int i = 0; i < lines.Count; i++) used.Add(i); }

	public void Stop() {
		if (server == null) return;
		try { if (!server.HasExited) { server.Kill(true); server.WaitForExit(5000); } } catch (InvalidOperationException) { }
		server.Dispose(); server = null;
	}

	public void Restart() { Stop(); Begin(); }

	public void Dispose() { Stop(); }

	/// A fresh app start at that scene: clean engine, fresh PlayerPrefs file, scenes registered.
	public static void Boot(string scene, Action<string> log = null) {
		Engine.Reset();
		var prefs = Path.Combine(Path.GetTempPath(), "farmpad-test-" + Guid.NewGuid().ToString("N") + ".json");
		Environment.SetEnvironmentVariable("PLAYER_PREFS", prefs);
		Engine.PrefsFile = prefs;
		Engine.LogSink = log ?? (s => { });
		BlinkSplashImage.splashImgUsed = false;
		Scenes.RegisterAll();
		Engine.Start(scene);
	}
}
