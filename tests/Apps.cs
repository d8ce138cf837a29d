using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// One app of the installation as its own process: the game server stand-in, or a script run by the
/// host, at the repo root and pointed at this test's server. Its output is read as entries: a log
/// line, or a whole screen.
/// </summary>
sealed class App : IDisposable
{
  public static readonly string Root = FindRoot();
  readonly Process process;
  readonly List<string> entries = new List<string>();
  int cursor;

  public App(int port, string program, params string[] args)
  {
    ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = Root, RedirectStandardInput = true, RedirectStandardOutput = true };
    start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
    foreach (string arg in args) start.ArgumentList.Add(arg);
    start.Environment["RENBEDOR_SERVER"] = "127.0.0.1:" + port;
    process = Process.Start(start);
    new Thread(Read) { IsBackground = true }.Start();
  }

  public static App Server(int port) { App server = new App(port, "GameServer"); server.WaitFor("listening"); return server; }

  public static App Script(int port, params string[] args) { return new App(port, "Host", args); }

  public static int FreePort()
  {
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    return port;
  }

  public void Type(string line) { process.StandardInput.WriteLine(line); }

  public string WaitFor(string text) { return WaitFor(entry => entry.Contains(text), text); }

  /// <summary>The first entry after the last one waited for that matches; later waits go on from it.</summary>
  public string WaitFor(Func<string, bool> match, string what)
  {
    Stopwatch waited = Stopwatch.StartNew();
    while (waited.Elapsed.TotalSeconds < 30)
    {
      lock (entries)
      {
        for (; cursor < entries.Count; cursor++)
        {
          if (match(entries[cursor])) return entries[cursor++];
        }
      }
      Thread.Sleep(20);
    }
    lock (entries) Assert.Fail("no " + what + " in:\n" + string.Join("\n", entries.Skip(entries.Count - 10)));
    return null;
  }

  public bool Exited() { return process.WaitForExit(30000); }

  public void Kill() { process.Kill(); process.WaitForExit(); }

  public void Dispose() { if (!process.HasExited) Kill(); }

  void Read()
  {
    string line, screen = null;
    while ((line = process.StandardOutput.ReadLine()) != null)
    {
      if (line == "screen") screen = line;
      else if (screen == null) Add(line);
      else if (line != "") screen += "\n" + line.Trim();
      else { Add(screen); screen = null; }
    }
  }

  void Add(string entry) { lock (entries) entries.Add(entry); }

  static string FindRoot()
  {
    string dir = AppContext.BaseDirectory;
    while (!File.Exists(Path.Combine(dir, "keybindings"))) dir = Path.GetDirectoryName(dir);
    return dir;
  }
}
