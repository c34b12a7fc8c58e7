// The start: plays the host's part, then plays the game's events read from standard input, one a line.
using System;
using Example;

var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    host.Play(line.Trim());
}
