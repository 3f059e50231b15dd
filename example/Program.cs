/*
 * Loads the manager for each comma-separated culture given as the first argument, then prints what
 * four lookups return for every further argument. Each lookup goes through Show, so a null result
 * or an exception becomes a printed line and the run continues.
 */
using System;
using System.Globalization;
using System.IO;
using ZwSybleResManager;

// Usage: Example.exe CULTURE[,CULTURE...] NAME...
class Program
{
    static void Main(string[] args)
    {
        foreach (string culture in args[0].Split(','))
        {
            Manager manager = Manager.LoadResource(new CultureInfo(culture));
            Console.WriteLine("[" + manager.CurrentCulture.Name + "]");
            for (int i = 1; i < args.Length; i++)
            {
                string name = args[i];
                Show(name, "GetString", () => manager.GetString(name));
                Show(name, "GetObject", () => manager.GetObject(name));
                // Only the icon's Size is printed, so a found icon shows its dimensions.
                Show(name, "GetIco", () => { var ico = manager.GetIco(name); return ico == null ? null : (object)ico.Size; });
                // The stream is read to its end and printed as text.
                Show(name, "GetStream", () => { var s = manager.GetStream(name); return s == null ? null : new StreamReader(s).ReadToEnd(); });
            }
        }
    }

    static void Show(string name, string call, Func<object> get)
    {
        string text;
        // A lookup that throws prints its exception type name and message.
        try { object value = get(); text = value == null ? "null" : value.ToString(); }
        catch (Exception e) { text = e.GetType().Name + ": " + e.Message; }
        Console.WriteLine("  " + call + "(" + name + ") = " + text);
    }
}
