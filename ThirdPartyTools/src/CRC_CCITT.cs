using System;

namespace ThirdPartyTools
{
    /// <summary>
    /// CRC16 CCITT (reflected form, the low bit is shifted out first)
    /// </summary>
    public class CRC_CCITT
    {
        UInt32 m_Crc = 0;

        /// <summary>
        /// 初始化CRC
        /// </summary>
        public void Init()
        {
            m_Crc = 0;
        }

        /// <summary>
        /// 從StartAddr起算Length個byte更新CRC
        /// </summary>
        /// <param name="inArr"></param>
        /// <param name="StartAddr"></param>
        /// <param name="Length"></param>
        /// <param name="Seed">多項式 (0x8408 為 0x1021 的反轉)</param>
        public void Update_Range(byte[] inArr, UInt32 StartAddr, UInt32 Length, UInt32 Seed)
        {
            for (UInt32 i = StartAddr; i < StartAddr + Length; i++)
            {
                m_Crc ^= inArr[i];
                for (int bit = 0; bit < 8; bit++)
                    m_Crc = ((m_Crc & 1) != 0) ? ((m_Crc >> 1) ^ Seed) : (m_Crc >> 1);
            }
        }

        /// <summary>
        /// 從StartAddr到EndAddr(含)更新CRC
        /// </summary>
        /// <param name="inArr"></param>
        /// <param name="StartAddr"></param>
        /// <param name="EndAddr"></param>
        /// <param name="Seed"></param>
        public void Update_Addr(byte[] inArr, UInt32 StartAddr, UInt32 EndAddr, UInt32 Seed)
        {
            Update_Range(inArr, StartAddr, EndAddr - StartAddr + 1, Seed);
        }

        /// <summary>
        /// 取得CRC值
        /// </summary>
        /// <returns></returns>
        public UInt32 GetDigest()
        {
            return m_Crc & 0xFFFF;
        }
    }
}
