/*
 * Watches the registry through WMI for changes to two named values under one HKLM key and relays
 * each change as DrPowerEvent. The constructor builds and starts the watcher at once, so changes
 * that arrive before anyone subscribes are dropped. A failure while building or starting the
 * watcher is only logged, which leaves the monitor silent. EventArrived is raised on a background
 * thread, so subscribers must marshal any UI work themselves.
 */
using System;
using System.Management;
using DrPowerCommonLib;

namespace DrPowerTaskbarApplication
{
    public class DrPowerDataMonitor
    {
        //Delegates publishing the listener method signature
        public delegate void DrPowerEventHandler(object sender, System.EventArgs e);

        //Instance of EventHandler and container of the references to the listener methods
        private event DrPowerEventHandler m_DrPowerEventHandler;

        private ManagementEventWatcher WmiWatcher;

        /// <summary>
        /// The accessors only forward to the private event, which is raised from
        /// WmiWatcher_EventArrived.
        /// </summary>
        public event DrPowerEventHandler DrPowerEvent 
        {
            add 
            {
                m_DrPowerEventHandler += value;
            }
            remove 
            {
                m_DrPowerEventHandler -= value;
            }
        }

        public DrPowerDataMonitor()
        {
            try
            {
                // WQL string literals escape backslashes. The verbatim string keeps the doubled
                // backslashes, so WQL sees a single-backslash KeyPath.
                string QStr = " SELECT * FROM RegistryValueChangeEvent " +
                              "  WHERE Hive='HKEY_LOCAL_MACHINE' " +
                              @" AND KeyPath='SOFTWARE\\BRIVERIA\\Dr. Power' " +
                              @" AND (ValueName='LowVoltageDetected' OR ValueName='DrPowerSwitchOn') ";

                WqlEventQuery EventQuery = new WqlEventQuery(QStr);
                WmiWatcher = new ManagementEventWatcher(EventQuery);
                WmiWatcher.EventArrived += new EventArrivedEventHandler(WmiWatcher_EventArrived);
                // Start subscribes asynchronously, and EventArrived fires once per matching value
                // change.
                WmiWatcher.Start();
            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }

        //Method itself
        private void WmiWatcher_EventArrived(object sender, EventArrivedEventArgs e) 
        {
            // The sender passed on is the WMI watcher, and e is the EventArrivedEventArgs typed as
            // EventArgs.
            DebugTool.WriteLine("Dr. Power Event!!");
            //Safely raising an event
            m_DrPowerEventHandler?.Invoke(sender, e);
        }

        /// <summary>
        /// There is no Dispose method, so the watcher keeps running until this object is finalized.
        /// </summary>
        ~DrPowerDataMonitor()
        {
            if (WmiWatcher != null)
            {
                WmiWatcher.Stop();
                WmiWatcher.Dispose();
            }
        }
    }
}
