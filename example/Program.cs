// The start: a player's typed commands, one a line, on the scene that Host builds.
using System;
using System.Globalization;
using System.Reflection;

var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Extra spaces are dropped. An empty line leaves no words, so words[0] throws and the catch
    // prints the usage line.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words[0])
        {
            case "wait":
                host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                host.Tap(words[1], words[2], words.Length > 3 ? words[3] : null);
                break;
            case "swipe":
                host.Swipe(words[1] == "top", float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.WriteLine(host.Show());
                break;
            default:
                throw new FormatException();
        }
    }
    catch (Exception e) when (!(e is TargetInvocationException))
    {
        // A malformed, missing or unknown command, target or method lands here. An exception
        // thrown inside an invoked game method does not, and it ends the loop.
        Console.WriteLine("Commands: wait SECONDS | tap menu|select|game|menuSpinner METHOD [ARG] | swipe top|bottom DX DY | show");
    }
}
