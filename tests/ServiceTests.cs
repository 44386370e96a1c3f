/*
 * Runs ServiceDrPower through its non-public lifecycle methods and checks that the registry flags
 * follow a temporary device file. Each test gets its own file and service: the constructor sets a
 * 50 ms scan interval, writes 3 to the device and starts the service, and Dispose stops it and
 * deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using PelraRo;
using Xunit;

namespace DrPowerTests
{
    /// <summary>
    /// Runs ServiceDrPower as the service manager would, with the firmware stand-in's device file.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly string m_Device = Path.GetTempFileName();
        private readonly ServiceDrPower m_Service = new ServiceDrPower();

        public ServiceTests()
        {
            ScratchRegistry.Key().SetValue("Debug", "True");
            ScratchRegistry.Key().SetValue("ScanInterval", "50");
            // An empty value keeps a "True" left by an earlier test from satisfying the first wait
            // before the service has written.
            ScratchRegistry.Key().SetValue("DrPowerSwitchOn", "");
            Environment.SetEnvironmentVariable("BRIVERIA_DEVICE", m_Device);
            File.WriteAllText(m_Device, "3");
            Call("OnStart", new object[] { new string[0] });
        }

        public void Dispose()
        {
            Call("OnStop");
            File.Delete(m_Device);
        }

        private void Call(string method, params object[] args)
        {
            // Reflection is needed because these handlers are not public; a failure inside one
            // arrives as a TargetInvocationException.
            typeof(ServiceDrPower).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_Service, args);
            // Lets a tick already under way finish before the device changes.
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sets the device (null removes it) and waits up to two seconds for the recorded flags.
        /// </summary>
        private bool Follows(string device, string flags)
        {
            if (device == null)
                File.Delete(m_Device);
            else
                File.WriteAllText(m_Device, device);
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 2000)
            {
                // A missing value comes back null and concatenates as empty text.
                if (ScratchRegistry.Key().GetValue("DrPowerSwitchOn") + "/" + ScratchRegistry.Key().GetValue("LowVoltageDetected") == flags)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        [Fact]
        public void FlagsFollowTheDevice()
        {
            // 3 sets bit 0 and bit 1, giving True/True; 2 sets only bit 1, giving False/True; with
            // no file both flags read False.
            Assert.True(Follows("3", "True/True"));
            Assert.True(Follows("2", "False/True"));
            Assert.True(Follows(null, "False/False"));
        }

        [Fact]
        public void SuspendAndStopHaltTheMonitorAndResumeRestartsIt()
        {
            Assert.True(Follows("3", "True/True"));
            Call("OnPowerEvent", PowerBroadcastStatus.Suspend);
            // After Suspend the flags must stay True/True for the full two seconds even though the
            // device now reads 2.
            Assert.False(Follows("2", "False/True"));
            Call("OnPowerEvent", PowerBroadcastStatus.ResumeSuspend);
            Assert.True(Follows("2", "False/True"));
            Call("OnStop");
            // OnStop halts scanning here, and Dispose calls OnStop once more.
            Assert.False(Follows("3", "True/True"));
        }

        [Fact]
        public void InstallerAndServiceShareServiceName()
        {
            // Single throws unless exactly one ServiceInstaller is present.
            ServiceInstaller installer = new ProjectInstaller().Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal(m_Service.ServiceName, installer.ServiceName);
        }
    }
}
