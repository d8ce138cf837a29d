using System.Collections.Generic;

namespace Renbedor
{
/// <summary>
/// A peer on the game server: its user name, the events received from it in order, its state vars
/// and, on the game's side, whether it has sent its init choice.
/// </summary>
public class Client
{
  readonly string username;
  readonly Queue<RenbedorEvent> events = new Queue<RenbedorEvent>();
  internal readonly Dictionary<string, float> stateVars = new Dictionary<string, float>();
  internal bool ready;

  public Client(string username)
  {
    this.username = username;
  }

  public string Username()
  {
    return username;
  }

  public bool IsReady()
  {
    return ready;
  }

  public void SetStateVar(string name, float value)
  {
    stateVars[name] = value;
  }

  /// <summary>The last value received for a state var, or null until one has arrived.</summary>
  public object GetStateVar(string name)
  {
    float value;
    return stateVars.TryGetValue(name, out value) ? (object)value : null;
  }

  public bool HasMoreEvents()
  {
    return events.Count > 0;
  }

  public RenbedorEvent GetNextEvent()
  {
    return events.Dequeue();
  }

  internal void Receive(RenbedorEvent evt)
  {
    events.Enqueue(evt);
  }
}
}
