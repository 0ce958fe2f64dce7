/*
 * Reads and writes two XML files for a panel test tool: a pattern file of dots or lines, and a
 * settings file. It also adds geometry helpers for lines, distances, pixel-to-length scaling and
 * population standard deviation. Each reader loads the file into an XmlDocument, walks every value
 * of a CommonExt enum and fills the matching member of a CommonExt format. Each writer builds a
 * fresh document whose element names match the ones the reader selects, so a saved file loads back
 * into the same members. The pattern format keeps parallel lists, one entry per drawn item, that
 * have to stay the same length. The first PixeltoMillimeter overload reads instance fields of this
 * partial class; the other helpers work only on their arguments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CommonExt;
using System.Windows.Forms;
using System.Xml;
using ThirdPartyTools;
using NPOI.SS.UserModel;
using System.Management;

namespace FuncMethodCmd
{
    #region  [Test Tool]
    public partial class PanelTestTool
    {
        #region ===  [Xml]  ===
        /// <summary>
        /// Read Xml File Data
        /// </summary>
        /// <param name="sURLPath"></param>
        /// <returns></returns>
        public CommonExt.Pattern_Format ReadAllPatternXMLData(string sURLPath)
        {
            // The result gets empty lists and both flags false before the file is touched, so the
            // early return for a missing PattenFormat element still carries the path and empty
            // lists.
            CommonExt.Pattern_Format _PattenFormatForXml = new CommonExt.Pattern_Format();
            XmlDocument XmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities that the file
            // refers to.
            XmlDoc.XmlResolver = null;
            _PattenFormatForXml.sURL = sURLPath;
            _PattenFormatForXml.iNumber = new List<int>();
            _PattenFormatForXml.iMax_X = new List<int>();
            _PattenFormatForXml.iMax_Y = new List<int>();
            _PattenFormatForXml.StartX = new List<double>();
            _PattenFormatForXml.StartY = new List<double>();
            _PattenFormatForXml.EndX = new List<double>();
            _PattenFormatForXml.EndY = new List<double>();
            _PattenFormatForXml.isContinuouslyDrawing = false;
            _PattenFormatForXml.isDrawingCircle = false;
            // Load throws for a missing file or malformed XML, and nothing here catches it, so the
            // exception goes to the caller.
            XmlDoc.Load(sURLPath);

            // Only the first PattenFormat found anywhere under a Patten element is used. Its text
            // decides whether the point data below is read from PattenDot or PattenLine elements.
            XmlNodeList xnList = XmlDoc.SelectNodes("//Patten//PattenFormat");
            XmlNode xnCurrent = xnList.Item(0);
            if (xnCurrent == null)
            {
                // This returns before any point data is read, so the lists stay empty and
                // PatternStyle is not assigned here.
                return _PattenFormatForXml;
            }
            else
            {
                // Enum.Parse throws if the text is not a Pattern_Style name or number, so a bad
                // style ends the read with an exception instead of a default.
                _PattenFormatForXml.PatternStyle = (CommonExt.Pattern_Style)Enum.Parse(typeof(CommonExt.Pattern_Style), xnCurrent.InnerText);
            }

            // iCount holds the expected number of items. It stays 0 until the DrawCount case runs,
            // so each list case checks against whatever DrawCount set earlier in the order
            // EnumToList returns.
            int iCount = 0;
            string sSelectString = string.Empty;

            //========================================
            // Parsing XML
            //========================================
            foreach (CommonExt.PanelTestPatternXML value in ThirdPartyTools.EnumTool.EnumToList<CommonExt.PanelTestPatternXML>())
            {
                // Each enum value is handled once. Values with no case here, such as any the
                // writer emits but this reader doesn't use, fall to default and are ignored.
                switch (value)
                {
                    case PanelTestPatternXML.DrawCount:
                        // Item(0) of an empty node list is null: a file without this element
                        // keeps the default (0 items, false for ContinuouslyDrawing and DrawCircle).
                        xnList = XmlDoc.SelectNodes("//Patten//" + value.ToString());
                        xnCurrent = xnList.Item(0);
                        // Convert.ToInt32 throws on non-numeric text, so a DrawCount element that
                        // is present but not an integer ends the parse with an exception.
                        iCount = (xnCurrent == null) ? 0 : Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case CommonExt.PanelTestPatternXML.ContinuouslyDrawing:
                        xnList = XmlDoc.SelectNodes("//Patten//" + value.ToString());
                        xnCurrent = xnList.Item(0);
                        // The flag is true only when the element exists and its text is a Boolean
                        // word in any letter case; any other text makes Convert.ToBoolean throw.
                        _PattenFormatForXml.isContinuouslyDrawing = xnCurrent != null && Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case PanelTestPatternXML.DrawCircle:
                        xnList = XmlDoc.SelectNodes("//Patten//" + value.ToString());
                        xnCurrent = xnList.Item(0);
                        _PattenFormatForXml.isDrawingCircle = xnCurrent != null && Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case CommonExt.PanelTestPatternXML.Number:
                        // Any style other than Dot reads PattenLine elements. The "//" before the
                        // field name searches all descendants, so every Number under every
                        // matching element is gathered in document order; three PattenDot elements
                        // with one Number each give three nodes.
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        // The count must equal DrawCount exactly. A file with DrawCount 3 and only
                        // two Number elements discards everything parsed so far and returns a
                        // newly constructed Pattern_Format instead of partial data.
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            // Item(count) is always in range here, because the check above ensured
                            // xnList holds exactly iCount nodes.
                            _PattenFormatForXml.iNumber.Add(Convert.ToInt32(xnList.Item(count).InnerText));
                        }
                        break;
                    case PanelTestPatternXML.Max_X:
                        // Same selection and count rule as Number. Max_X is parsed as an integer,
                        // so a text such as 12.5 throws here, while the coordinate fields below
                        // accept it.
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            _PattenFormatForXml.iMax_X.Add(Convert.ToInt32(xnList.Item(count).InnerText));
                        }
                        break;
                    case PanelTestPatternXML.Max_Y:
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        // Max_Y follows the same rule. With DrawCount 2 and two PattenLine
                        // elements, entry 0 of iMax_Y comes from the first element and entry 1
                        // from the second.
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            _PattenFormatForXml.iMax_Y.Add(Convert.ToInt32(xnList.Item(count).InnerText));
                        }
                        break;
                    case CommonExt.PanelTestPatternXML.StartX:
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        // Coordinates are gathered like the integer fields above but parsed as
                        // doubles. A text that isn't a number throws and aborts the whole read
                        // rather than returning an empty format.
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            // The text is parsed as a double, so a fractional coordinate such as
                            // "12.5" reads back as written.
                            _PattenFormatForXml.StartX.Add(Convert.ToDouble(xnList.Item(count).InnerText));
                        }
                        break;
                    case CommonExt.PanelTestPatternXML.StartY:
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            // StartY pairs with StartX by index: entry i of each list comes from
                            // the i-th matching element in document order.
                            _PattenFormatForXml.StartY.Add(Convert.ToDouble(xnList.Item(count).InnerText));
                        }
                        break;
                    case CommonExt.PanelTestPatternXML.EndX:
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        // One point element missing its EndX leaves this count one short of
                        // DrawCount, and the method returns a fresh Pattern_Format.
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            _PattenFormatForXml.EndX.Add(Convert.ToDouble(xnList.Item(count).InnerText));
                        }
                        break;
                    case CommonExt.PanelTestPatternXML.EndY:
                        sSelectString = "//Patten//" + (_PattenFormatForXml.PatternStyle == Pattern_Style.Dot ? "PattenDot" : "PattenLine");
                        xnList = XmlDoc.SelectNodes(sSelectString + "//" + value.ToString());
                        if (xnList.Count != iCount)
                        {
                            return new CommonExt.Pattern_Format();
                        }
                        for (int count = 0; count < iCount; count++)
                        {
                            _PattenFormatForXml.EndY.Add(Convert.ToDouble(xnList.Item(count).InnerText));
                        }
                        break;
                    default:
                        break;
                }
            }
            // Reaching here means every list case that ran matched DrawCount. A file with
            // DrawCount 0 and no point elements returns empty lists with the flags as read.
            return _PattenFormatForXml;
        }

        /// <summary>
        /// 將Panel Test Pattern存成 Pattern_Format
        /// </summary>
        /// <param name="pattenFormatForXml">存取要儲存的資料完整資料</param>
        public bool SaveXmlForPattern(CommonExt.Pattern_Format pattenFormatForXml)
        {
            // A new document is built from scratch rather than editing the old file, so any
            // element this writer doesn't emit is gone after the save.
            System.Xml.XmlDocument xDoc;
            xDoc = new System.Xml.XmlDocument();
            //Set the new version and encoding;
            System.Xml.XmlDeclaration xDeclaration = xDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            //Append the xmlDeclaration to the beginning of the xml file;
            xDoc.AppendChild(xDeclaration);
            // The root name and child names mirror the XPath used by ReadAllPatternXMLData,
            // including its spelling of Patten, so the saved file can be read back.
            System.Xml.XmlElement Root = xDoc.CreateElement("Patten");
            xDoc.AppendChild(Root);

            System.Xml.XmlElement Element;

            // TestItem is always written as NonBorder, and no case in ReadAllPatternXMLData reads
            // it.
            Element = xDoc.CreateElement("TestItem");
            Element.InnerText = "NonBorder";
            Root.AppendChild(Element);
            Element = xDoc.CreateElement("PattenFormat");
            Element.InnerText = pattenFormatForXml.PatternStyle.ToString();
            Root.AppendChild(Element);
            Element = xDoc.CreateElement("DrawCount");
            // DrawCount comes from iNumber.Count, so iNumber sets the item count. The other six
            // lists need at least that many entries or the indexing below throws
            // ArgumentOutOfRangeException, and entries beyond that count are not written.
            Element.InnerText = pattenFormatForXml.iNumber.Count.ToString();
            Root.AppendChild(Element);
            Element = xDoc.CreateElement("ContinuouslyDrawing");
            Element.InnerText = pattenFormatForXml.isContinuouslyDrawing.ToString();
            Root.AppendChild(Element);
            Element = xDoc.CreateElement("DrawCircle");
            Element.InnerText = pattenFormatForXml.isDrawingCircle.ToString();
            Root.AppendChild(Element);
            // One point element is written per index. With Dot style and three numbers the root
            // gets three PattenDot children, each holding that index's nine fields.
            for (int count = 0; count < pattenFormatForXml.iNumber.Count; count++)
            {
                if (pattenFormatForXml.PatternStyle == Pattern_Style.Dot)
                {
                    Element = xDoc.CreateElement("PattenDot");
                    Root.AppendChild(Element);
                }
                else
                {
                    Element = xDoc.CreateElement("PattenLine");
                    Root.AppendChild(Element);
                }

                // Element still refers to the point element just appended, so the children below
                // go under it and not under the root.
                System.Xml.XmlElement ChildNode;
                ChildNode = xDoc.CreateElement("Number");
                ChildNode.InnerText = pattenFormatForXml.iNumber[count].ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("Max_X");
                ChildNode.InnerText = pattenFormatForXml.iMax_X[count].ToString();
                Element.AppendChild(ChildNode);

                // Min_X is always written as 0 whatever the input holds, and Min_Y below is
                // handled the same way.
                ChildNode = xDoc.CreateElement("Min_X");
                ChildNode.InnerText = 0.ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("Max_Y");
                ChildNode.InnerText = pattenFormatForXml.iMax_Y[count].ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("Min_Y");
                ChildNode.InnerText = 0.ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("StartX");
                // Whole-number doubles print without a decimal point (12 rather than 12.0).
                ChildNode.InnerText = pattenFormatForXml.StartX[count].ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("StartY");
                ChildNode.InnerText = pattenFormatForXml.StartY[count].ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("EndX");
                ChildNode.InnerText = pattenFormatForXml.EndX[count].ToString();
                Element.AppendChild(ChildNode);

                ChildNode = xDoc.CreateElement("EndY");
                ChildNode.InnerText = pattenFormatForXml.EndY[count].ToString();
                Element.AppendChild(ChildNode);
            }
            // Save overwrites the file at sURL. An exception there propagates before the return,
            // so true only means the save completed.
            xDoc.Save(pattenFormatForXml.sURL);

            return true;
        }

        /// <summary>
        /// 讀取存在於本機上的XML資料
        /// </summary>
        /// <param name="sURLPath">檔案路徑+檔名</param>
        /// <returns>
        /// Setting_Format: Setting.xml的存取格式
        /// </returns>
        public CommonExt.Setting_Format LoadSetting(string sURLPath)
        {
            // Defaults are assigned before Load. An element the file does not hold is skipped, so
            // its member keeps the default.
            CommonExt.Setting_Format SettingInformation = new CommonExt.Setting_Format();
            // Same null resolver as the pattern reader, so Load does not fetch external resources
            // named in the file.
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            XmlDoc.XmlResolver = null;
            // MachineSelectedIndex defaults to -1, unlike the zero, false or empty defaults of the
            // other members set here, so a file without that element leaves it at -1.
            SettingInformation.iMachineSelectedIndex = -1;
            SettingInformation.iColumns = 0;
            SettingInformation.iRows = 0;
            SettingInformation.iXRes = 0;
            SettingInformation.iYRes = 0;
            SettingInformation.dWidth = 0;
            SettingInformation.dHeight = 0;
            SettingInformation.dBorderWidth = 0;
            SettingInformation.dBorderHeight = 0;
            SettingInformation.sPattern_URL = string.Empty;
            // The source path is stored in sSetting_URL, which SaveSetting uses as its target, so
            // saving a loaded setting writes back to the same file.
            SettingInformation.sSetting_URL = sURLPath;
            SettingInformation.dEdgeLimit = 0;
            SettingInformation.dCenterLimit = 0;
            SettingInformation.iJudgementSelectedIndex = 0;
            SettingInformation.dHoldingTime = 0.0;
            SettingInformation.isIDEALMAPPING = false;
            SettingInformation.iLCM_SCALE_X_Default = 0;
            SettingInformation.iLCM_SCALE_Y_Default = 0;
            SettingInformation.iLCM_SCALE_X = 0;
            SettingInformation.iLCM_SCALE_Y = 0;
            SettingInformation.iOFFSET_X = 0;
            SettingInformation.iOFFSET_Y = 0;
            SettingInformation.isSaveRawData = false;
            SettingInformation.isCalculateScale = false;
            SettingInformation.NewSunUp_Indentation = false;
            SettingInformation.dStDevP_StartIndex = 0;
            SettingInformation.GenBriveriaReport = false;
            SettingInformation.PassRateByID = false;
            // Defaults are set before Load. If Load throws, the caller gets the exception and no
            // partly filled setting.
            XmlDoc.Load(sURLPath);

            XmlNodeList xnList;
            XmlNode xnCurrent;

            foreach (CommonExt.SettingXML value in ThirdPartyTools.EnumTool.EnumToList<CommonExt.SettingXML>())
            {
                // Each member is selected by the enum value's name at any depth under Setting, and
                // only the first match is used; a second element with the same name is ignored.
                xnList = XmlDoc.SelectNodes(String.Format("//Setting//{0}", value.ToString()));
                xnCurrent = xnList.Item(0);
                // A missing element skips the switch. A present element with empty or unparsable
                // text reaches Convert below and throws, ending the load.
                if (xnCurrent == null)
                    continue;

                switch (value)
                {
                    case SettingXML.MachineSelectedIndex:
                        SettingInformation.iMachineSelectedIndex = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.Columns:
                        // Integer fields use Convert.ToInt32, so 3.0 in Columns throws
                        // FormatException, while Width accepts the same text.
                        SettingInformation.iColumns = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.Rows:
                        SettingInformation.iRows = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.XRes:
                        SettingInformation.iXRes = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.YRes:
                        SettingInformation.iYRes = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.Width:
                        SettingInformation.dWidth = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.Height:
                        SettingInformation.dHeight = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.BorderWidth:
                        SettingInformation.dBorderWidth = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.BorderHeight:
                        SettingInformation.dBorderHeight = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.Patten_URL:
                        // The path text is taken as is, with no check that the file exists.
                        SettingInformation.sPattern_URL = xnCurrent.InnerText;
                        break;
                    case SettingXML.EdgeLimit:
                        SettingInformation.dEdgeLimit = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.CenterLimit:
                        SettingInformation.dCenterLimit = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.JudgementSelectedIndex:
                        SettingInformation.iJudgementSelectedIndex = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.IDEALMAPPING:
                        // Convert.ToBoolean accepts True or False in any letter case, which covers
                        // the bool.ToString output SaveSetting writes.
                        SettingInformation.isIDEALMAPPING = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_SCALE_X_Default:
                        SettingInformation.iLCM_SCALE_X_Default = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_SCALE_Y_Default:
                        SettingInformation.iLCM_SCALE_Y_Default = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_SCALE_X:
                        SettingInformation.iLCM_SCALE_X = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_SCALE_Y:
                        SettingInformation.iLCM_SCALE_Y = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_LCD_AA_X:
                        // The AA sizes get no default above, so a file without these elements
                        // leaves the values Setting_Format starts with.
                        SettingInformation.iLCM_LCD_AA_X = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_LCD_AA_Y:
                        SettingInformation.iLCM_LCD_AA_Y = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_TP_AA_X:
                        SettingInformation.iLCM_TP_AA_X = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.LCM_TP_AA_Y:
                        SettingInformation.iLCM_TP_AA_Y = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.OFFSET_X:
                        SettingInformation.iOFFSET_X = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.OFFSET_Y:
                        SettingInformation.iOFFSET_Y = Convert.ToInt32(xnCurrent.InnerText);
                        break;
                    case SettingXML.HoldingTime:
                        SettingInformation.dHoldingTime = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.SaveRawData:
                        SettingInformation.isSaveRawData = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case SettingXML.isCalculateScale:
                        SettingInformation.isCalculateScale = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case SettingXML.LeftTopX:
                        // The four corner coordinates also have no default set above and keep
                        // their initial values when absent.
                        SettingInformation.dLeftTopX = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.LeftTopY:
                        SettingInformation.dLeftTopY = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.LeftDownX:
                        SettingInformation.dLeftDownX = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.LeftDownY:
                        SettingInformation.dLeftDownY = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.RightTopX:
                        SettingInformation.dRightTopX = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.RightTopY:
                        SettingInformation.dRightTopY = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.RightDownX:
                        SettingInformation.dRightDownX = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.RightDownY:
                        SettingInformation.dRightDownY = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.CappedPoint:
                        // The XML name CappedPoint fills NewSunUp_Indentation; SaveSetting uses
                        // the same pairing, so the two stay in step.
                        SettingInformation.NewSunUp_Indentation = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case SettingXML.StDevP_StartIndex:
                        SettingInformation.dStDevP_StartIndex = Convert.ToDouble(xnCurrent.InnerText);
                        break;
                    case SettingXML.GenBriveriaReport:
                        SettingInformation.GenBriveriaReport = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    case SettingXML.PassRateByID:
                        SettingInformation.PassRateByID = Convert.ToBoolean(xnCurrent.InnerText);
                        break;
                    default:
                        break;
                }
            }
            return SettingInformation;
        }

        /// <summary>
        /// 將設定參數存檔至XML
        /// </summary>
        /// <param name="settingFormat">設定參數</param>
        public bool SaveSetting(CommonExt.Setting_Format settingFormat)
        {
            // The document starts empty, so the saved file holds one element per SettingXML value
            // and nothing else from the old file.
            System.Xml.XmlDocument xDoc;
            xDoc = new System.Xml.XmlDocument();
            //Set the new version and encoding;
            System.Xml.XmlDeclaration xDeclaration = xDoc.CreateXmlDeclaration("1.0", "UTF-8", "");
            //Append the xmlDeclaration to the beginning of the xml file;
            xDoc.AppendChild(xDeclaration);
            System.Xml.XmlElement Root = xDoc.CreateElement("Setting");
            xDoc.AppendChild(Root);
            System.Xml.XmlElement Element;
            foreach (CommonExt.SettingXML value in ThirdPartyTools.EnumTool.EnumToList<CommonExt.SettingXML>())
            {
                // Element names come from value.ToString(), the same text LoadSetting selects, so
                // each saved element is found again on load. An enum value with no case below
                // still gets an element with empty text.
                Element = xDoc.CreateElement(value.ToString());
                switch (value)
                {
                    case SettingXML.MachineSelectedIndex:
                        // Numbers are written with ToString() and read back with Convert, and both
                        // use the current culture, so a file round-trips when written and read
                        // under the same culture.
                        Element.InnerText = settingFormat.iMachineSelectedIndex.ToString();
                        break;
                    case SettingXML.Columns:
                        Element.InnerText = settingFormat.iColumns.ToString();
                        break;
                    case SettingXML.Rows:
                        Element.InnerText = settingFormat.iRows.ToString();
                        break;
                    case SettingXML.XRes:
                        Element.InnerText = settingFormat.iXRes.ToString();
                        break;
                    case SettingXML.YRes:
                        Element.InnerText = settingFormat.iYRes.ToString();
                        break;
                    case SettingXML.Width:
                        Element.InnerText = settingFormat.dWidth.ToString();
                        break;
                    case SettingXML.Height:
                        Element.InnerText = settingFormat.dHeight.ToString();
                        break;
                    case SettingXML.BorderWidth:
                        Element.InnerText = settingFormat.dBorderWidth.ToString();
                        break;
                    case SettingXML.BorderHeight:
                        Element.InnerText = settingFormat.dBorderHeight.ToString();
                        break;
                    case SettingXML.Patten_URL:
                        Element.InnerText = settingFormat.sPattern_URL;
                        break;
                    case SettingXML.EdgeLimit:
                        Element.InnerText = settingFormat.dEdgeLimit.ToString();
                        break;
                    case SettingXML.CenterLimit:
                        Element.InnerText = settingFormat.dCenterLimit.ToString();
                        break;
                    case SettingXML.JudgementSelectedIndex:
                        Element.InnerText = settingFormat.iJudgementSelectedIndex.ToString();
                        break;
                    case SettingXML.IDEALMAPPING:
                        Element.InnerText = settingFormat.isIDEALMAPPING.ToString();
                        break;
                    case SettingXML.LCM_SCALE_X_Default:
                        Element.InnerText = settingFormat.iLCM_SCALE_X_Default.ToString();
                        break;
                    case SettingXML.LCM_SCALE_Y_Default:
                        Element.InnerText = settingFormat.iLCM_SCALE_Y_Default.ToString();
                        break;
                    case SettingXML.LCM_SCALE_X:
                        Element.InnerText = settingFormat.iLCM_SCALE_X.ToString();
                        break;
                    case SettingXML.LCM_SCALE_Y:
                        Element.InnerText = settingFormat.iLCM_SCALE_Y.ToString();
                        break;
                    case SettingXML.LCM_LCD_AA_X:
                        Element.InnerText = settingFormat.iLCM_LCD_AA_X.ToString();
                        break;
                    case SettingXML.LCM_LCD_AA_Y:
                        Element.InnerText = settingFormat.iLCM_LCD_AA_Y.ToString();
                        break;
                    case SettingXML.LCM_TP_AA_X:
                        Element.InnerText = settingFormat.iLCM_TP_AA_X.ToString();
                        break;
                    case SettingXML.LCM_TP_AA_Y:
                        Element.InnerText = settingFormat.iLCM_TP_AA_Y.ToString();
                        break;
                    case SettingXML.OFFSET_X:
                        Element.InnerText = settingFormat.iOFFSET_X.ToString();
                        break;
                    case SettingXML.OFFSET_Y:
                        Element.InnerText = settingFormat.iOFFSET_Y.ToString();
                        break;
                    case SettingXML.HoldingTime:
                        Element.InnerText = settingFormat.dHoldingTime.ToString();
                        break;
                    case SettingXML.SaveRawData:
                        Element.InnerText = settingFormat.isSaveRawData.ToString();
                        break;
                    case SettingXML.isCalculateScale:
                        Element.InnerText = settingFormat.isCalculateScale.ToString();
                        break;
                    case SettingXML.LeftTopX:
                        Element.InnerText = settingFormat.dLeftTopX.ToString();
                        break;
                    case SettingXML.LeftTopY:
                        Element.InnerText = settingFormat.dLeftTopY.ToString();
                        break;
                    case SettingXML.LeftDownX:
                        Element.InnerText = settingFormat.dLeftDownX.ToString();
                        break;
                    case SettingXML.LeftDownY:
                        Element.InnerText = settingFormat.dLeftDownY.ToString();
                        break;
                    case SettingXML.RightTopX:
                        Element.InnerText = settingFormat.dRightTopX.ToString();
                        break;
                    case SettingXML.RightTopY:
                        Element.InnerText = settingFormat.dRightTopY.ToString();
                        break;
                    case SettingXML.RightDownX:
                        Element.InnerText = settingFormat.dRightDownX.ToString();
                        break;
                    case SettingXML.RightDownY:
                        Element.InnerText = settingFormat.dRightDownY.ToString();
                        break;
                    case SettingXML.CappedPoint:
                        Element.InnerText = settingFormat.NewSunUp_Indentation.ToString();
                        break;
                    case SettingXML.StDevP_StartIndex:
                        Element.InnerText = settingFormat.dStDevP_StartIndex.ToString();
                        break;
                    case SettingXML.GenBriveriaReport:
                        Element.InnerText = settingFormat.GenBriveriaReport.ToString();
                        break;
                    case SettingXML.PassRateByID:
                        Element.InnerText = settingFormat.PassRateByID.ToString();
                        break;
                    default:
                        break;
                }
                // Elements are appended in enum order. LoadSetting searches by name, so it doesn't
                // depend on that order.
                Root.AppendChild(Element);
            }
            // The target is sSetting_URL, and the true return is reached only after Save completes
            // without throwing.
            xDoc.Save(settingFormat.sSetting_URL);
            return true;
        }
        #endregion

        #region  Internal Function
        /// <summary>
        /// 計算兩點形成的線段方程式
        /// </summary>
        /// <param name="p1">座標點1</param>
        /// <param name="p2">座標點2</param>
        /// <returns></returns>
        private LineEquation GetLineEquation(ThirdPartyTools.PointD p1, ThirdPartyTools.PointD p2)
        {
            // Returns the line y = k·x + b through both points: k is rise over run, and b solves
            // the equation at p1. For (1,2) and (3,6), k = 4/2 = 2 and b = 2 − 2·1 = 0.
            LineEquation LE = new LineEquation();
            LE.k = (p2.Y - p1.Y) / (p2.X - p1.X);
            LE.b = p1.Y - LE.k * p1.X;
            return LE;
        }
        /// <summary>
        /// 計算兩點形成的線段方程式
        /// </summary>
        /// <param name="p1">座標點1</param>
        /// <param name="p2">座標點2</param>
        /// <returns></returns>
        private LineEquation GetLineEquation(Point p1, Point p2)
        {
            LineEquation LE = new LineEquation();
            // The cast to double keeps the fraction: for (0,0) and (2,1), integer division would
            // give slope 0, and this gives 0.5 with b = 0. Equal X values give an infinite or NaN
            // slope instead of a DivideByZeroException, because the division is done in double.
            LE.k = (p2.Y - p1.Y) / (double)(p2.X - p1.X);
            LE.b = p1.Y - (LE.k * p1.X);
            return LE;
        }
        /// <summary>
        /// 計算兩點形成的線段方程式
        /// </summary>
        /// <param name="p1">座標點1</param>
        /// <param name="p2">座標點2</param>
        /// <returns></returns>
        private LineEquation GetLineEquation(PointF p1, PointF p2)
        {
            LineEquation LE = new LineEquation();
            // The float difference is widened to double before dividing, so k is computed in
            // double, and the intercept follows the same y = k·x + b rule.
            LE.k = (double)(p2.Y - p1.Y) / (p2.X - p1.X);
            LE.b = p1.Y - LE.k * p1.X;
            return LE;
        }
        /// <summary>
        /// 單位：圖素轉輸入長度(銦)
        /// </summary>
        /// <param name="p">座標</param>
        /// <returns></returns>
        private ThirdPartyTools.PointD PixeltoMillimeter(ThirdPartyTools.PointD p)
        {
            // Maps a pixel index to a physical length: pixel 0 goes to 0 and pixel Res−1 to the
            // full panel size, so the step is size/(Res−1). With dPanelWidth 100 and dICResX 201,
            // pixel 50 gives 50 × 0.5 = 25. Results are rounded to three decimals, and an exact
            // midpoint goes to the even neighbour.
            double dx = Math.Round(p.X * (dPanelWidth / (dICResX - 1)), 3, MidpointRounding.ToEven);
            double dy = Math.Round(p.Y * (dPanelHeight / (dICResY - 1)), 3, MidpointRounding.ToEven);
            return new ThirdPartyTools.PointD(dx, dy);
        }
        /// <summary>
        /// 單位：圖素轉輸入長度(銦)
        /// </summary>
        /// <param name="p">座標</param>
        /// <param name="dPW">Panel寬</param>
        /// <param name="dPH">Panel高</param>
        /// <param name="dResX">IC X Resolution</param>
        /// <param name="dResY">IC Y Resolution</param>
        /// <returns></returns>
        private ThirdPartyTools.PointD PixeltoMillimeter(ThirdPartyTools.PointD p, double dPanelWidth, double dPanelHeight, double dResX, double dResY)
        {
            // The parameters dPanelWidth and dPanelHeight hide the fields of the same names that
            // the other overload reads; the scaling and rounding are otherwise the same. A
            // resolution of 1 makes the divisor 0 and the scale factor infinite.
            double dx = Math.Round(p.X * (dPanelWidth / (dResX - 1)), 3, MidpointRounding.ToEven);
            double dy = Math.Round(p.Y * (dPanelHeight / (dResY - 1)), 3, MidpointRounding.ToEven);
            return new ThirdPartyTools.PointD(dx, dy);
        }
        /// <summary>
        /// 計算點到線的距離
        /// </summary>
        /// <param name="p">判斷點</param>
        /// <param name="line">判斷點到線的距離</param>
        /// <returns></returns>
        private double DotToLineDistance(ThirdPartyTools.PointD p, LineEquation line)
        {
            // Writes the line as k·x − y + b = 0 and divides |k·x − y + b| by √(k² + 1); the
            // Pow(-1, 2) term is the squared y coefficient. For line y = x (k 1, b 0) and point
            // (0, 2): |0 − 2| / √2 ≈ 1.414. An infinite k from a vertical line leads to NaN.
            return ((Math.Abs((line.k * p.X) - (1 * p.Y) + line.b))
                  / (Math.Sqrt(Math.Pow(line.k, 2) + Math.Pow(-1, 2))));
        }
        /// <summary>
        /// 計算點到之間的距離
        /// </summary>
        /// <param name="p1">座標點1</param>
        /// <param name="p2">座標點2</param>
        /// <returns></returns>
        private double DotToDotDistance(ThirdPartyTools.PointD p1, ThirdPartyTools.PointD p2)
        {
            // Euclidean distance: for (0,0) and (3,4) it returns 5. Point order doesn't matter,
            // because the differences are squared.
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }
        /// <summary>
        /// 計算標準差:假設有N個資料，每個資料的值X(尹)，出現次數f(尹)，平均值=mean，則
        /// 標準差=根號{[Σ(X(尹)-平均數)^2]/N}
        /// </summary>
        /// <param name="lsInput"></param>
        /// <returns></returns>
        private double CalculateStdDevP(List<double> lsInput)
        {
            // -1 marks an empty list, since a real standard deviation is never negative, so
            // callers must test for it rather than use it as a value.
            double dResult = -1;
            double dSum;
            if (lsInput.Count > 0)
            {
                // Divides by the count N, not N−1, which gives the population deviation. For
                // {2,4,4,4,5,5,7,9}: the mean is 5, the squared deviations sum to 32, 32/8 = 4,
                // and the result is 2.
                double avg = lsInput.Average();
                dSum = lsInput.Sum(d => Math.Pow(d - avg, 2));
                dResult = Math.Sqrt(dSum / lsInput.Count());
            }
            return dResult;
        }
        #endregion
    }
    #endregion
}
