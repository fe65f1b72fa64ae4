// The start: builds the game scene and runs the host's commands, one a line on standard input.
using System;

Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    Host.Run(line);
}
