/*
 * Runs a Windows service that hosts a PowerStatusMonitor. OnStart creates the monitor if needed
 * and starts it. Pause, stop and suspend stop it, while continue and each resume status start it
 * again. The constructor records a ProcessList flag through DrPowerCommonLib before the service
 * runs. A helper can also launch an executable that sits next to the assembly.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;


namespace PelraRo
{
    public class ServiceDrPower : ServiceBase
    {
        /// <summary>
        /// This field is null until OnStart. The pause, continue, power and stop handlers use it
        /// without a null check.
        /// </summary>
        private PowerStatusMonitor m_PwrMonitor;

        private IContainer components = null;

        public ServiceDrPower()
        {
            this.InitializeComponent();
            DrPowerCommonLib.DrPowerRecordDataAccess.SetDrPowerRecordData(DrPowerCommonLib.DrPowerRecordDataAccess.RecordType.ProcessList, false);
        }

        public static string RootPath
        {
            get
            {
                // This is the assembly's directory plus a trailing backslash, so file names can be
                // appended directly: a directory C:\X gives "C:\X\".
                return (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\");
            }
        }

        /// <summary>
        /// It returns true whether or not the executable exists. Exceptions from Process.Start are
        /// not caught here.
        /// </summary>
        public bool StartUpDrPowerTaskbarApplication()
        {
            // -- Get Exe path
            string application = RootPath + @"DrPowerTaskbarApplication.exe";

            Trace.WriteLine(" Dr. Power TaskbarNotify Application Path : " + application);
            
            // -- Check the exe file exist or not
            if( File.Exists(application) )
            {
                ProcessStartInfo startinfo = new ProcessStartInfo();
                startinfo.FileName = application;
                startinfo.WindowStyle = ProcessWindowStyle.Normal;
                startinfo.WorkingDirectory = ServiceDrPower.RootPath;
                
                Process.Start(startinfo);
                
                 Trace.WriteLine("Dr. TaskbarNotify Application Start!!");
            }

            return true;
         }

        protected override void OnStart(string[] args)
        {
            try
            {
                Trace.Write("BRIVERIA Dr. Power Service Start");

                // An existing monitor is reused, so a later OnStart does not create a second one.
                if (null == m_PwrMonitor)
                {
                    m_PwrMonitor = new PowerStatusMonitor();
                }

                m_PwrMonitor.StartMonitor();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // Only the three resume statuses restart monitoring and Suspend stops it. Every other
            // status just falls through to the base result.
            switch (powerStatus)
            {
                case PowerBroadcastStatus.ResumeAutomatic:
                    m_PwrMonitor.StartMonitor();
                    break;
                case PowerBroadcastStatus.ResumeCritical:
                    m_PwrMonitor.StartMonitor();
                    break;
                case PowerBroadcastStatus.ResumeSuspend:
                    
                    m_PwrMonitor.StartMonitor();
                    break;
                case PowerBroadcastStatus.Suspend:
                    
                    m_PwrMonitor.StopMonitor();
                    break;
            }
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnPause()
        {
            m_PwrMonitor.StopMonitor();
        }

        protected override void OnContinue()
        {
            m_PwrMonitor.StartMonitor();
        }

        protected override void OnStop()
        {
            try
            {
                Trace.Write("BRIVERIA Dr. Power Stop");
                m_PwrMonitor.StopMonitor();
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// CanHandlePowerEvent must be true for OnPowerEvent to be called, and CanPauseAndContinue
        /// enables OnPause and OnContinue.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "BriveriaDrPowerMonitor";

            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
        }
    }
}
