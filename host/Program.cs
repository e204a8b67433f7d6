// The start: stands in for the Unity player. Builds the scenes in code and plays the typed commands.
public static class Program
{
    public static int Main(string[] args)
    {
        return Host.Run(args, System.Console.In, System.Console.Out);
    }
}
