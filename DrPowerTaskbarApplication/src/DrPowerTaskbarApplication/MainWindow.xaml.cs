/*
 * Tray window that reacts to the registry monitor, to startup and to a reminder timer. Each time
 * it reads the switch-on and low-voltage records, updates the tray icon and tooltip, and shows a
 * DrPowerPopup balloon when the function is on, voltage is low, notifications are enabled and no
 * snooze is active. The static m_bUserSetDelayNotify is that snooze. Confirming the popup sets it,
 * and m_trSilent elapsing, m_trNotify elapsing or a dismissal without confirm clears it.
 * m_trNotify re-shows the popup after the delay chosen in it. WMI and timer callbacks run off the
 * UI thread, so UI work goes through the application dispatcher.
 */
using System;
using System.Configuration;
using System.IO;
using System.Management;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using DrPowerCommonLib;
using DrPowerNotify;

namespace DrPowerTaskbarApplication
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public static bool m_bUserSetDelayNotify
        {
            set; get;
        }

        /// <summary>
        /// Always returns the same literal, and the setter discards its value.
        /// </summary>
        public string m_strVersionInfo
        {
            get { return "1.0.1"; }
            set { }
        }
        
        public bool EnableNotifyFlag
        {
            get
            {
                try
                {
                    // Reload rereads the settings store on every get, so each check sees the
                    // persisted value.
                    DrPowerTaskbarApplication.Properties.Settings.Default.Reload();
                    return DrPowerTaskbarApplication.Properties.Settings.Default.EnableNotify;
                }
                catch (ConfigurationException cex)
                {
                    DebugTool.WriteLine(cex.ToString());
                    // Deletes the file named by the inner configuration error, then resets and
                    // reloads so the setting falls back to its default.
                    string filename = ((ConfigurationException)cex.InnerException).Filename;
                    // Delete the file, then relaunch the application(or Reset the configuration file)...
                    File.Delete(filename);
                    DrPowerTaskbarApplication.Properties.Settings.Default.Reset();
                    DrPowerTaskbarApplication.Properties.Settings.Default.Reload();
                    return DrPowerTaskbarApplication.Properties.Settings.Default.EnableNotify;
                }
                catch (Exception ex)
                {
                    DebugTool.WriteLine(ex.ToString());
                    // Any other failure makes notifications count as enabled.
                    return true;
                }
            }
            set 
            {
                try
                {
                    DrPowerTaskbarApplication.Properties.Settings.Default.EnableNotify = value;
                    // Saved at once, so the choice survives a restart. Failures are only logged,
                    // and the in-memory value keeps the new setting.
                    DrPowerTaskbarApplication.Properties.Settings.Default.Save();
                }
                catch (ConfigurationException cex)
                {
                    DebugTool.WriteLine(cex.ToString());

                }
                catch (Exception ex)
                {
                    DebugTool.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// The field initializer constructs the monitor, which starts watching before the
        /// constructor body runs and before InitApplication subscribes.
        /// </summary>
        public DrPowerDataMonitor DataMonitor = new DrPowerDataMonitor();

        /// <summary>
        /// Both are System.Timers.Timer, which elapse on thread-pool threads and repeat by default,
        /// so each is stopped explicitly: m_trNotify by ShowPopDialog, m_trSilent by its own
        /// handler.
        /// </summary>
        private System.Timers.Timer m_trNotify = new System.Timers.Timer();
        private System.Timers.Timer m_trSilent = new System.Timers.Timer();

        public MainWindow()
        {
            try
            {
                InitializeComponent();

                InitApplication();                
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the window can come up without the monitor
                // subscription or the timers set up.
                DebugTool.WriteLine(ex.ToString());
            }
        }

        private void InitApplication()
        {
            DataMonitor.DrPowerEvent += DataMonitor_DrPowerEvent;

            // 900 * 1000 ms = 15 minutes. popMsg_Unloaded overwrites this before each restart.
            m_trNotify.Interval = 900 * 1000; //15Min
            m_trNotify.Elapsed += m_trNotify_Elapsed;

            // Loads the persisted notify setting into the menu item's check state.
            xEventNotifyItem.IsChecked = EnableNotifyFlag;
            RefreshToolTipText();

            
            m_bUserSetDelayNotify = false;
            m_trSilent.Interval = 900 * 1000; //15Min
            m_trSilent.Elapsed += m_trSilent_Elapsed;

            // At startup a popup appears at once if the conditions already hold, and the icon
            // state is set either way.
            ShowPopDialog();
        }

        private void m_trSilent_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ends the snooze and stops the repeating timer so it fires only once per start.
            m_bUserSetDelayNotify = false;
            m_trSilent.Stop();
        }
        
        private void RefreshToolTipText()
        {
            bool bFunctionFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.DrPowerSwitchOn);
            bool LowVoltageDetectedFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.LowVoltageDetected);

            RefreshToolTipText(bFunctionFlag, LowVoltageDetectedFlag);
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so callers on WMI or timer threads wait until the icon
        /// and tooltip are updated.
        /// </summary>
        private void RefreshToolTipText(bool bFunctionFlag, bool LowVoltageDetectedFlag)
        {
            //To avoid Not same as caller thread 
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                string text = string.Empty;
                // Switch off gives a gray, collapsed icon with "Disabled". Switch on with low
                // voltage gives yellow and "Caution"; switch on without it gives green and
                // "Normal".
                if (bFunctionFlag)
                {
                    string statusText = LowVoltageDetectedFlag ? "Caution" : "Normal";
                    text = string.Format("BRIVERIA Dr. Power (Ver {0}) \nFunction : {1}\n" +
                                         "Stauts : {2}", m_strVersionInfo, "Enabled", statusText);
                }
                else
                {
                    text = string.Format("BRIVERIA Dr. Power (Ver {0}) \nFunction : {1}", m_strVersionInfo, "Disabled");
                }

                if (bFunctionFlag)
                {
                    if (LowVoltageDetectedFlag)
                    {
                        DrTaskbarIconInstance.Icon = Properties.Resources.WS_LOGO_Yellow;
                    }
                    else
                    {
                        DrTaskbarIconInstance.Icon = Properties.Resources.WS_LOGO_Green;
                    }
                    DrTaskbarIconInstance.Visibility = Visibility.Visible;
                }
                else
                {
                    DrTaskbarIconInstance.Icon = Properties.Resources.WS_LOGO_Gray;
                    // While collapsed, the tray icon and its menu cannot be reached until a later
                    // refresh sees the switch on.
                    DrTaskbarIconInstance.Visibility = Visibility.Collapsed;
                }

                DrTaskbarIconInstance.ToolTipText = text;
            }));

            
        }

        /// <summary>
        /// One-shot reminder: ShowPopDialog stops this timer first, and it is restarted only after
        /// the user picks a delay.
        /// </summary>
        private void m_trNotify_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The reminder ends the snooze itself, whichever of it and the silent timer fires first.
            m_bUserSetDelayNotify = false;
            ShowPopDialog();
        }

        /// <summary>
        /// Runs on the WMI background thread. It repeats the popup conditions before calling
        /// ShowPopDialog, which checks them again.
        /// </summary>
        private void DataMonitor_DrPowerEvent(object sender, EventArgs e)
        {
            DebugTool.WriteLine("Record Event");

            try
            {
                bool bFunctionFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.DrPowerSwitchOn);
                bool LowVoltageDetectedFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.LowVoltageDetected);
                // Reading this property reloads the settings from disk.
                bool bEnableNotifyFlag = EnableNotifyFlag;

                RefreshToolTipText(bFunctionFlag, LowVoltageDetectedFlag);

                DebugTool.WriteLine(string.Format("Flags  bSwitchOn : {0} , bLowVoltageDetect : {1} , bEnableNotify : {2} ",
                    bFunctionFlag, LowVoltageDetectedFlag, bEnableNotifyFlag));

                if (bFunctionFlag)
                {
                    if (LowVoltageDetectedFlag)
                    {

                        if (bEnableNotifyFlag && !m_bUserSetDelayNotify)
                        {
                            ShowPopDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }
        
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try
            {
                // The tray icon is hidden and disposed so the notification-area icon goes away
                // when the window closes.
                DrTaskbarIconInstance.Visibility = Visibility.Hidden;
                DrTaskbarIconInstance.Icon = null;
                DrTaskbarIconInstance.Dispose();
            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }

        public void ShowBalloonNotify()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {

                try
                {
                    DrPowerBalloon nb = new DrPowerBalloon();
                    nb.BalloonText = @"BRIVERIA Dr. Power";

                    // Pass it to the BalloonShow Component
                    DrTaskbarIconInstance.ShowCustomBalloon(nb, PopupAnimation.Fade, 10000);
                }
                catch (Exception ex)
                {
                    DebugTool.WriteLine(ex.ToString());
                }
            }));
        }

        public void ShowPopDialog()
        {
            // Any pending reminder is cancelled, so reminders do not pile up. Only popMsg_Unloaded
            // restarts it.
            if (m_trNotify.Enabled)
            {
                m_trNotify.Stop();
            }

            bool bFunctionFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.DrPowerSwitchOn);
            bool LowVoltageDetectedFlag = DrPowerRecordDataAccess.GetDrPowerRecordData(DrPowerRecordDataAccess.RecordType.LowVoltageDetected);
            bool bEnableNotifyFlag = EnableNotifyFlag;

            RefreshToolTipText(bFunctionFlag, LowVoltageDetectedFlag);

            DebugTool.WriteLine(string.Format("Flags  bSwitchOn : {0} , bLowVoltageDetect : {1} , bEnableNotify : {2} , UserSetDelayNotify : {3}",
                bFunctionFlag, LowVoltageDetectedFlag, bEnableNotifyFlag, m_bUserSetDelayNotify));

            if (bFunctionFlag)
            {
                if (LowVoltageDetectedFlag)
                {

                    if (bEnableNotifyFlag && !m_bUserSetDelayNotify)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {

                            try
                            {
                                DrPowerPopup pw = new DrPowerPopup();

                                // Unloaded fires when the balloon content leaves the tree, as it
                                // does when the balloon closes, and that is where the user's
                                // choice is read.
                                pw.Unloaded += popMsg_Unloaded;

                                // Pass it to the BalloonShow Component
                                DrTaskbarIconInstance.ShowCustomBalloon(pw, PopupAnimation.Fade, 15000);
                            }
                            catch (Exception ex)
                            {
                                DebugTool.WriteLine(ex.ToString());
                            }
                        }));
                    }
                }
            }
        }

        private void popMsg_Unloaded(object sender, RoutedEventArgs e)
        {
            DrPowerPopup pw = sender as DrPowerPopup;

            try
            {
                int DelaySec = 0;
                // Index 0 gives 15 * 60 = 900 s and index 1 gives 4 * 60 * 60 = 14400 s. Index 2
                // leaves DelaySec at 0, and any other index, such as -1 with no selection, falls
                // back to 900 s.
                switch (pw.comboBox_NotifyDelay.SelectedIndex)
                {
                    case 0:
                        DelaySec = 15 * 60;
                        break;
                    case 1:
                        DelaySec = 4 * 60 * 60;
                        break;
                    case 2:
                        m_bUserSetDelayNotify = true;
                        break;
                    default:
                        DelaySec = 15 * 60;
                        break;
                }
                DebugTool.WriteLine("User Click Confirm : " + pw.UserResponsePopmsg.ToString());

                // A confirm snoozes event-driven popups. For index 0 or 1, m_trSilent lifts the
                // snooze after the same delay, for example 14400 * 1000 = 14,400,000 ms.
                if (pw.UserResponsePopmsg)
                {
                    m_bUserSetDelayNotify = true;

                    // With index 2 and confirm, the snooze stays set and neither timer is started
                    // for it.
                    if (pw.comboBox_NotifyDelay.SelectedIndex != 2)
                    {
                        m_trSilent.Interval = DelaySec * 1000;
                        m_trSilent.Start();
                    }
                }
                else
                {
                    // A dismissal without confirm clears any snooze, so the next low-voltage event
                    // can show a popup at once.
                    m_bUserSetDelayNotify = false;
                    m_trSilent.Stop();
                }
                
                // Runs for confirmed and dismissed popups alike, so a nonzero delay always
                // schedules a reminder.
                StartDelayNotifyAndCollapsedMsg(DelaySec);
            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }
        
        private void StartDelayNotifyAndCollapsedMsg(int DelaySec)
        {
            try
            {
                // Zero, from index 2, means no reminder, and the window is left as it is.
                if (DelaySec <= 0)
                {
                    return;
                }

                this.Visibility = Visibility.Collapsed;

                // For example, 900 s becomes 900,000 ms, which matches the initial 15-minute
                // interval.
                m_trNotify.Interval = DelaySec * 1000;
                m_trNotify.Start();

            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }

        private void aboutItem_Click(object sender, RoutedEventArgs e)
        {
            string strOut = string.Format("{0} (Ver {1}) \n{2}", "Dr. Power",
                m_strVersionInfo, "ObroDor All Right Reserved");

            MessageBox.Show(strOut, "About Dr. Power",
                MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }

        private void xEventNotifyItem_CheckedChange(object sender, RoutedEventArgs e)
        {
            // The setter saves immediately, so the menu choice persists.
            EnableNotifyFlag = xEventNotifyItem.IsChecked;
        }

        private void ExitItem_Click(object sender, RoutedEventArgs e)
        {
            string strOut;
            
            try
            {
                strOut = "Are you sure you want to close the application?";
                
                // Cancel is the default result, so confirmation is needed before the app closes.
                if (MessageBox.Show(strOut, "Dr. Power",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                {

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        xDrPowerApp.Close();
                    }));
                }
            }
            catch (Exception ex)
            {
                DebugTool.WriteLine(ex.ToString());
            }
        }

    }
}
