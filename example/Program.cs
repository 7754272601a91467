using System;
using System.Linq;

// The start: the arena scene hosted as client 0; one typed line a step, the state printed after each.
Arena.Build(followCamera: args.Contains("--follow-camera"));
string line;
while ((line = Console.ReadLine()) != null)
{
    Arena.Step(line);
    Console.WriteLine(Arena.Describe());
}
