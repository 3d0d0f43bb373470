/*
 * Tests the Thermotor module driver and EEUtility against FakeModuleBus, which plays one module on
 * the transport layer. Each Thermotor call sends a message whose first byte is the command. The
 * fake decodes that byte, acts on a byte-array EEPROM and a shared pointer, and replies with a
 * result byte followed by any data. The tests check the bytes sent, the decoded reply, the
 * exception raised for a nonzero result byte, and that EEPROM images and data files written
 * through EEUtility read back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.JalleVik;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// One Thermotor module behind an ITransportLayer: it answers Id and the EEPROM commands from
    /// an in-memory EEPROM, and records every request it receives.
    /// </summary>
    internal class FakeModuleBus : ITransportLayer
    {
        /// <summary>
        /// Requests holds each message array as received, in order, so a test can assert exactly
        /// what was sent.
        /// </summary>
        public readonly List<byte[]> Requests = new List<byte[]>();
        public byte[] Eeprom;
        /// <summary>
        /// Pointer is the EEPROM cursor shared by EESeek, EERead, EEWrite and EEInfo; reads and
        /// writes start at it and advance it.
        /// </summary>
        public int Pointer;
        /// <summary>
        /// When set, every transaction answers with only this one result byte and no data, whatever
        /// the command.
        /// </summary>
        public byte? FailWith;

        public FakeModuleBus(int eepromSize) { Eeprom = new byte[eepromSize]; }

        public ulong TransactionCount { get; set; }
        public TransportLayerErrorCounters ErrorCounters { get; set; }
        public void Open() { }
        public void Close() { }
        public void Resynchronize() { }

        public void Transaction(ulong address, byte[] message, out byte[] reply)
        {
            Requests.Add(message);
            TransactionCount++;
            // The first reply byte is the result code: 0 means success, and it is replaced with 16
            // for an unknown command.
            var body = new List<byte> { 0 };
            if (FailWith.HasValue)
            {
                reply = new[] { FailWith.Value };
                return;
            }
            switch (message[0])
            {
                case 0: // Id
                    // The name is padded with NUL bytes to a fixed 20-byte field; the test expects
                    // the driver to return it without the padding.
                    body.AddRange(Encoding.ASCII.GetBytes("Thermotor V1.0".PadRight(20, '\0')));
                    break;
                case 96: // EEFlush
                    break;
                case 97: // EEInfo
                    // Two 4-byte integers follow the result byte: the EEPROM size, then the
                    // current pointer.
                    body.AddRange(BitConverter.GetBytes(Eeprom.Length));
                    body.AddRange(BitConverter.GetBytes(Pointer));
                    break;
                case 98: // EERead: always a 32-byte block
                    // Only min(len, bytes left) are copied, so the rest of the 32-byte block stays
                    // zero, yet the pointer still advances by len: with 1000 bytes, pointer 992
                    // and len 32, 8 bytes are copied and the pointer becomes 1024.
                    int len = BitConverter.ToUInt16(message, 1);
                    var block = new byte[32];
                    Array.Copy(Eeprom, Pointer, block, 0, Math.Min(len, Eeprom.Length - Pointer));
                    Pointer += len;
                    body.AddRange(block);
                    break;
                case 99: // EESeek
                    Pointer = BitConverter.ToInt32(message, 1);
                    break;
                case 100: // EEWrite
                    // The message is the command byte, a 2-byte count, then count data bytes,
                    // which are copied in at the pointer.
                    int count = BitConverter.ToUInt16(message, 1);
                    Array.Copy(message, 3, Eeprom, Pointer, count);
                    Pointer += count;
                    break;
                default:
                    body[0] = 16; // UnknownCommand
                    break;
            }
            reply = body.ToArray();
        }
    }

    public class DeviceTests
    {
        [Fact]
        public void ThermotorCommandSendsItsRequestAndDecodesTheReply()
        {
            var bus = new FakeModuleBus(64);
            var module = new Thermotor(bus) { Address = 3 };

            string id;
            module.Id(out id);

            Assert.Equal("Thermotor V1.0", id);
            Assert.Equal(new byte[] { 0 }, bus.Requests.Single());
        }

        [Fact]
        public void NonzeroResultCodeRaisesThermotorExceptionWithThatCode()
        {
            var bus = new FakeModuleBus(64) { FailWith = (byte)Thermotor.ModuleErrorCodes.NotAligned };
            var module = new Thermotor(bus);

            int length, pos;
            // FailWith makes EEInfo's reply a bare NotAligned code, which the driver must turn
            // into an exception carrying that code and its text.
            var e = Assert.Throws<ThermotorException>(() => module.EEInfo(out length, out pos));

            Assert.Equal((int)Thermotor.ModuleErrorCodes.NotAligned, e.ModuleErrorCode);
            Assert.Equal(Thermotor.ModuleErrorCodesToString(Thermotor.ModuleErrorCodes.NotAligned), e.Message);
        }

        [Theory]
        [InlineData(256)]
        [InlineData(1000)]
        public void EepromImageWrittenByEEUtilityReadsBack(int size)
        {
            var module = new Thermotor(new FakeModuleBus(size));
            // Byte values follow i*7 wrapped to 0..255, so the image is not a constant pattern;
            // 1000 is not a multiple of the 32-byte read block.
            var image = Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray();

            EEUtility.ImagePut(module, image);

            Assert.Equal(image, EEUtility.ImageGet(module));
        }

        [Fact]
        public void ImageLargerThanTheEepromIsRefused()
        {
            var module = new Thermotor(new FakeModuleBus(64));

            var e = Assert.Throws<ThermotorException>(() => EEUtility.ImagePut(module, new byte[65]));

            // The fake never replies with EEPROMEndOfMedia, so this code is raised outside the
            // fake for an image one byte past the 64-byte EEPROM.
            Assert.Equal((int)Thermotor.ModuleErrorCodes.EEPROMEndOfMedia, e.ModuleErrorCode);
        }

        [Fact]
        public void DataFilesWrittenByEEUtilityReadBack()
        {
            var module = new Thermotor(new FakeModuleBus(1024));
            // The 70-byte file spans more than two 32-byte blocks, and the names and contents must
            // come back in write order.
            var files = new Collection<DataFile>
            {
                new DataFile("Mover.cal", Encoding.ASCII.GetBytes("<OrbitorCalibration/>")),
                new DataFile("notes.txt", Enumerable.Range(0, 70).Select(i => (byte)i).ToArray()),
            };

            EEUtility.PutDataFiles(module, files);
            var read = EEUtility.GetDataFiles(module);

            Assert.Equal(new[] { "Mover.cal", "notes.txt" }, read.Select(f => f.Name));
            Assert.Equal(files[0].Data, read[0].Data);
            Assert.Equal(files[1].Data, read[1].Data);
        }
    }
}
