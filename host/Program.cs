/*
 * Passes each typed line to the host and prints its result, until input ends or quit is typed.
 */
using System;
using System.Linq;

var host = new GameHost(args.Contains("--no-menu"));
Console.WriteLine(GameHost.Help);
Console.Write(host.Run("wait 0"));
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    Console.Write(host.Run(line));
}
