// The host example: does the engine's part for one script, as a device would. It puts the script on
// the main camera of an empty scene, sets its public fields from name=value arguments, runs about 60
// frames a second, prints the screen whenever it changes and every log line, and reads typed lines:
// a button's label clicks it, "tilt X Y Z" sets the accelerometer, "quit" quits.
//   Host <ScriptName> [--app NAME] [field=value ...]
// --app names the app bundle the script runs in (its data path is NAME.app/Contents); it defaults to
// the script's name.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

class Host
{
  static void Main(string[] args)
  {
    Assembly scripts = typeof(Renbedor.RenbedorEvent).Assembly;
    Type type = scripts.GetType(args[0]) ?? scripts.GetType("Renbedor." + args[0]);
    int app = Array.IndexOf(args, "--app");
    Application.dataPath = Path.Combine(Environment.CurrentDirectory, (app < 0 ? args[0] : args[app + 1]) + ".app", "Contents");
    Application.loadedLevelName = args[0];

    GameObject mainCamera = new GameObject("Main Camera");
    mainCamera.AddComponent<Camera>();
    mainCamera.AddComponent(type, script => Load(script, args));

    ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
    new Thread(() => { string line; while ((line = Console.ReadLine()) != null) typed.Enqueue(line.Trim()); }) { IsBackground = true }.Start();

    string shown = null;
    while (Engine.Frame())
    {
      string screen = Engine.Screen();
      if (screen != shown)
      {
        Console.WriteLine("screen\n  " + screen.Replace("\n", "\n  ") + "\n");
        shown = screen;
      }
      string line;
      while (typed.TryDequeue(out line))
      {
        string[] words = line.Split(' ');
        if (line == "quit") Application.Quit();
        else if (words[0] == "tilt" && words.Length == 4) Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
        else Engine.Click(line);
      }
      Thread.Sleep(1000 / 60);
    }
    Engine.Quit();
  }

  // Public arrays start empty and a GameObject field gets a blank placeholder, as in the engine; then
  // each argument sets its field, a string array comma-separated.
  static void Load(Component script, string[] args)
  {
    foreach (FieldInfo field in script.GetType().GetFields())
    {
      if (field.FieldType.IsArray && field.GetValue(script) == null) field.SetValue(script, Array.CreateInstance(field.FieldType.GetElementType(), 0));
      if (field.FieldType == typeof(GameObject) && field.GetValue(script) == null) field.SetValue(script, new GameObject(field.Name));
    }
    foreach (string arg in args)
    {
      string[] pair = arg.Split(new char[]{'='}, 2);
      if (pair.Length < 2) continue;
      FieldInfo field = script.GetType().GetField(pair[0]);
      field.SetValue(script, field.FieldType == typeof(string[]) ? pair[1].Split(',') : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
    }
  }

  static float Number(string text)
  {
    return float.Parse(text, CultureInfo.InvariantCulture);
  }
}
