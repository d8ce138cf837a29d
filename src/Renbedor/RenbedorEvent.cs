using System.Collections.Generic;
using System.Linq;

namespace Renbedor
{
/// <summary>
/// An event as it travels between the apps: "name:key=value,key=value", attributes in their order.
/// </summary>
public class RenbedorEvent
{
  public string name;
  public Dictionary<string, string> attributes;

  public RenbedorEvent(string name, Dictionary<string, string> attributes)
  {
    this.name = name;
    this.attributes = attributes;
  }

  /// <summary>
  /// The name ends at the first ':'; each pair splits at its first '=', and a pair without one is
  /// skipped.
  /// </summary>
  public static RenbedorEvent FromString(string text)
  {
    string[] parts = text.Split(new char[]{':'}, 2);
    Dictionary<string, string> attributes = new Dictionary<string, string>();
    if (parts.Length > 1)
    {
      foreach (string pair in parts[1].Split(','))
      {
        string[] keyValue = pair.Split(new char[]{'='}, 2);
        if (keyValue.Length == 2)
        {
          attributes[keyValue[0]] = keyValue[1];
        }
      }
    }
    return new RenbedorEvent(parts[0], attributes);
  }

  public override string ToString()
  {
    if (attributes.Count == 0) return name;
    return name + ":" + string.Join(",", attributes.Select(kvp => kvp.Key + "=" + kvp.Value));
  }
}
}
