using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Renbedor
{
/// <summary>
/// An app's link to the game server, under one user name; the client, game and launcher
/// connections build on it. It sends the name, then lines "to\tevent"; the server delivers
/// "event\tfrom\tevent" and "presence\tuser\tcode" lines (0 came, 5 went). A reader thread queues
/// them and Update handles them on the main thread. While the server is away the link tries again
/// about once a second. The setting RENBEDOR_SERVER (host, or host:port) overrides the address.
/// </summary>
public abstract class Connection : MonoBehaviour
{
  protected const string kGAME_ENGINE = "gameEngine";
  protected const string kLAUNCHER = "launcher";
  protected const string kDOCENT = "docent";
  protected const string kREGISTERED = "registered";
  protected const string kSTATE = "state";
  protected const string kGAME_START = "gameStart";
  protected const string kGAME_PAUSE = "gamePause";
  protected const string kGAME_END = "gameEnd";
  const int kPORT = 7777;

  static string serverAddress = "localhost";
  readonly ConcurrentQueue<string[]> inbox = new ConcurrentQueue<string[]>();
  TcpClient link;
  StreamWriter writer;
  volatile bool linkUp;
  bool connected;
  bool destroyed;

  public event Action OnConnected;

  public static void SetServerAddress(string address)
  {
    serverAddress = address;
  }

  protected static T Get<T>(ref T instance) where T : Connection, new()
  {
    if (instance == null)
    {
      instance = new GameObject(typeof(T).Name).AddComponent<T>();
    }
    return instance;
  }

  public bool IsConnected()
  {
    return connected;
  }

  protected abstract string UserName();
  protected abstract void OnPresence(string user, int code);
  protected abstract void OnEvent(string from, RenbedorEvent evt);

  /// <summary>A message to a user who is away is dropped, as is one sent while the link is down.</summary>
  protected void Send(string to, RenbedorEvent evt)
  {
    try
    {
      if (linkUp) writer.WriteLine(to + "\t" + evt);
    }
    catch (Exception)
    {
    }
  }

  // The link starts after every Awake of the frame, so a name set there (SetUdid) is the one used.
  protected void Start()
  {
    new Thread(Run) { IsBackground = true }.Start();
  }

  /// <summary>
  /// The frame in which the link comes up only marks it connected, so the scripts see the
  /// connection before anything that arrives on it.
  /// </summary>
  protected virtual void Update()
  {
    if (connected != linkUp)
    {
      connected = linkUp;
      if (connected && OnConnected != null) OnConnected();
      return;
    }
    string[] line;
    while (inbox.TryDequeue(out line))
    {
      if (line[0] == "presence")
      {
        OnPresence(line[1], int.Parse(line[2]));
      }
      else
      {
        OnEvent(line[1], RenbedorEvent.FromString(line[2]));
      }
    }
  }

  protected void OnDestroy()
  {
    destroyed = true;
    if (link != null) link.Close();
  }

  void Run()
  {
    string[] address = (Environment.GetEnvironmentVariable("RENBEDOR_SERVER") ?? serverAddress).Split(':');
    while (!destroyed)
    {
      try
      {
        link = new TcpClient(address[0], address.Length > 1 ? int.Parse(address[1]) : kPORT);
        StreamReader reader = new StreamReader(link.GetStream());
        writer = new StreamWriter(link.GetStream()) { AutoFlush = true };
        writer.WriteLine(UserName());
        linkUp = true;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          inbox.Enqueue(line.Split('\t'));
        }
      }
      catch (Exception)
      {
        // the server is away, or the link broke: try again
      }
      linkUp = false;
      if (link != null) link.Close();
      Thread.Sleep(1000);
    }
  }
}
}
