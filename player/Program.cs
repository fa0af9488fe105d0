// The host's part: `dotnet run --project player` starts the game at the main menu and reads one
// command a line from standard input (see README.md for the commands).
using System;

public static class Program
{
    public static void Main()
    {
        Player player = new Player();
        string line;
        while (!player.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Console.Write(player.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
