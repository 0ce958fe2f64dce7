/*
 * One-byte signal types, from Sine as 0 up to Pen as 3.
 */
namespace CommonExt
{
    /// <summary>
    /// 雜訊頻率量測的訊號類型 (Command.CMD.NoiseFrequency)
    /// </summary>
    public enum NoiseType : byte
    {
        Sine = 0,
        SwCap = 1,
        Self = 2,
        Pen = 3,
    }
}
