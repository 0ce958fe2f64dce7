/*
 * Writes sensor test results as one-line entries tagged "[Sensor Test]" to the program log through
 * StaticVar.LogWrite.
 */
using System;
using CommonExt;

namespace GenLog
{
    /// <summary>
    /// 感測測試的 Log
    /// </summary>
    public static class SensorTest
    {
        /// <summary>
        /// 畫線測試的結果
        /// </summary>
        public static void DrawTest(IntPtr handle, bool result, bool flag)
        {
            // A true result logs PASS and a false result logs FAIL.
            StaticVar.LogWrite("[Sensor Test] Draw test: {0}\r\n", result ? "PASS" : "FAIL");
        }

        /// <summary>
        /// 電源測試的數值
        /// </summary>
        public static void PowerTest(IntPtr handle, int a, int b, int c, bool flag)
        {
            // The three values are logged comma-separated, in argument order.
            StaticVar.LogWrite("[Sensor Test] Power test: {0}, {1}, {2}\r\n", a, b, c);
        }

        /// <summary>
        /// 韌體固定測試
        /// </summary>
        public static void FwFixed(IntPtr handle, bool a, bool b)
        {
            // The two booleans are logged as True or False.
            StaticVar.LogWrite("[Sensor Test] FW fixed: {0}, {1}\r\n", a, b);
        }
    }
}
