/*
 * Exercises the serial Transport and the Thermotor module against the process that StandIn starts.
 * StandIn writes a one-motor Mover.cfg whose port path lies in a fresh temporary folder, starts
 * the process with --no-link plus the test's options, and opens a Transport on that port; Dispose
 * undoes these steps. Each test talks to the module through Thermotor and then checks the
 * Transport's transaction count and error counters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.JalleVik;
using Brimerel.Automation.Motion.Devices.ZenteNix;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// The device stand-in (stubs/thermotor_standin.py) on a temporary Mover.cfg naming one motor
    /// module at address 1 and no MoverLink, with a Transport open on the port it links. The test
    /// host runs with stubs/ptyshim.c preloaded (see Brimerel.Tests.csproj).
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        public readonly Transport Transport;
        private readonly Process process;
        /// <summary>
        /// One random folder under the temp path holds both the generated Mover.cfg and the port
        /// path, so separate runs do not collide and Dispose can remove everything at once.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public StandIn(string options = "")
        {
            Directory.CreateDirectory(directory);
            string port = Path.Combine(directory, "port"), config = Path.Combine(directory, "Mover.cfg");
            File.WriteAllText(config,
                "<OrbitorMoverConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<SerialPort>" + port + "</SerialPort><Motors><MotorConfiguration xsi:type=\"OrbitorMotorConfiguration\">" +
                "<Address>1</Address></MotorConfiguration></Motors></OrbitorMoverConfiguration>");
            // StartStandIn returns only after the process reports ready on standard output, so the
            // port exists before SerialPort opens it.
            process = TestTree.StartStandIn(config, "--no-link " + options);
            Transport = new Transport(new SerialPort(port));
            Transport.Open();
        }

        /// <summary>
        /// The Transport is disposed before the process is killed, and the folder holding the port
        /// and config is deleted last, after WaitForExit.
        /// </summary>
        public void Dispose()
        {
            Transport.Dispose();
            process.Kill();
            process.WaitForExit();
            process.Dispose();
            Directory.Delete(directory, true);
        }
    }

    public class TransportTests
    {
        /// <summary>
        /// One set and one get give a TransactionCount of 2. Comparing with a fresh
        /// TransportLayerErrorCounters requires every counter to still be at its initial value.
        /// </summary>
        [Fact]
        public void ThermotorCommandThroughTransportReachesTheModuleAndDecodes()
        {
            using (var standIn = new StandIn())
            {
                var motor = new Thermotor(standIn.Transport) { Address = 1 };

                motor.SettingSet("driveVoltage", 47.5f);
                motor.SettingGet("driveVoltage", out float volts);

                Assert.Equal(47.5f, volts);
                Assert.Equal(2UL, standIn.Transport.TransactionCount);
                Assert.Equal(new TransportLayerErrorCounters(), standIn.Transport.ErrorCounters);
            }
        }

        /// <summary>
        /// The option spoils one reply, which is retried, so both calls still return protocol 14
        /// and the serial SI001. The matching counter reads 1 while TransactionCount stays 2, so
        /// the retry does not count as a transaction.
        /// </summary>
        [Theory]
        [InlineData("--bad-checksum 1", 1UL, 0UL)]
        [InlineData("--bad-sequence 1", 0UL, 1UL)]
        public void SpoiledReplyIsRetriedAndTheLineStaysInStep(string option, ulong checksumErrors, ulong sequenceErrors)
        {
            using (var standIn = new StandIn(option))
            {
                var motor = new Thermotor(standIn.Transport) { Address = 1 };

                motor.Protocol(out ushort protocol, out ushort _);
                motor.SerialNumberGet(out string serial);

                Assert.Equal(14, protocol);
                Assert.Equal("SI001", serial);
                Assert.Equal(checksumErrors, standIn.Transport.ErrorCounters.ChecksumErrorCount);
                Assert.Equal(sequenceErrors, standIn.Transport.ErrorCounters.SequenceErrorCount);
                Assert.Equal(2UL, standIn.Transport.TransactionCount);
            }
        }

        /// <summary>
        /// No module answers at address 9, so the call ends in a TransportLayerException wrapping a
        /// TimeoutException after five counted timeouts. A following call to address 1 then
        /// succeeds, showing the line is still usable.
        /// </summary>
        [Fact]
        public void ModuleThatNeverAnswersEndsInTransportLayerExceptionAfterTheRetries()
        {
            using (var standIn = new StandIn())
            {
                var absent = new Thermotor(standIn.Transport) { Address = 9 };

                var e = Assert.Throws<TransportLayerException>(() => absent.Protocol(out ushort _, out ushort _));

                Assert.IsType<TimeoutException>(e.InnerException);
                Assert.Equal(5UL, standIn.Transport.ErrorCounters.TimeoutErrorCount);
                new Thermotor(standIn.Transport) { Address = 1 }.Protocol(out ushort protocol, out ushort _);
                Assert.Equal(14, protocol);
            }
        }
    }
}
