/*
 * Polls a WMI management object on a timer and records two status flags read from it. The
 * constructor looks up the management instance name once and wires the timer's Elapsed event, and
 * StartMonitor then sets the interval from DrPowerRecordDataAccess and starts the timer. On each
 * tick GetPowerStatus invokes the device_status method for a fixed device id and decodes the
 * returned control word into a DrPowerInfo. CheckPowerStatusAndNotify then stores both flags and
 * logs them. StopMonitor halts polling, and the finalizer disposes the timer.
 */
using System;
using System.Management;
using System.Threading;
using System.Timers;
using DrPowerCommonLib;
using System.Diagnostics;

namespace PelraRo
{
    public class PowerStatusMonitor
    {
        #region Member
        /// <summary>
        /// Created once in the constructor with the default AutoReset, so after Start it raises
        /// Elapsed repeatedly on thread-pool threads until StopMonitor is called.
        /// </summary>
        private System.Timers.Timer m_tMonitor { get; set; }
        /// <summary>
        /// Passed as the device_id argument of every device_status call.
        /// </summary>
        private const UInt32 BRIVERIA_DEVICEID = 0xC0008000;
        /// <summary>
        /// Resolved only in the constructor and read on every tick to build the WMI object path.
        /// </summary>
        public string BriveriaManagementInstance { get; set; }
        #endregion Member

        #region Constructor
        public PowerStatusMonitor()
        {
            // Holds an empty string when the WMI query throws or returns no rows, and nothing
            // later retries the lookup.
            this.BriveriaManagementInstance = GetBriveriaManagementInstanceName();
            if (m_tMonitor == null)
            {
                m_tMonitor = new System.Timers.Timer();
                m_tMonitor.Elapsed += new ElapsedEventHandler(m_tMonitor_Elapsed);
            }
        }

        #endregion Constructor

        #region Function

        void m_tMonitor_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckPowerStatusAndNotify();
        }

        private void CheckPowerStatusAndNotify()
        {
            // GetPowerStatus returns both flags false when the WMI call throws a
            // ManagementException, and those values are still written below.
            DrPowerInfo drPowerInfo = GetPowerStatus();
            DrPowerRecordDataAccess.SetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.DrPowerSwitchOn, drPowerInfo.FunctionEnable);
            DrPowerRecordDataAccess.SetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.LowVoltageDetected, drPowerInfo.LowVoltageDetected);
            DrPowerCommonLib.DebugTool.WriteLine(String.Format("Dr. Power Info , Switch On : {0} ; Low Voltage Detected : {1}",
                drPowerInfo.FunctionEnable.ToString(), drPowerInfo.LowVoltageDetected.ToString()));
        }

        private string GetBriveriaManagementInstanceName()
        {
            String strBriveriaManagementInstanceName = String.Empty;
            ManagementObjectSearcher searcher;
            try
            {
                searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM BRIVERIAManagement");
                // When several instances are returned, the loop keeps the name of the last one.
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    strBriveriaManagementInstanceName = Convert.ToString(queryObj["InstanceName"]);
                }
                return strBriveriaManagementInstanceName;
            }
            catch (Exception ex)
            {
                DrPowerCommonLib.DebugTool.WriteLine(ex.ToString());
                return String.Empty;
            }
        }

        private DrPowerInfo GetPowerStatus()
        {
            DrPowerInfo drPowerInfo = new DrPowerInfo();
            drPowerInfo.FunctionEnable = false;
            drPowerInfo.LowVoltageDetected = false;

            try
            {
                // The instance name goes inside single quotes as the key of the BRIVERIAManagement
                // object path.
                string strInstanceName = String.Format("BRIVERIAManagement.InstanceName='{0}'", BriveriaManagementInstance);
                ManagementObject briveriaManagement;
                ManagementBaseObject briveriaManagementInvokeParameterOut;
                ManagementBaseObject briveriaManagementInvokeParameterIn;
                UInt32 ctrlValue;

                briveriaManagement = new ManagementObject("root\\WMI", strInstanceName, null);
                briveriaManagementInvokeParameterIn = briveriaManagement.GetMethodParameters("device_status");
                briveriaManagementInvokeParameterIn["device_id"] = BRIVERIA_DEVICEID;
                briveriaManagementInvokeParameterOut = briveriaManagement.InvokeMethod("device_status", briveriaManagementInvokeParameterIn, null);
                // The out parameter is converted to an unsigned word whose low two bits are
                // decoded below.
                ctrlValue = Convert.ToUInt32(briveriaManagementInvokeParameterOut["ctrl_param"]);
                briveriaManagementInvokeParameterOut.Dispose();
                briveriaManagementInvokeParameterIn.Dispose();
                briveriaManagement.Dispose();
                Trace.WriteLine("Out parameters Value: " + ctrlValue);
                // Bit 0 gives FunctionEnable and bit 1 gives LowVoltageDetected, so for ctrlValue
                // 3 both are true, for 2 only LowVoltageDetected is true, and higher bits are
                // ignored.
                drPowerInfo.FunctionEnable = (ctrlValue & 0x1) > 0x0;
                drPowerInfo.LowVoltageDetected = (ctrlValue & 0x2) > 0x0;

                return drPowerInfo;
            }
            catch (ManagementException mex)
            {
                // Only ManagementException is caught here, and the defaults set above make the
                // result read as switched off with no low voltage.
                DrPowerCommonLib.DebugTool.WriteLine(mex.ToString());
                return drPowerInfo;
            }

        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// Function for Start Monitor
        /// </summary>
        public bool StartMonitor()
        {
            Trace.WriteLine("Dr. Power Monitor Service .... Start");
            try
            {
                // The method returns false only when the timer is null or an exception is thrown
                // while reading the interval or starting.
                if (m_tMonitor != null)
                {
                    // An already running timer is left untouched and the method still returns
                    // true, so the interval is re-read only when the timer starts from the stopped
                    // state.
                    if (!m_tMonitor.Enabled)
                    {
                        m_tMonitor.Interval = DrPowerRecordDataAccess.GetScanInterval();
                        DrPowerCommonLib.DebugTool.WriteLine("Dr. Power Scan Interval : " + m_tMonitor.Interval.ToString() + " ms ");
                        m_tMonitor.Start();
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return false;
            }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// Function for Stop Monitor
        /// </summary>
        public bool StopMonitor()
        {
            DrPowerCommonLib.DebugTool.WriteLine("Dr. Power Monitor Service .... Stop");
            try
            {
                if (m_tMonitor != null)
                {
                    // Stopping an already stopped timer counts as success and returns true.
                    if (m_tMonitor.Enabled)
                    {
                        m_tMonitor.Stop();
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrPowerCommonLib.DebugTool.WriteLine(ex.ToString());
                return false;
            }
        }

        #endregion

        /// ------------------------------------------------------------------
        /// <summary>
        /// PowerStatusMonitor Destructor 
        /// </summary>
        ~PowerStatusMonitor()
        {
            if (m_tMonitor != null)
            {
                // The timer is disposed from the finalizer, after which a full garbage collection
                // is requested.
                m_tMonitor.Dispose();
            }
            System.GC.Collect();

        }

    }
}
