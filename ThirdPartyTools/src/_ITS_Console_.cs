/*
 * Writes progress bars and plain text to the console through one static entry point chosen by
 * MsgType. Bar messages draw one yellow block at a column scaled from the percentage and a green
 * three-digit percentage at column 30. Both colors are restored after drawing, and the line ends
 * at 100%.
 */
using System;

using ThirdPartyTools;

namespace ThirdPartyTools
{
    public static class _ITS_Console_
    {
        /// <summary>
        /// 訊息類型
        /// </summary>
        public enum MsgType
        {
            Bar = 0,//進度條訊息
            Text = 1,//文字訊息
        }
        /// <summary>
        /// 進度類型
        /// </summary>
        public enum BarEmployee
        {
            _Bar_SetValue = 0,
        }
        public static void _Message(MsgType _MSG_Type, params object[] args)
        {
            switch (_MSG_Type)
            {
                //-------------------------------------------------
                //進度條
                //-------------------------------------------------
                case MsgType.Bar:

                    // Bar messages need args[0] as a BarEmployee and args[1] as a boxed int
                    // percentage; a missing or wrong-typed argument throws.
                    BarEmployee _Bar_Action = (BarEmployee)args[0];
                    int _Bar_Step = (int)args[1];

                    //記錄目前的Console畫面顏色
                    ConsoleColor oldBackgroundColor = Console.BackgroundColor;
                    ConsoleColor oldForegroundColor = Console.ForegroundColor;

                    switch (_Bar_Action)
                    {
                        //-------------------------------------------------
                        //進度條數值設定
                        //-------------------------------------------------
                        case BarEmployee._Bar_SetValue:
                            Console.BackgroundColor = ConsoleColor.Yellow;//設定進度條顏色

                            // The percentage is divided by 4, so 100% puts the block at column 25.
                            // This leaves the percentage at column 30 clear of the bar.
                            Console.SetCursorPosition((_Bar_Step/4) , Console.CursorTop);
                            Console.Write(" ");//印出來

                            Console.BackgroundColor = oldBackgroundColor;

                            Console.ForegroundColor = ConsoleColor.Green;

                            Console.SetCursorPosition(30, Console.CursorTop);
                            Console.Write("{0:D03}%", _Bar_Step);      //印出步驟，並取3碼格式

                            Console.ForegroundColor = oldForegroundColor;

                            // At 100% the cursor goes back to column 0 and a newline ends the bar
                            // line.
                            if (_Bar_Step >= 100)
                            {
                                Console.SetCursorPosition(0, Console.CursorTop);
                                Console.WriteLine();
                            }
                            break;

                    }
                    break;
                //-------------------------------------------------
                //文字訊息
                //-------------------------------------------------
                case MsgType.Text:

                    string TmpS = "";
                    // Arguments are joined with no separator: ("a", 1) prints "a1".
                    foreach(object arg in args)
                        TmpS += String.Format("{0}",arg);

                    Console.WriteLine(TmpS);
                    break;

            }

        }

    }
}
