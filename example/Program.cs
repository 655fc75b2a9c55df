using System;

namespace RayTrace.Example
{
    /// <summary>
    /// Starts the game and takes typed commands, one a line, until the input ends. An optional
    /// argument names the folder that keeps the saved progress.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Game.Start(args.Length > 0 ? args[0] : null);
            Console.Write(Game.Run("show"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(Game.Run(line));
            }
        }
    }
}
