// Runs GarmeLio on the console: the screen is printed as text, one command a line (see README).
using System;
using GarmeLio.Example;

using var platform = Phone.Start(Console.Out);
platform.Run(Console.In);
