// The start: the Unity player's part. It registers the two scenes, loads "Loading", runs the frame
// loop and reads one command a line from standard input (see README.md).
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            PlayerSession session = new PlayerSession(Console.Out);
            session.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!session.Execute(line))
                {
                    break;
                }
            }
            session.Quit();
            return 0;
        }
    }
}
