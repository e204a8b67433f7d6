using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start as a player would: the scene name, a seed and typed commands; returns what was printed.
public static class Play
{
    public static string Run(string scene, string commands, int seed = 1)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Host.Run(new[] { scene, seed.ToString() }, new StringReader(commands), output);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // The game started and loaded, for rule tests that call its parts directly.
    public static void Game(int seed = 1)
    {
        Run("game", "wait 3\n", seed);
    }

    // The state block printed last.
    public static string Last(string output)
    {
        return output.Substring(output.LastIndexOf("round "));
    }
}
