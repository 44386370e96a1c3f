/*
 * Reads and writes on/off flags, a version string and a scan interval stored as values under one
 * HKEY_LOCAL_MACHINE key. Flags are stored as the strings "True" or "False" and parsed back with
 * Convert.ToBoolean. The flag methods use the 32-bit registry view. Every public static method
 * catches its own exceptions, traces them and returns a fallback value, so a missing key or an
 * unreadable value never reaches the caller as an exception.
 */
using System;
using System.Diagnostics;

using Microsoft.Win32;

namespace DrPowerCommonLib
{
    public class DrPowerRecordDataAccess
    {
        const string KEY_DR_POWER_SERVICE = @"SOFTWARE\BRIVERIA\Dr. Power\";
        const string VALUE_DR_POWER_SWITCH_FLAG = "DrPowerSwitchOn";
        const string VALUE_DR_POWER_LOW_VOLTAGE_FLAG = "LowVoltageDetected";
        const string VALUE_DR_POWER_DEBUG = "Debug";
        const string VALUE_DR_POWER_ENABLE_NOTIFY = "EnableNotify";
        const string VALUE_DR_POWER_VERSION = "Version";
        const string VALUE_DR_POWER_SCANINTERVAL = "ScanInterval";

        /// <summary>
        /// Tags for the stored records; only the first four map to registry values.
        /// </summary>
        public enum RecordType : byte
        {
            DrPowerSwitchOn = 0,
            LowVoltageDetected = 1,
            DebugFlag = 2,
            EnableNotifyFlag = 3,
            ProcessList = 4
        }

        public DrPowerRecordDataAccess()
        {
        }

        /// <summary>
        /// Returns true once the key is opened for writing and closed; if the key does not exist,
        /// OpenSubKey returns null, the SetValue call throws, and the method returns false.
        /// </summary>
        public static bool SetDrPowerRecordData(RecordType DataType, bool FlagValue)
        {
            RegistryKey rk;
            bool results;

            try
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(KEY_DR_POWER_SERVICE, true);
                switch (DataType)
                {
                    case RecordType.DrPowerSwitchOn: 
                        // bool.ToString stores "True" or "False", the form that Convert.ToBoolean
                        // reads back.
                        rk.SetValue(VALUE_DR_POWER_SWITCH_FLAG, FlagValue.ToString(), RegistryValueKind.String);
                        break;

                    case RecordType.LowVoltageDetected:
                        rk.SetValue(VALUE_DR_POWER_LOW_VOLTAGE_FLAG, FlagValue.ToString(), RegistryValueKind.String);
                        break;

                    case RecordType.DebugFlag:
                        rk.SetValue(VALUE_DR_POWER_DEBUG, FlagValue.ToString(), RegistryValueKind.String);
                        break;

                    case RecordType.EnableNotifyFlag:
                        rk.SetValue(VALUE_DR_POWER_ENABLE_NOTIFY, FlagValue.ToString(), RegistryValueKind.String);
                        break;
                }
                rk.Close();
                results = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                results = false;
            }

            return results;
        }

        /// <summary>
        /// Returns false when the key is missing, when the value is absent (Convert.ToBoolean(null)
        /// is false), or when its text is not a boolean, because the FormatException lands in the
        /// catch.
        /// </summary>
        public static bool GetDrPowerRecordData(RecordType DataType)
        {
            RegistryKey rk;
            bool results;

            try
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(KEY_DR_POWER_SERVICE, false);
                switch (DataType)
                {
                    case RecordType.DrPowerSwitchOn:
                        results = Convert.ToBoolean(rk.GetValue(VALUE_DR_POWER_SWITCH_FLAG));
                        break;

                    case RecordType.LowVoltageDetected:
                        results = Convert.ToBoolean(rk.GetValue(VALUE_DR_POWER_LOW_VOLTAGE_FLAG));
                        break;

                    case RecordType.DebugFlag:
                        results = Convert.ToBoolean(rk.GetValue(VALUE_DR_POWER_DEBUG));
                        break;

                    case RecordType.EnableNotifyFlag:
                        results = Convert.ToBoolean(rk.GetValue(VALUE_DR_POWER_ENABLE_NOTIFY));
                        break;

                    // ProcessList has no registry value, so it is reported as true without a read;
                    // the setter likewise writes nothing for it but still returns true.
                    default:
                        results = true;
                        break;
                }
                rk.Close();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                results = false;
            }

            return results;
        }

        /// <summary>
        /// DebugTool calls this at most once per ten seconds; it uses the same parsing and false
        /// fallback as the DebugFlag case of GetDrPowerRecordData.
        /// </summary>
        public static bool GetDrPowerDebugFlag()
        {
            try
            {
                // Reads the Registry32 view, where SetDrPowerRecordData writes the flag.
                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(KEY_DR_POWER_SERVICE, false);
                bool value = Convert.ToBoolean(rk.GetValue(VALUE_DR_POWER_DEBUG));
                rk.Close();
                return value;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return false;
            }
        }

        public static string GetDrPowerVersion()
        {
            try
            {
                // Opens the key in the process's default registry view, not the Registry32 view
                // that the flag methods use.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(KEY_DR_POWER_SERVICE, false);
                string value = Convert.ToString(rk.GetValue(VALUE_DR_POWER_VERSION)).Trim();
                rk.Close();
                // Convert.ToString(null) gives an empty string, so a missing or blank value falls
                // back to the default version.
                if (value == string.Empty)
                    value = "1.0.1";
                return value;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return "1.0.1";
            }
        }

        /// <summary>
        /// Returns the stored interval, or 1000 when the key is missing or the value cannot be
        /// read. It uses the default registry view like GetDrPowerVersion and applies no range
        /// check, so zero or negative values pass through.
        /// </summary>
        public static int GetScanInterval()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(KEY_DR_POWER_SERVICE, false);
                // A missing value reads as 1000; text that is no 32-bit number throws and yields
                // 1000 too.
                int value = Convert.ToInt32(rk.GetValue(VALUE_DR_POWER_SCANINTERVAL, 1000));
                rk.Close();
                return value;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return 1000;
            }
        }
    }
}
