/*
 * Loads every line of a text file into a dictionary keyed from 1 upward and into a list of those
 * lines, both returned by Report and lsReport.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace FuncMethodCmd.Tools.ProcessorTools
{
    public class Script_Processor
    {
        private Dictionary<int, string> _Diclog = new Dictionary<int, string>(); //讀取CSV於Dictionary
        private List<string> _lslog = new List<string>();
        public Script_Processor(string CSV)
        {
            _Diclog.Clear();

            // FileShare.ReadWrite allows opening a file that another process is still writing to.
            Stream stream = File.Open(CSV, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (StreamReader sr = new StreamReader(stream))
            {
                string log = "";
                int i = 0;
                while ((log = sr.ReadLine()) != null)
                {
                    _Diclog.Add(++i, log);
                }
            }
            _lslog = _Diclog.Values.ToList();
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes made by a caller alter this object's
        /// data.
        /// </summary>
        public Dictionary<int, string> Report
        {
            get
            {
                return _Diclog;
            }
        }

        public List<string> lsReport
        {
            get
            {
                return _lslog;
            }
        }

    }
}
