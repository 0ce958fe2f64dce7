/*
 * Collects the EDID of each display by scanning every connector directory under the Linux DRM
 * sysfs tree and appending each readable edid file to the caller's list. If the tree is absent,
 * the list is left unchanged.
 */
using System.Collections.Generic;
using System.IO;

namespace FuncMethodCmd
{
    /// <summary>
    /// 主機的命令
    /// </summary>
    public class Method_CMD
    {
        /// <summary>
        /// 使用中顯示器的 EDID (每台一個，由 DRM 的 connector 讀取)
        /// </summary>
        /// <param name="lsEDID"></param>
        public void Get_UsingMonitorEDID(ref List<byte[]> lsEDID)
        {
            if (!Directory.Exists("/sys/class/drm"))
                return;
            foreach (string strConnector in Directory.GetDirectories("/sys/class/drm"))
            {
                string strEDID = Path.Combine(strConnector, "edid");
                byte[] edid = File.Exists(strEDID) ? File.ReadAllBytes(strEDID) : new byte[0];
                // 128 bytes is one EDID base block. A missing file becomes an empty array, so it
                // is skipped just like a short file.
                if (edid.Length >= 128)
                    lsEDID.Add(edid);
            }
        }
    }
}
