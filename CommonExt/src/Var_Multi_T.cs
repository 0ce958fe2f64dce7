using System;

namespace CommonExt
{
    /// <summary>
    /// 每個裝置的變數
    /// </summary>
    public class Var_Multi_T
    {
        /// <summary>
        /// 裝置的 panel 資訊
        /// </summary>
        public class DevPanelInfo_T
        {
            /// <summary>
            /// IC 名稱
            /// </summary>
            public string MCU = "";
        }

        public DevPanelInfo_T DevPanelInfo = new DevPanelInfo_T();

        #region MultiDev_SendMSG
        // The messages for the main window; this program has none, so they go to the log.
        public void MultiDev_SendMSG(IntPtr hWnd, enWM_MSG msg, IntPtr wParam, IntPtr lParam)
        {
            WriteMSG(msg, wParam, lParam);
        }

        public void MultiDev_SendMSG(IntPtr hWnd, enWM_MSG msg, IntPtr wParam, string lParam)
        {
            WriteMSG(msg, wParam, lParam);
        }

        public void MultiDev_SendMSG(IntPtr hWnd, enWM_MSG msg, string wParam, string lParam)
        {
            WriteMSG(msg, wParam, lParam);
        }

        public void MultiDev_SendMSG(IntPtr hWnd, enWM_MSG msg, int wParam, int lParam)
        {
            WriteMSG(msg, wParam, lParam);
        }

        public void MultiDev_SendMSG(IntPtr hWnd, enWM_MSG msg, int wParam, string lParam)
        {
            WriteMSG(msg, wParam, lParam);
        }

        void WriteMSG(enWM_MSG msg, object wParam, object lParam)
        {
            StaticVar.LogWrite("[{0}] {1} {2}\r\n", msg, wParam, lParam);
        }
        #endregion
    }
}
