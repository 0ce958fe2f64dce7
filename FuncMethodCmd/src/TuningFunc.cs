/*
 * Finds the TPL parameter template for the connected controller under ParaData, decodes it to a
 * temporary XML file and parses that XML into per-page parameter lists (TuningVar.lsXML). When
 * page2GroupEn is set, it also builds per-group, per-mode buckets (TuningVar.lsGroup). bfLoadTPL
 * is the entry point. check_tpl_string confirms that a version folder holding .tpl files exists,
 * getTPL_Path fixes the file path, and vbDecodePTL decodes the file, picks the V3 or V6 compare
 * tool from IC_Name and decodes again. Update_lsTuningVar later copies values in either direction
 * between lsXML and lsGroup. It also records and compares the items whose changes need
 * re-enumeration. State is shared through LocalVariable.TuningVar and m_GBV.Globe_Multi.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using CommonExt;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;

using System.Resources;
using System.Reflection;

using FuncMethodCmd.CommandFlow;
using FuncMethodCmd.Tools.ProcessorTools;
using System.Xml;
using ThirdPartyTools;

namespace FuncMethodCmd
{
    public class TuningCompareTool
    {
        protected DynamicTool MyTool = new DynamicTool();
        protected FlowClass m_FlowClass;

        /// <summary>
        /// LoadXml sets this from the Gen element of the first top-level XML element on whichever
        /// compare tool is current at load time.
        /// </summary>
        public bool bDummyDataGen = false;

        public TuningCompareTool(FlowClass _FlowClass)
        {
            m_FlowClass = _FlowClass;
        }

        /// <summary>
        /// Empty in this class; overriding types supply the behaviour.
        /// </summary>
        public virtual void Combine_TuningToHex(StringBuilder strTPLBuffer, List<MultiFirmwareTool_VAR.HEX_CONTENT> APCodeList, List<TuningVariable.XML_DATA> InList, Hex_Processor HexProcess, string outPath)
        {

        }

        /// <summary>
        /// Empty in this class; overriding types supply the behaviour.
        /// </summary>
        public virtual void vbPreTuningDataToSave(ref StringBuilder strTPLBuffer, List<TuningVariable.XML_DATA> lsXML, Hex_Processor InHex_Processor)
        {

        }

        /// <summary>
        /// Builds the template path from the decoded hex image. The version bytes are written in
        /// hex and joined with dots, so {6, 0, 26} gives "6.0.1A" and
        /// ParaData\&lt;mcu&gt;\v6.0.1A\&lt;mcu&gt;_6.0.1A_v1.tpl. The current folder is preferred
        /// and old\ is used only when it is missing. Whether the returned file exists is not
        /// checked here.
        /// </summary>
        public string ParserTPL_Path(Hex_Processor HexProcess, Boolean bOffline)
        {
            string strFwVer = "";

            // V6 images take their version from ArrTuningVersion, all others from ArrCodeVersion.
            if (HexProcess.DecodeHexInfo.bIsV6)
            {
                HexProcess.DecodeHexInfo.ArrTuningVersion = HexProcess.DecodeHexInfo.ArrTuningVersion.ToArray();

                strFwVer = string.Join(".",
                HexProcess.DecodeHexInfo.ArrTuningVersion
                    .Select(x => string.Format("{0:X}", x)).ToArray());
            }
            else
            {
                HexProcess.DecodeHexInfo.ArrCodeVersion = HexProcess.DecodeHexInfo.ArrCodeVersion.ToArray();

                strFwVer = string.Join(".",
               HexProcess.DecodeHexInfo.ArrCodeVersion
                   .Select(x => string.Format("{0:X}", x)).ToArray());
            }

            // The folder name and the file name both use this mapped MCU name, so the raw name
            // never appears in the path.
            string strMcuName = m_FlowClass.ILI2133_To_ILI2132S(HexProcess.DecodeHexInfo.McuName);

            // Tool_CurrentDirectory is joined without a separator, so it must already end with
            // one.
            string tplFolderPath = ITS_Directory.Tool_CurrentDirectory + string.Format("ParaData\\{0}\\v{1}", strMcuName, strFwVer);
            if (!Directory.Exists(tplFolderPath))
                tplFolderPath = ITS_Directory.Tool_CurrentDirectory + string.Format("ParaData\\{0}\\old\\v{1}", strMcuName, strFwVer);
            return string.Format("{0}\\{1}_{2}_v1.tpl", tplFolderPath, strMcuName, strFwVer);
        }
    }

    public class TuningTool
    {
        /// <summary>
        /// Child element names inside a top-level XML element, matched case-sensitively by
        /// Enum.TryParse in LoadXml. Gen, Addr, Length and Data are read only from the first
        /// element. Pagename, PageID, ModeID and Start_Address are read from the later ones, and
        /// any other name there is treated as a parameter element.
        /// </summary>
        public enum enPageData
        {
            Pagename = 0,
            PageID,
            ModeID,
            Start_Address,
            Gen,
            Addr,
            Length,
            Data
        }

        /// <summary>
        /// Child element names inside a parameter element. Fill_SubNode stores only some of them;
        /// Classify, FontColor, Hint_Cht, Hint_Chs and GroupCharacter parse but are ignored, and
        /// unknown names raise a message box and are skipped.
        /// </summary>
        public enum enXML_Basic
        {
            Name = 0,
            AddrOffset,
            BytLen,
            Value,
            Min,
            Max,
            Classify,
            ValueFormat,
            ShowType,
            BoxValue,
            FontColor,
            Share,
            Visible,
            Hint_Eng,
            Hint_Cht,
            Hint_Chs,
            GroupCharacter,
        }

        /// <summary>
        /// Items whose value change is reported as needing re-enumeration.
        /// judge_tuningItem_for_ReEnum matches them, through Desc(), as substrings of parameter
        /// names, so a name only has to contain the text.
        /// </summary>
        public enum en_ReEnumItem
        {
            [Description("USB_VID")]
            USB_VID = 0,
            [Description("USB_PID")]
            USB_PID,
            [Description("USB_REV")]
            USB_REV,
            [Description("USB_VENDOR_STRING")]
            USB_VENDOR_STRING,
            [Description("USB_PRODUCT_STRING")]
            USB_PRODUCT_STRING,
            [Description("INTERFACE_MODE")]
            INTERFACE_MODE,
            [Description("LCD_RESOLUTION_X")]
            LCD_RESOLUTION_X,
            [Description("LCD_RESOLUTION_Y")]
            LCD_RESOLUTION_Y
        }
        public enum en_V6_Para_CRC_Ret
        {
            OK = 0,
            Modify_ByFw,
            Transfer_Err
        }
        /// <summary>
        /// Picks the copy direction in Update_lsTuningVar: lsGroup copies lsXML values into the
        /// group buckets, lsXML copies the bucket values back.
        /// </summary>
        protected enum BufferType
        {
            lsGroup = 0,
            lsXML
        }

        public int m_iDev = 0;
        public DelFunc_UpdateRichTextBox eventFunc_UpdateRichTextBox;

        public List<TuningVariable.XML_DATA> m_XMLContent = new List<TuningVariable.XML_DATA>();

        public en_V6_Para_CRC_Ret m_write_param_CRC_ret;

        /// <summary>
        /// Parameter name mapped to its last seen value as a decimal string. The lsGroup pass of
        /// Update_lsTuningVar fills it, and the lsXML pass compares against it.
        /// </summary>
        public Dictionary<string, string> m_ReEnum_Item_Dic_Record = new Dictionary<string, string>();

        /// <summary>
        /// Only ever raised with |= in Update_lsTuningVar and not cleared anywhere in this class.
        /// </summary>
        public bool m_bneedtoReEnum = false;
        /// <summary>
        /// Reset at the start of each Update_lsTuningVar and set when a USB_VID item changes.
        /// </summary>
        public bool m_bneedtoModifyINI = false;

        protected DynamicTool MyTool = new DynamicTool();
        protected FlowClass m_FlowClass;
        protected GBV m_GBV;
        protected NotStaticVar LocalVariable = null;

        /// <summary>
        /// _GBV is only read; m_FlowClass and LocalVariable both come from Globe_Multi.m_Flow, so
        /// m_FlowClass.LocalVariable and LocalVariable start as the same object.
        /// </summary>
        public TuningTool(int inIndex, ref GBV _GBV)
        {
            m_iDev = inIndex;
            m_GBV = _GBV;
            m_FlowClass = _GBV.Globe_Multi.m_Flow;
            LocalVariable = _GBV.Globe_Multi.m_Flow.LocalVariable;
        }

        /// <summary>
        /// 是否有找到對應的tpl解析檔路徑
        /// </summary>
        /// <returns></returns>
        public bool check_tpl_string()
        {
            string strMcuName = m_FlowClass.ILI2133_To_ILI2132S(LocalVariable.Var_Multi.DevPanelInfo.MCU);
            // Sets strTPLPath to the current version folder first and falls back to the old\
            // folder. Returns false if neither folder exists or the chosen folder has no file
            // whose name ends in "tpl", compared case-insensitively.
            m_FlowClass.LocalVariable.TuningVar.strTPLPath = string.Format("{0}ParaData\\{1}\\v{2}", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);

            if (!Directory.Exists(LocalVariable.TuningVar.strTPLPath))
            {
                LocalVariable.TuningVar.strTPLPath = string.Format("{0}ParaData\\{1}\\old\\v{2}", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);
                if (!Directory.Exists(LocalVariable.TuningVar.strTPLPath))
                    return false;
            }
            List<string> files = Directory.GetFiles(LocalVariable.TuningVar.strTPLPath, "*.*")
             .Where(file => file.ToLower().EndsWith("tpl")).ToList();
            return files.Count() == 0 ? false : true;
        }

        public bool DecodeTPL_tuning(string FilePath, out List<string> XML_Buff, ref List<TuningVariable.XML_DATA> _XMLContent, Boolean page2GroupEn)
        {
            // Clearing first means the list never keeps pages from an earlier load, and LoadXml's
            // page indexing relies on starting from zero entries.
            _XMLContent.Clear();

            TPL_Processor TPL_Process = new TPL_Processor();

            string strFilePath = "";
            // XML_Buff receives the decoded XML as lines; vbDecodePTL scans them for IC_Name.
            TPL_Process.DecodeTPL(FilePath, out strFilePath, out XML_Buff);
                        
            // The decoded XML is an intermediate file and is deleted once parsed, even when the
            // parse throws.
            try
            {
                return LoadXml(strFilePath, ref _XMLContent, page2GroupEn);
            }
            finally
            {
                File.Delete(strFilePath);
            }
        }

        /// <summary>
        /// Writes both the folder and the file path into TuningVar and reports whether the file
        /// exists. With MCU "X" and version "1.2", old=true gives ParaData\X\old\v1.2\X_1.2_v1.tpl.
        /// </summary>
        public bool getTPL_Path(Boolean old)
        {
            string strMcuName = m_FlowClass.ILI2133_To_ILI2132S(LocalVariable.Var_Multi.DevPanelInfo.MCU);
            if (old)
            {
                LocalVariable.TuningVar.strTPLPathandFileName = string.Format("{0}ParaData\\{1}\\old\\v{2}\\{1}_{2}_v1.tpl", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);
                LocalVariable.TuningVar.strTPLPath = string.Format("{0}ParaData\\{1}\\old\\v{2}", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);
            }
            else
            {
                LocalVariable.TuningVar.strTPLPathandFileName = string.Format("{0}ParaData\\{1}\\v{2}\\{1}_{2}_v1.tpl", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);
                LocalVariable.TuningVar.strTPLPath = string.Format("{0}ParaData\\{1}\\v{2}", ITS_Directory.Tool_CurrentDirectory, strMcuName, LocalVariable.TuningVar.strTuningVersionTPL);
            }
            return System.IO.File.Exists(LocalVariable.TuningVar.strTPLPathandFileName);
        }

        public virtual bool bfLoadTPL()
        {
            // search tpl quantaty
            if (!check_tpl_string())
            {
                string strMsg = "";
                if (StaticVar.g_Lang == enLangTable.LangEng)
                    strMsg = "No TPL files were found!\n";
                else
                    strMsg = "TPL 檔案找不到!\n";

                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, (strMsg + LocalVariable.TuningVar.strTPLPath), "");
                return false;
            }
            // The old\ file is tried first and the current one second, the reverse of the folder
            // order in check_tpl_string. When both exist, the old\ file is the one loaded.
            if(!getTPL_Path(true))
            {
                if (!getTPL_Path(false))
                {
                    string strMsg = "";
                    if (StaticVar.g_Lang == enLangTable.LangEng)
                        strMsg = "The TPL file version was not correct!\n";
                    else
                        strMsg = "TPL檔案版本不正確!\n";

                    LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, (strMsg + LocalVariable.TuningVar.strTPLPathandFileName), "");
                    return false;
                }
                else
                    return vbDecodePTL();
            }
            else
                return vbDecodePTL();
        }

        /// <summary>
        /// Decodes twice. The first pass exposes IC_Name so the right compare tool can be created.
        /// The second pass runs LoadXml again, so bDummyDataGen is written to the newly created
        /// tool and lsXML and lsGroup are rebuilt from scratch.
        /// </summary>
        public bool vbDecodePTL()
        {
            if (!DecodeTPL_tuning(LocalVariable.TuningVar.strTPLPathandFileName, out List<string> StrList, ref LocalVariable.TuningVar.lsXML, true))
            {
                string strMsg = "";
                if (StaticVar.g_Lang == enLangTable.LangEng)
                    strMsg = "Loading XML failed!\n";
                else
                    strMsg = "讀取XML檔案失敗!\n";

                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, strMsg, "");
                return false;
            }

            #region 新TPL檔XML格式, IC Name放在XML中
            int inIndex = StrList.FindIndex(x => x.Contains("IC_Name"));
            string pattern = @"(?<=<IC_Name>)(.*)(?=<\/IC_Name>)";
            // The lookbehind and lookahead keep only the text between the tags, so Groups[0] is
            // the IC name itself. The tags must be on the same line for this to match.
            Match RegE = inIndex >= 0 ? Regex.Match(StrList[inIndex], pattern) : Match.Empty;
            if (RegE.Success)
            {
                Group RegG = RegE.Groups[0];
                // The match against V3_MCU names is exact and case-sensitive; any other name falls
                // to V6.
                if (Enum.IsDefined(typeof(V3_MCU), RegG.ToString()))
                {
                    m_GBV.Globe_Multi.CompareTool = new V3.TuningCompare_V3(m_FlowClass);
                }
                else
                {
                    m_GBV.Globe_Multi.CompareTool = new V6.TuningCompare_V6(m_FlowClass);
                }
            }
            else
            {
                string strMsg = "";
                if (StaticVar.g_Lang == enLangTable.LangEng)
                    strMsg = "Searching <IC_Name> is failure!\n";
                else
                    strMsg = "找不到<IC_Name>!\n";
                // A missing IC_Name is only reported; loading goes on with whatever compare tool
                // was already set.
                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, strMsg, "");
            }

            if (!DecodeTPL_tuning(LocalVariable.TuningVar.strTPLPathandFileName, out StrList, ref LocalVariable.TuningVar.lsXML, true))
            {
                string strMsg = "";
                if (StaticVar.g_Lang == enLangTable.LangEng)
                    strMsg = "Loading XML failed!";
                else
                    strMsg = "讀取XML檔案失敗!";
                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, strMsg, "");
                return false;
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Appends one parameter to page inPageCount. inParameterCount is incremented first, so a
        /// page that starts at -1 stores its first parameter at index 0. strTmp arrives as the
        /// parameter element's own name, and that name becomes the parameter's group.
        /// </summary>
        private void Fill_SubNode(XmlNodeList subinfo, int inPageCount, ref int inParameterCount, ref List<TuningVariable.XML_DATA> XMLContent, Boolean page2GroupEn, string strTmp)
        {
            inParameterCount++;

            TuningVariable.TuningParameter Params = new TuningVariable.TuningParameter();
            XMLContent[inPageCount].lsTuningVar.Add(new TuningVariable.TuningParameter());

            Params = XMLContent[inPageCount].lsTuningVar[inParameterCount];
            Params.strGroup = strTmp;

            // Group names are collected once each, in first-seen order, which fixes the group
            // order used for the lsGroup bucket layout.
            if (page2GroupEn)
            {
                if (!LocalVariable.TuningVar.lsXMLGroups.Contains(Params.strGroup))
                    LocalVariable.TuningVar.lsXMLGroups.Add(Params.strGroup);
            }

            Params.alValue = new List<int>();

            foreach (XmlNode SubNode in subinfo)
            {
                enXML_Basic enNodeName;
                if (!Enum.TryParse(SubNode.Name, out enNodeName))
                {
                    MessageBox.Show("Unknow XML Node !");
                    continue;
                }
           
                // Hint text keeps its case; every other value is uppercased, so hex prefixes are
                // tested as "0X" and names are compared in upper case, for example "CRC".
                strTmp = (SubNode.Name.Contains("Hint_")) ? SubNode.InnerText : SubNode.InnerText.ToUpper();
                switch (enNodeName)
                {
                    case enXML_Basic.Name:
                        Params.strName = strTmp;
                        // LoadXml resets this flag before parsing, so it reflects only the
                        // template just loaded.
                        if(strTmp == "CRC")
                        {
                            LocalVariable.TuningVar.bFWSupportCRC = true;
                        }
                        break;
                    case enXML_Basic.AddrOffset:
                        // Offset and length are read as decimal from the raw text; on a parse
                        // failure TryParse leaves them 0.
                        int.TryParse(SubNode.InnerText, out Params.inOffset);
                        break;
                    case enXML_Basic.BytLen:
                        int.TryParse(SubNode.InnerText, out Params.inLen);
                        break;
                    case enXML_Basic.Value:
                        // alValue[0] holds the current value: "0x1F" becomes "0X1F" and parses as
                        // 31, and "31" parses as decimal. A malformed number throws out of
                        // LoadXml, and DecodeTPL_tuning still deletes the temporary XML.
                        Params.alValue.Add(strTmp.StartsWith("0X") ? int.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : int.Parse(strTmp));
                        break;
                    case enXML_Basic.Min:
                        // Parsed as unsigned, so a negative minimum or maximum throws.
                        Params.inMin = strTmp.StartsWith("0X") ? uint.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : uint.Parse(strTmp);
                        break;
                    case enXML_Basic.Max:
                        Params.inMax = strTmp.StartsWith("0X") ? uint.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : uint.Parse(strTmp);
                        break;
                    case enXML_Basic.ValueFormat:
                        Enum.TryParse(strTmp, out Params.inFormat);
                        break;
                    case enXML_Basic.ShowType:
                        Params.inShowType = strTmp.Contains("COMBOBOX") ? ShowType.ComboBox : ShowType.EditBox;
                        break;
                    case enXML_Basic.BoxValue:
                        // Depends on ShowType already being read; if BoxValue comes first in the
                        // XML, its list is dropped. Entries are decimal only, so "1,2,4" appends
                        // 1, 2 and 4 after the current value.
                        if (Params.inShowType == ShowType.ComboBox)
                        {
                            string[] longDataArray = strTmp.Split(new[] { ',' });
                            Params.alValue.AddRange(longDataArray.Select(x => int.Parse(x)).ToArray());
                        }
                        break;
                    case enXML_Basic.Share:
                        bool.TryParse(strTmp, out Params.boShare);
                        break;
                    case enXML_Basic.Visible:
                        bool.TryParse(strTmp, out Params.boVisible);
                        break;
                    case enXML_Basic.Hint_Eng:
                        // Turns a literal backslash-n in the hint text into a Windows line break.
                        Params.strHint = strTmp.Replace("\\n", "\r\n");
                        break;
                    default:
                        break;
                }

                // Writing Params back keeps the stored entry current; if TuningParameter is a
                // value type, changes to Params alone would not reach the list.
                XMLContent[inPageCount].lsTuningVar[inParameterCount] = Params;
            }
           
        }

        /// <summary>
        /// The first top-level element carries dummy-data settings; every later one is a page. Page
        /// i lands at XMLContent[i-1], which holds only while XMLContent starts empty. The
        /// flattening step reads TuningVar.lsXML, not XMLContent, so with page2GroupEn the two must
        /// be the same list, as they are when called from vbDecodePTL.
        /// </summary>
        public bool LoadXml(string XMLPath, ref List<TuningVariable.XML_DATA> XMLContent, Boolean page2GroupEn)
        {
            bool ret = true;
            LocalVariable.TuningVar.bFWSupportCRC = false;
            // With page2GroupEn the groups are filled anew, so each load starts them empty.
            if (page2GroupEn)
            {
                LocalVariable.TuningVar.lsXMLGroups.Clear();
                LocalVariable.TuningVar.lsGroup.Clear();
            }

            string strTmp;
            XmlDocument doc = new XmlDocument();
            m_GBV.Globe_Multi.CompareTool.bDummyDataGen = false;

            TuningVariable.XML_DATA TmpInfo = new TuningVariable.XML_DATA();

            int inPageCount = -1;
            doc.Load(XMLPath);

            //load| tuning | page
            XmlNode Root = doc.DocumentElement;

            if (Root.HasChildNodes)
            {
                XmlNodeList page = Root.ChildNodes;
                for (int i = 0; i < page.Count; i++)
                {
                    XmlNodeList subinfo = page.Item(i).ChildNodes;
                    if (i == 0)
                    {
                        TmpInfo.lsTuningVar = new List<TuningVariable.TuningParameter>();
                        for (int j = 0; j < subinfo.Count; j++)
                        {
                            enPageData enName;
                            if (!Enum.TryParse(page.Item(i).ChildNodes.Item(j).Name, out enName))
                                continue;

                            switch (enName)
                            {
                                case enPageData.Gen:
                                    strTmp = page.Item(i).ChildNodes.Item(j).InnerText.ToUpper();
                                    // Uppercasing first makes "true" and "True" both count.
                                    m_GBV.Globe_Multi.CompareTool.bDummyDataGen = strTmp == "TRUE" ? true : false;
                                    break;
                                case enPageData.Addr:
                                    strTmp = page.Item(i).ChildNodes.Item(j).InnerText.ToUpper();
                                    // Address, length and data accept "0x" hex or plain decimal:
                                    // "0x40" gives 64 and "40" gives 40.
                                    LocalVariable.TuningVar.inDummyDataAddr = strTmp.StartsWith("0X") ? int.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : int.Parse(strTmp);
                                    break;
                                case enPageData.Length:
                                    strTmp = page.Item(i).ChildNodes.Item(j).InnerText.ToUpper();
                                    LocalVariable.TuningVar.inDummyDataLen = strTmp.StartsWith("0X") ? int.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : int.Parse(strTmp);
                                    break;
                                case enPageData.Data:
                                    strTmp = page.Item(i).ChildNodes.Item(j).InnerText.ToUpper();
                                    LocalVariable.TuningVar.inDummyData = strTmp.StartsWith("0X") ? int.Parse(strTmp.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier) : int.Parse(strTmp);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        inPageCount++;
                        int inParameterCount = -1;

                        // A new entry is added, read back, given its list and stored again, so the
                        // stored page holds the list even if XML_DATA is a value type.
                        XMLContent.Add(new TuningVariable.XML_DATA());
                        TmpInfo = XMLContent[inPageCount];

                        TmpInfo.lsTuningVar = new List<TuningVariable.TuningParameter>();
                        XMLContent[inPageCount] = TmpInfo;

                        for (int j = 0; j < subinfo.Count; j++)
                        {
                            strTmp = page.Item(i).ChildNodes.Item(j).Name;
                            enPageData enName;
                            if (Enum.TryParse(strTmp, out enName))
                            {
                                switch (enName)
                                {
                                    case enPageData.Pagename:
                                        TmpInfo.strPageName = page.Item(i).ChildNodes.Item(j).InnerText;
                                        // Strips quotes and backslashes from both ends, so
                                        // "\"Tuning\"" becomes Tuning.
                                        TmpInfo.strPageName = TmpInfo.strPageName.Trim('"', '\\');
                                        XMLContent[inPageCount] = TmpInfo;
                                        break;
                                    case enPageData.PageID://V6只會有一頁PageID，此數值對應V3之GroupID (XML中對於每一個<Parameter>物件所屬的群組)
                                        // PageID and ModeID are decimal bytes; a value above 255
                                        // or in hex throws.
                                        TmpInfo.inPageID = byte.Parse(page.Item(i).ChildNodes.Item(j).InnerText);
                                        XMLContent[inPageCount] = TmpInfo;
                                        break;
                                    case enPageData.ModeID://V3之ID 實際上為 Touch Mode ID
                                        TmpInfo.inModeID = byte.Parse(page.Item(i).ChildNodes.Item(j).InnerText);
                                        XMLContent[inPageCount] = TmpInfo;
                                        break;
                                    case enPageData.Start_Address:
                                        // Start_Address is always read as hex with or without the
                                        // prefix, so "0x100" and "100" both give 256.
                                        strTmp = page.Item(i).ChildNodes.Item(j).InnerText.ToUpper().Replace("0X", "");
                                        TmpInfo = XMLContent[inPageCount];
                                        TmpInfo.inStartAddr = uint.Parse(strTmp, System.Globalization.NumberStyles.AllowHexSpecifier);
                                        XMLContent[inPageCount] = TmpInfo;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Any element name outside enPageData is taken as a parameter and
                                // passed on as its group name.
                                XmlNodeList SubNode = page.Item(i).ChildNodes.Item(j).ChildNodes;
                                Fill_SubNode(SubNode, inPageCount, ref inParameterCount, ref XMLContent, page2GroupEn, strTmp);
                            }
                        }
                    }
                }
            }

            if (page2GroupEn)
            {
                //Flatten sructure
                int inBareCountAry, inBareCount, inBareModeCount, inBarePages;
                inBareCountAry = 0; inBareCount = 0;
                inBareModeCount = LocalVariable.TuningVar.inFWSupportModes;
                // lsXML is laid out as page * modes + mode, and the page count is the PageID of
                // the last page. With 2 modes and a last PageID of 3, indices 0 to 5 are read, so
                // lsXML must be non-empty and hold at least that many entries.
                inBarePages = LocalVariable.TuningVar.lsXML[LocalVariable.TuningVar.lsXML.Count - 1].inPageID;

                int[] inGroupCount = new int[LocalVariable.TuningVar.lsXMLGroups.Count * LocalVariable.TuningVar.inFWSupportModes];

                // Creates one empty bucket per group and mode at index group * modes + mode, named
                // after the group. With groups {A, B} and 2 modes this gives A/mode0, A/mode1,
                // B/mode0, B/mode1.
                for (int xGroup = 0; xGroup < LocalVariable.TuningVar.lsXMLGroups.Count; xGroup++)
                {
                    for (int xModeCount = 0; xModeCount < inBareModeCount; xModeCount++)
                    {
                        inBareCountAry = xGroup * LocalVariable.TuningVar.inFWSupportModes + xModeCount;
                        inGroupCount[inBareCountAry] = 0;
                        // lsGroup starts out empty (cleared above), so Add and indexing with
                        // inBareCountAry line up.
                        LocalVariable.TuningVar.lsGroup.Add(new TuningVariable.XML_DATA());
                        TmpInfo = LocalVariable.TuningVar.lsGroup[inBareCountAry];

                        TmpInfo.lsTuningVar = new List<TuningVariable.TuningParameter>();
                        TmpInfo.strPageName = LocalVariable.TuningVar.lsXMLGroups[xGroup].ToString();
                        LocalVariable.TuningVar.lsGroup[inBareCountAry] = TmpInfo;
                    }
                }

                //Single page per block 
                for (int xPage = 0; xPage < inBarePages; xPage++)
                {
                    for (int xModeCount = 0; xModeCount < inBareModeCount; xModeCount++)
                    {
                        inBareCountAry = xPage * LocalVariable.TuningVar.inFWSupportModes + xModeCount;
                        for (int yItems = 0; yItems < LocalVariable.TuningVar.lsXML[inBareCountAry].lsTuningVar.Count; yItems++)
                        {
                            //Group assignment
                            for (int xGroup = 0; xGroup < LocalVariable.TuningVar.lsXMLGroups.Count; xGroup++)
                            {
                                // Each parameter goes to the bucket for its group in the same
                                // mode, keeping page order. The bucket also takes the source
                                // page's ModeID, which judge_tuningItem_for_ReEnum later tests.
                                if (LocalVariable.TuningVar.lsXML[inBareCountAry].lsTuningVar[yItems].strGroup == LocalVariable.TuningVar.lsXMLGroups[xGroup].ToString())
                                {
                                    inBareCount = xGroup * LocalVariable.TuningVar.inFWSupportModes + xModeCount;
                                    LocalVariable.TuningVar.lsGroup[inBareCount].lsTuningVar.Add(LocalVariable.TuningVar.lsXML[inBareCountAry].lsTuningVar[yItems]);
                                    TmpInfo = LocalVariable.TuningVar.lsGroup[inBareCount];
                                    TmpInfo.inModeID = LocalVariable.TuningVar.lsXML[inBareCountAry].inModeID;
                                    LocalVariable.TuningVar.lsGroup[inBareCount] = TmpInfo;
                                    inGroupCount[xGroup]++;
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Keeps a shared parameter equal across modes. FindAll returns the buckets named groupName
        /// in mode order. If the cell is marked shared in the first bucket and any bucket's value
        /// differs from the first's, every bucket gets inCellValue. For example, values {7, 5} with
        /// inCellValue 7 become {7, 7}, while {5, 5} stay {5, 5} whatever inCellValue is.
        /// </summary>
        public void vbSysInfoUpdate(string groupName, int inSelcetCellIndex, int inCellValue)
        {
            // With a single enabled mode there are no other buckets to keep in step.
            if (LocalVariable.TuningVar.inFWEnabledModes == 1)
                return;

            // One bucket per mode carries this group's name, in mode order, and the same cell index
            // must name the same parameter in each; every bucket is kept in step.
            List<TuningVariable.XML_DATA> cloneParameter = LocalVariable.TuningVar.lsGroup.FindAll(x => x.strPageName == groupName);

            if (cloneParameter[0].lsTuningVar[inSelcetCellIndex].boShare)
            {
                int group1 = cloneParameter[0].lsTuningVar[inSelcetCellIndex].alValue[0];
                if (cloneParameter.Any(x => x.lsTuningVar[inSelcetCellIndex].alValue[0] != group1))
                {
                    foreach (TuningVariable.XML_DATA clone in cloneParameter)
                        clone.lsTuningVar[inSelcetCellIndex].alValue[0] = inCellValue;
                }
            }
        }

        /// <summary>
        /// The base class cannot write and reports failure; overriding types supply the device
        /// access.
        /// </summary>
        public virtual bool vbWriteParameter(ref string errMessage)
        {
            return false;
        }

        public virtual bool vbReadParameter(ref string errmessage)
        {
            return false;
        }

        public virtual bool SwitchTuningMode(byte mode)
        {
            return false;
        }

        /// <summary>
        /// 修改xml資料內TuningVariable.lsXML指定元件名稱的值 給uart手動燒入用
        /// </summary>
        /// <param name="strName">元件名稱</param>
        /// <param name="iValue">元件數值</param>
        /// <returns></returns>
        public bool bfSetDataToTable(string strName, int iValue)
        {
            // The name is matched case-insensitively across every page. All matches are set, so a
            // name repeated over pages or modes changes everywhere. Only lsXML is changed; lsGroup
            // catches up when Update_lsTuningVar runs with BufferType.lsGroup.
            Boolean bFound = false;
            for (int indexPage = 0; indexPage < LocalVariable.TuningVar.lsXML.Count; indexPage++)
            {
                for (int indexComponent = 0; indexComponent < LocalVariable.TuningVar.lsXML[indexPage].lsTuningVar.Count; indexComponent++)
                {
                    if (LocalVariable.TuningVar.lsXML[indexPage].lsTuningVar[indexComponent].strName.ToUpper() == strName.ToUpper())
                    {
                        LocalVariable.TuningVar.lsXML[indexPage].lsTuningVar[indexComponent].alValue[0] = iValue;
                        bFound = true;
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// With rd_para true it records the first-seen value of each re-enumeration item. With
        /// rd_para false it compares the item's current value with the record, updates the record
        /// and returns true on a change. Only items in buckets whose ModeID equals the current
        /// firmware mode number plus one are checked, so mode number 0 matches ModeID 1.
        /// </summary>
        private Boolean judge_tuningItem_for_ReEnum(Boolean rd_para, Int32 GroupIndex, Int32 inCount, Int32 PageIndex)
        {
            Boolean isValueChanged = false;

            if (!rd_para)
            {
                if (LocalVariable.TuningVar.lsGroup[GroupIndex].inModeID == LocalVariable.TuningVar.inFWCurrentModeNumber + 1)//只判斷所在韌體Mode，減少次數 
                {
                    int inCellValue = LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].alValue[0];
                    string now_val = inCellValue.ToString();
                    for (int iSelect = 0; iSelect < Enum.GetNames(typeof(en_ReEnumItem)).Length; iSelect++)
                    {
                        // The first enum entry whose text is contained in the name wins, so a name
                        // like USB_VID_X counts as USB_VID.
                        if (LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName.Contains(((en_ReEnumItem)iSelect).Desc()))
                        {
                            // The indexer requires the name to have been recorded by an earlier
                            // rd_para=true pass, otherwise it throws.
                            if (now_val != m_ReEnum_Item_Dic_Record[LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName])
                            {
                                isValueChanged = true;
                                if (iSelect == (int)en_ReEnumItem.USB_VID)
                                {
                                    m_bneedtoModifyINI = true;
                                }
                            }
                            m_ReEnum_Item_Dic_Record[LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName] = now_val;
                            break;
                        }
                    }
                }
            }
            else
            {
                isValueChanged = false;
                //GroupIndex為目前在看的模式
                if (LocalVariable.TuningVar.lsGroup[GroupIndex].inModeID == LocalVariable.TuningVar.inFWCurrentModeNumber + 1)//只判斷所在韌體Mode，減少次數 
                {
                    for (int iSelect = 0; iSelect < Enum.GetNames(typeof(en_ReEnumItem)).Length; iSelect++)
                    {
                        if (LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName.Contains(((en_ReEnumItem)iSelect).Desc()))
                        {
                            // Only the first value seen per name is kept, so a later page with the
                            // same name does not replace the baseline.
                            if (!m_ReEnum_Item_Dic_Record.ContainsKey(LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName))
                                m_ReEnum_Item_Dic_Record.Add(LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].strName, LocalVariable.TuningVar.lsXML[PageIndex].lsTuningVar[inCount].alValue[0].ToString());
                            break;
                        }
                    }
                }
            }
            return isValueChanged;
        }

        /// <summary>
        /// Walks lsXML in the page * modes + mode layout used by LoadXml. It finds each item's
        /// bucket by group and the item's slot by counting matches per mode and group. The lsGroup
        /// direction first clears the re-enumeration record and rebuilds it. The lsXML direction
        /// requires a record and otherwise reports an error and stops.
        /// </summary>
        protected void Update_lsTuningVar(BufferType _BufferType)
        {
            int inCDCount = LocalVariable.TuningVar.inFWSupportModes;
            int inPages = LocalVariable.TuningVar.lsXML[LocalVariable.TuningVar.lsXML.Count - 1].inPageID;
            // intGroupCount[mode, group] is the next slot in that bucket, matching the order
            // LoadXml filled it, so slot k is the k-th parameter of that group in that mode across
            // all pages.
            int[,] intGroupCount = new int[LocalVariable.TuningVar.inFWSupportModes, LocalVariable.TuningVar.lsXMLGroups.Count];
            int inGroupCount = 0;
            bool isSynchroWrite = _BufferType == BufferType.lsGroup ? true : false;
            m_bneedtoModifyINI = false;
            if (isSynchroWrite)
            {
                m_ReEnum_Item_Dic_Record.Clear();
            }
            else if (m_ReEnum_Item_Dic_Record.Count == 0)
            {
                string strMsg = "";
                if (StaticVar.g_Lang == enLangTable.LangEng)
                {
                    strMsg = "Failed to write parameters!\n";
                }
                else
                {
                    strMsg = "寫參數動作出錯!\n";
                }

                LocalVariable.Var_Multi.MultiDev_SendMSG(StaticVar.MainFormHandle, enWM_MSG.WM_SENDERR_TUNING, strMsg, "");
                return;
            }

            //刷新當前lsTuningVar數值
            for (int xPage = 0; xPage < inPages; xPage++)
            {
                for (int xModeCount = 0; xModeCount < inCDCount; xModeCount++)
                {
                    int yCount = xPage * LocalVariable.TuningVar.inFWSupportModes + xModeCount;
                    //分類群組
                    for (int yItems = 0; yItems < LocalVariable.TuningVar.lsXML[yCount].lsTuningVar.Count; yItems++)
                    {
                        for (int xGroup = 0; xGroup < LocalVariable.TuningVar.lsXMLGroups.Count; xGroup++)
                        {
                            if (LocalVariable.TuningVar.lsXML[yCount].lsTuningVar[yItems].strGroup == LocalVariable.TuningVar.lsXMLGroups[xGroup])
                            {
                                inGroupCount = xGroup * LocalVariable.TuningVar.inFWSupportModes + xModeCount;
                                int inVarCount = intGroupCount[xModeCount, xGroup];
                                // Each direction copies only alValue[0]; combo box entries after
                                // it are untouched.
                                if (_BufferType == BufferType.lsGroup)//只有直寫參數才動態更新內部bufer
                                    LocalVariable.TuningVar.lsGroup[inGroupCount].lsTuningVar[inVarCount].alValue[0] = LocalVariable.TuningVar.lsXML[yCount].lsTuningVar[yItems].alValue[0];
                                if (_BufferType == BufferType.lsXML)//將_lsTuningVar再新回去lsXML
                                    LocalVariable.TuningVar.lsXML[yCount].lsTuningVar[yItems].alValue[0] = LocalVariable.TuningVar.lsGroup[inGroupCount].lsTuningVar[inVarCount].alValue[0];
                                intGroupCount[xModeCount, xGroup]++;
                                break;
                            }
                        }
                        // inGroupCount still holds the bucket of the group just matched, and in
                        // the lsXML direction the value was already copied back, so the comparison
                        // sees the new value.
                        m_bneedtoReEnum |= judge_tuningItem_for_ReEnum(isSynchroWrite, inGroupCount, yItems, yCount);
                    }
                }
            }
        }
    }
}
