// Stand-in for the game server: a console program that relays events between named users, with no
// game logic. Each connection first sends its user name, then lines "to<TAB>event"; the server
// delivers "event<TAB>from<TAB>event" to that user, or drops it when the user is away. Every user
// is told "presence<TAB>user<TAB>0" when another comes and 5 when it goes, and a newcomer is told of
// those already there. It listens on the port of RENBEDOR_SERVER (host:port), else 7777.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class GameServer
{
  static readonly Dictionary<string, StreamWriter> users = new Dictionary<string, StreamWriter>();

  static void Main()
  {
    string[] setting = (Environment.GetEnvironmentVariable("RENBEDOR_SERVER") ?? "").Split(':');
    int port = setting.Length > 1 ? int.Parse(setting[1]) : 7777;
    TcpListener listener = new TcpListener(IPAddress.Any, port);
    listener.Start();
    Console.WriteLine("game server listening on port " + port);
    while (true)
    {
      TcpClient connection = listener.AcceptTcpClient();
      new Thread(() => Serve(connection)) { IsBackground = true }.Start();
    }
  }

  static void Serve(TcpClient connection)
  {
    using (connection)
    {
      StreamReader reader = new StreamReader(connection.GetStream());
      StreamWriter writer = new StreamWriter(connection.GetStream()) { AutoFlush = true };
      string name = reader.ReadLine();
      if (name == null) return;
      lock (users)
      {
        foreach (KeyValuePair<string, StreamWriter> user in users)
        {
          Tell(user.Value, "presence\t" + name + "\t0");
          Tell(writer, "presence\t" + user.Key + "\t0");
        }
        users[name] = writer;
      }
      Console.WriteLine(name + " came");
      try
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          string[] message = line.Split('\t', 2);
          lock (users)
          {
            StreamWriter to;
            if (message.Length == 2 && users.TryGetValue(message[0], out to)) Tell(to, "event\t" + name + "\t" + message[1]);
          }
        }
      }
      catch (IOException)
      {
      }
      lock (users)
      {
        StreamWriter current;
        if (!users.TryGetValue(name, out current) || current != writer) return;
        users.Remove(name);
        foreach (StreamWriter user in users.Values) Tell(user, "presence\t" + name + "\t5");
      }
      Console.WriteLine(name + " went");
    }
  }

  static void Tell(StreamWriter user, string line)
  {
    try
    {
      user.WriteLine(line);
    }
    catch (Exception)
    {
      // that user's link is broken: its own thread sees it go
    }
  }
}
