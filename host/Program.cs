using System;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the game assembly. The scenes join as their parts come into the build.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("host: no start is in the build yet");
            return 0;
        }
    }
}
