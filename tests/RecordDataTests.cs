/*
 * Exercises DrPowerRecordDataAccess and DebugTool against the scratch registry key, checking
 * stored flags, missing-key results and the fallbacks for unreadable or absent values. The tests
 * share that one key and run one at a time, so any test that deletes or rewrites a value must
 * leave the key usable for the next.
 */
using System.Diagnostics;
using System.IO;
using DrPowerCommonLib;
using Xunit;
using RecordType = DrPowerCommonLib.DrPowerRecordDataAccess.RecordType;

namespace DrPowerTests
{
    public class RecordDataTests
    {
        public RecordDataTests()
        {
            // xunit builds a fresh instance per test, so Debug is reset before each one even after
            // a test has deleted the whole key.
            ScratchRegistry.Key().SetValue("Debug", "True");
        }

        [Fact]
        public void StatusFlagsAreSetAndReadBack()
        {
            // Writing both values, and opposite values to the two flags, shows each flag really
            // changes and is stored apart from the other.
            foreach (bool flag in new[] { true, false })
            {
                Assert.True(DrPowerRecordDataAccess.SetDrPowerRecordData(RecordType.DrPowerSwitchOn, flag));
                Assert.True(DrPowerRecordDataAccess.SetDrPowerRecordData(RecordType.LowVoltageDetected, !flag));
                Assert.Equal(flag, DrPowerRecordDataAccess.GetDrPowerRecordData(RecordType.DrPowerSwitchOn));
                Assert.Equal(!flag, DrPowerRecordDataAccess.GetDrPowerRecordData(RecordType.LowVoltageDetected));
            }
            // The last pass has flag false, so LowVoltageDetected was written !false and must be
            // stored as the string "True".
            Assert.Equal("True", ScratchRegistry.Key().GetValue("LowVoltageDetected"));
        }

        [Fact]
        public void MissingKeyFailsSetAndReadsFalse()
        {
            // Passing false to DeleteSubKeyTree means no exception if the key is already gone.
            ScratchRegistry.Delete();
            try
            {
                Assert.False(DrPowerRecordDataAccess.SetDrPowerRecordData(RecordType.DrPowerSwitchOn, true));
                Assert.False(DrPowerRecordDataAccess.GetDrPowerRecordData(RecordType.DrPowerSwitchOn));
            }
            finally
            {
                // Recreates the key so later tests find it again.
                ScratchRegistry.Key().SetValue("Debug", "True");
            }
        }

        [Fact]
        public void RecordTypeWithoutCaseReportsTrue()
        {
            Assert.True(DrPowerRecordDataAccess.SetDrPowerRecordData(RecordType.ProcessList, false));
            // The false just written has no effect: the read still reports true.
            Assert.True(DrPowerRecordDataAccess.GetDrPowerRecordData(RecordType.ProcessList));
        }

        [Fact]
        public void ScanIntervalReadsInt32AndFallsBackTo1000()
        {
            ScratchRegistry.Key().SetValue("ScanInterval", "60000");
            Assert.Equal(60000, DrPowerRecordDataAccess.GetScanInterval());
            // "fast" does not parse as an integer, so the read falls back to 1000, as it does once
            // the value is removed.
            ScratchRegistry.Key().SetValue("ScanInterval", "fast");
            Assert.Equal(1000, DrPowerRecordDataAccess.GetScanInterval());
            ScratchRegistry.Key().DeleteValue("ScanInterval");
            Assert.Equal(1000, DrPowerRecordDataAccess.GetScanInterval());
        }

        [Fact]
        public void VersionDefaultsTo101()
        {
            // Passing false means no exception if Version is already absent.
            ScratchRegistry.Key().DeleteValue("Version", false);
            Assert.Equal("1.0.1", DrPowerRecordDataAccess.GetDrPowerVersion());
        }

        [Fact]
        public void DebugToolTracesWhileDebugIsTrue()
        {
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                DebugTool.WriteLine("debug trace check");
                // The listener is flushed before its text is read.
                listener.Flush();
                Assert.Contains("debug trace check", output.ToString());
            }
            finally
            {
                // Detaches the listener so later tests do not keep writing into it.
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
