using System;

namespace ITS_Console
{
    static class Program
    {
        /// <summary>
        /// 主程式進入點
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            ConsoleClass console = new ConsoleClass();
            // The flag is set before Run handles the arguments.
            console.SetCommonFlowFlag();
            console.Run(args);
        }
    }
}
