/*
 * Sensor-test modes; SensorTestMode defaults to Normal.
 */
namespace CommonExt
{
    /// <summary>
    /// 感測測試的模式
    /// </summary>
    public enum enSensorTest
    {
        Normal,
        Manual,
        HandShakeOnly,
    }
}
