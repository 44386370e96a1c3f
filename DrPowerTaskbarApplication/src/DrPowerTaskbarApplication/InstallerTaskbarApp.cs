/*
 * Setup installer, discovered through RunInstaller(true). After the base commit it adds a
 * machine-wide Run entry so the taskbar executable starts at logon, then launches that executable
 * from this assembly's directory. Before uninstall it kills every process whose name matches this
 * assembly's name, so the running app does not keep its files open. Errors in the base install are
 * rethrown to trigger rollback. A failed Run-key write only returns false, and the launch step
 * returns true even when the executable is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;

namespace DrPowerTaskbarApplication
{
    [RunInstaller(true)]
    public class InstallerTaskbarApp : System.Configuration.Install.Installer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Disposes the designer container only on explicit disposal, not from the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public InstallerTaskbarApp()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Errors from the base install are logged and rethrown, so setup rolls back instead of
        /// going on to Commit.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                DrPowerCommonLib.DebugTool.WriteLine(ex.ToString());
                throw;
            }
        }
        
        public override void Commit(IDictionary savedState)
        {
            // The base commit runs first. The results of the next two calls are ignored, so
            // neither can fail the commit.
            base.Commit(savedState);
            RegisterApplicationRun();
            StartUpDrPowerTaskbarApplication();
        }

        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);

            // The executing assembly is the one holding this installer. Its name serves as the
            // process name, so only processes of the same name are killed.
            Assembly MyBase = Assembly.GetExecutingAssembly();

            Trace.WriteLine("On Before Uninstall : " + MyBase.GetName().Name);
            string AppName = MyBase.GetName().Name.Trim();
            Trace.WriteLine("Application Name : " + AppName);
            
            // The name is passed without an extension. An empty result leaves the loop doing
            // nothing.
            Process[] myProcess = Process.GetProcessesByName(AppName);
            
            foreach (Process p in myProcess)
            {
                // Each kill is caught on its own, so one process that has already exited or
                // refuses to die does not stop the others or abort the uninstall.
                try
                {
                    Trace.WriteLine("Try Killing Process ID : " + p.Id.ToString());
                    p.Kill();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        public static string RootPath
        {
            get
            {
                // Ends with a backslash so file names can be appended directly, as in directory +
                // "DrPowerTaskbarApplication.exe".
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            }
        }

        public bool StartUpDrPowerTaskbarApplication()
        {
            string strFullFilePath = RootPath + @"DrPowerTaskbarApplication.exe";
            Trace.WriteLine(" Dr. Power TaskbarNotify Application Path : " + strFullFilePath);

            // A missing executable is only skipped: nothing starts and the method still returns
            // true.
            if (File.Exists(strFullFilePath))
            {
                Process.Start(new ProcessStartInfo()
                {
                    FileName = strFullFilePath,
                    WindowStyle = ProcessWindowStyle.Normal,
                    WorkingDirectory = RootPath
                });
                
                Trace.WriteLine("Dr. TaskbarNotify Application Start!!");
            }

            return true;
        }
        
        public static bool RegisterApplicationRun()
        {
            try
            {
                // Add the value in the registry so that the app runs at startup
                RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                    .OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                string FullPath = RootPath + @"DrPowerTaskbarApplication.exe";
                // The quotes keep spaces in the install path from splitting the command line, and
                // the fixed value name means a reinstall overwrites the entry instead of adding
                // another.
                rk.SetValue("BRIVERIA Dr. Power", "\"" + FullPath + "\"");
                rk.Close();

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return false;
            }
        }
    }
}
