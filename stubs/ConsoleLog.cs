// Stand-in for the data centre's Gov.Datacenter.Log: writes each line to standard output.
using System;

namespace Gov.Datacenter.Log
{
    public static class ConsoleLog
    {
        public static void Write(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }
    }
}
