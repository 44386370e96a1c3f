/*
 *  ProjectInstaller.cs  
 */

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;

using DrPowerCommonLib;

namespace PelraRo
{
    /// <summary>
    /// The RunInstaller attribute lets the install tool find this class and run its Install, Commit
    /// and Uninstall steps.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // -- Release all installer component
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The service name set here must match the one ServiceDrPower gives itself, because
        /// StartServices and OnBeforeUninstall look up the installed service by
        /// serviceInstaller1.ServiceName.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();

            // -- Service process runs under the local system account
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            // -- Service settings
            this.serviceInstaller1.Description = "BRIVERIA Dr. Power monitor utility";
            this.serviceInstaller1.DisplayName = "BRIVERIA Dr. Power Monitor";
            this.serviceInstaller1.ServiceName = "BriveriaDrPowerMonitor";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;

            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstaller1,
                this.serviceInstaller1});
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            try
            {
                // Errors are logged and rethrown, so the install is rolled back and never committed.
                base.Install(stateSaver);
            }
            catch(Exception ex)
            {
                DrPowerCommonLib.DebugTool.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Commit runs only after every Install step has succeeded, so the service is already
        /// registered when StartServices tries to start it.
        /// </summary>
        public override void Commit(System.Collections.IDictionary savedState)
        {
            // -- Commit the change first
            base.Commit(savedState);

            // -- Prepare the installed services
            StartServices();
        }

        #region OnBeforeUninstall
        /// <summary>
        /// The base handler runs first, then a running service is asked to stop so it can be
        /// removed. Any exception, such as a service that is not registered, is logged and not
        /// rethrown, so it never aborts the uninstall.
        /// </summary>
        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);

            try
            {
                // -- Stop the drpower service first
                ServiceController sc = new ServiceController(serviceInstaller1.ServiceName);

                // -- Stop service
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    DrPowerCommonLib.DebugTool.WriteLine("Stoping Dr Power Service");
                    // Stop only sends the request and does not wait for the Stopped status.
                    sc.Stop();
                }
            }
            catch(Exception ex)
            {
                DrPowerCommonLib.DebugTool.WriteLine(ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Start Services
        /// </summary>
        private void StartServices()
        {
            try
            {
                ServiceController sc = new ServiceController();
                
                // -- Set Service Name
                sc.ServiceName = serviceInstaller1.ServiceName;
                
                // -- Start Service
                for (int i = 0; i < 3; i++)
                {
                    // There are up to three attempts. Each one waits up to one minute for Running,
                    // and a throw or timeout sleeps two seconds before retrying, so the worst case
                    // is about three minutes and six seconds.
                    try
                    {
                        // -- Start the service
                        sc.Start();
                        // -- Wait for the service started
                        // some platforms need more time, so we must wait longer
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));

                        // -- Break when left's ok
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());
                        // -- Sleep 2 seconds
                        Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch logs and swallows errors, so Commit never fails just because the
                // service did not start.
                Trace.WriteLine(ex.ToString());
            }
        }
    }
}
