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
    }
}
