/*
 * Reads commands from standard input one line at a time and passes each to Game, where the first
 * word names the command and the trimmed rest gives its arguments. Game.Start runs once before the
 * loop, and Game.Quit runs on the quit command or when input ends. A line is echoed back after a
 * question mark when its command is unknown, its arguments fail to parse, or its Game call returns
 * false; swipe, back and screen never count as failures.
 */
using System;
using System.Globalization;

public static class Program
{
    public static void Main()
    {
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            int last = rest.LastIndexOf(' ');
            int first = rest.IndexOf(' ');
            bool done = true;
            switch (command)
            {
                case "":
                    break;
                case "tap":
                    done = Game.Tap(rest);
                    break;
                case "swipe":
                    Game.Swipe(rest);
                    break;
                case "back":
                    Game.Back();
                    break;
                case "choose":
                    // The last word must be an integer option and everything before it is the
                    // target: for "choose menu item 2", last is 9, giving target "menu item" and
                    // option 2, while "choose 2" fails because last is -1.
                    done = last > 0 && int.TryParse(rest.Substring(last + 1), out int option) && Game.Choose(rest.Substring(0, last), option);
                    break;
                case "type":
                    done = Game.Type(first < 0 ? rest : rest.Substring(0, first), first < 0 ? string.Empty : rest.Substring(first + 1));
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same way under any system
                    // locale.
                    done = float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
                    if (done)
                    {
                        Game.Wait(seconds);
                    }
                    break;
                case "screen":
                    Console.Write(Game.Screen());
                    break;
                case "quit":
                    Game.Quit();
                    return;
                default:
                    done = false;
                    break;
            }
            if (!done)
            {
                Console.WriteLine("? " + line);
            }
        }
        Game.Quit();
    }
}
