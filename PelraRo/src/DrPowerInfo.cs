/*
 * Holds two status flags that PowerStatusMonitor decodes from the device status word.
 */
namespace PelraRo
{
    public class DrPowerInfo
    {
        public bool FunctionEnable
        {
            get;
            set;
        }

        public bool LowVoltageDetected
        {
            get;
            set;
        }
    }
}
