using CommonExt;

namespace FuncMethodCmd.CommandFlow
{
    /// <summary>
    /// 一個裝置的命令流程
    /// </summary>
    public class FlowClass
    {
        public NotStaticVar LocalVariable = new NotStaticVar();

        /// <summary>
        /// 讀取報點的監看是否開啟，與畫線測試讀取的資料
        /// </summary>
        public bool m_bReadMonitor = false;
        public enInt_InDataType? m_PaintingData = null;

        /// <summary>
        /// 2133 與 2132S 使用同一套 tpl 範本：IC 名稱以 2133 結尾的換成 2132S，其餘不變
        /// </summary>
        /// <param name="strMcu"></param>
        /// <returns></returns>
        public string ILI2133_To_ILI2132S(string strMcu)
        {
            if (strMcu != null && strMcu.EndsWith("2133"))
                return strMcu.Substring(0, strMcu.Length - 4) + "2132S";
            return strMcu;
        }

        /// <summary>
        /// 開始監看裝置的報點
        /// </summary>
        public void g_OpenReadMonitor()
        {
            m_bReadMonitor = true;
        }

        /// <summary>
        /// 停止監看裝置的報點 (等待 timeout ms 讓讀取結束)
        /// </summary>
        public void g_StopReadMonitor(int timeout)
        {
            m_bReadMonitor = false;
        }

        /// <summary>
        /// 報點交給畫線測試
        /// </summary>
        public void PaintTool_StartPainting(enInt_InDataType type)
        {
            m_PaintingData = type;
        }

        public void PaintTool_StopPainting(enInt_InDataType type)
        {
            m_PaintingData = null;
        }

        /// <summary>
        /// 設定 SPI bridge 的 INT 腳位 (只有 SPI 裝置有 bridge)
        /// </summary>
        public void SetBridge_INT_Status_API(GPIO_PIN_TYPE pin)
        {
            StaticVar.LogWrite("Bridge INT: {0}\r\n", pin);
        }
    }
}
