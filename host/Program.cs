// The host's console: one command a line on standard input (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // The value after --data goes to Player.Start; if the flag is absent or is the last
        // argument, null goes instead.
        int i = Array.IndexOf(args, "--data");
        Player.Start(i >= 0 && i + 1 < args.Length ? args[i + 1] : null);
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            // Splits into at most two parts, the command word and the rest, so "drag 1 2 3 4"
            // gives "drag" and "1 2 3 4"; a blank line gives none and is skipped.
            string[] w = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            string rest = w.Length > 1 ? w[1] : null;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (w[0])
                {
                    case "wait": Player.Wait(F(rest, 0)); break;
                    case "touch": Player.Touch(F(rest, 0), F(rest, 1)); break;
                    case "drag": Player.Drag(F(rest, 0), F(rest, 1), F(rest, 2), F(rest, 3)); break;
                    case "click": Player.Click(rest); break;
                    case "press": Player.Press(rest, true); break;
                    case "release": Player.Press(rest, false); break;
                    case "key": Player.Key(rest); break;
                    case "show": Player.Show(rest); break;
                    case "quit": return 0;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            catch (FormatException)
            {
                // F throws before the command runs, so "touch 10" fails on its second number,
                // Player.Touch is not called, and the loop goes on.
                Console.WriteLine("not a number in: " + line.Trim());
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the i-th space-separated number in s, read in the invariant culture; a null s counts
    /// as empty, and a missing entry throws FormatException.
    /// </summary>
    static float F(string s, int i)
    {
        string[] a = (s ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (i >= a.Length)
            throw new FormatException();
        return float.Parse(a[i], CultureInfo.InvariantCulture);
    }
}
