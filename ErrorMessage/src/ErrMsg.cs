namespace ErrorMessage
{
    /// <summary>
    /// 錯誤碼
    /// </summary>
    public class ErrMsg
    {
        /// <summary>
        /// HID over I2C 裝置比對結果；0 表示讀不到 compatible ID
        /// </summary>
        public enum HID_ErrCodes
        {
            _CID_IDMatch = 1,
            _CID_NumberInvalid,
            _CID_VenNumberInvalid,
            IndexOutOfBoundary,
            InternalError_IINVALID_VALUE,
        }
    }
}
