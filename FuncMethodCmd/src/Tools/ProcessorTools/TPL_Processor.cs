using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FuncMethodCmd.Tools.ProcessorTools
{
    /// <summary>
    /// tpl 範本：tpl 檔內容為 XML 文字
    /// </summary>
    public class TPL_Processor
    {
        /// <summary>
        /// 將 tpl 的 XML 寫入暫存檔 (呼叫端用完後刪除)，並傳回其各行
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="XmlFilePath"></param>
        /// <param name="XmlBuffer"></param>
        public void DecodeTPL(string FilePath, out string XmlFilePath, out List<string> XmlBuffer)
        {
            XmlBuffer = File.ReadAllLines(FilePath).ToList();
            XmlFilePath = Path.GetTempFileName();
            File.WriteAllLines(XmlFilePath, XmlBuffer);
        }
    }
}
