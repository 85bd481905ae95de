/*
 * Tests of UpdateInfo reading a firmware package stored as a .resources file in a temporary folder
 * created for each test. WritePackage writes the given entries with ResourceWriter and can add one
 * non-primitive entry; the UpdateInfo constructor then reads that file. Each getter takes a device
 * index. With DeviceNum present, keys carry the device number as a suffix; without it, bare keys
 * are read and SupportDevCount is 0. Negative indexes, such as the -1 a new instance holds in
 * CurDevIndex, resolve to device 1 or to the bare keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using AnalyseFWResourceTool.Utility;
using Xunit;

namespace Program.Tests
{
    public class UpdateInfoTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps separate runs apart. The constructor creates the folder,
        /// and Dispose deletes it recursively together with every package written to it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "UpdateInfoTests-" + Guid.NewGuid());

        public UpdateInfoTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string WritePackage(Dictionary<string, object> entries, string nonPrimitiveName = null)
        {
            // Each package gets its own Guid name, so one test can write several packages without
            // overwriting any.
            string path = Path.Combine(_folder, Guid.NewGuid() + ".resources");
            using (ResourceWriter writer = new ResourceWriter(path))
            {
                foreach (var entry in entries)
                    writer.AddResource(entry.Key, entry.Value);
                // This stores raw bytes under a serialized type name rather than a primitive
                // value. The first test uses it to check that analysis passes over such an entry.
                if (nonPrimitiveName != null)
                    writer.AddResourceData(nonPrimitiveName, "Some.SerializedType, Some.Assembly", new byte[] { 0, 1, 2, 3 });
            }
            return path;
        }

        [Fact]
        public void AnalysisReadsEachDeviceOfAPackageWithDeviceNumAndSkipsNonPrimitiveEntries()
        {
            // DeviceNum 2, with keys suffixed 1 and 2. Device 1 carries FlashFWUpdate1 = 1 and
            // FlashFWVer1; device 2 has neither key.
            string path = WritePackage(new Dictionary<string, object>
            {
                { "DeviceNum", 2 },
                { "PID1", "00FD" }, { "ProductName1", "RECEIVER" }, { "DevType1", (int)eDevType.Dongle },
                { "DevFWVer1", "1.02.03" }, { "FlashFWUpdate1", 1 }, { "FlashFWVer1", "4.05" },
                { "PID2", "007C" }, { "ProductName2", "MOUSE" }, { "DevType2", (int)eDevType.Mouse },
                { "DevFWVer2", "2.00.00" },
            }, "Payload");

            UpdateInfo info = new UpdateInfo(path);

            Assert.Equal(2, info.SupportDevCount);
            // A new instance has no device chosen yet.
            Assert.Equal(-1, info.CurDevIndex);
            Assert.Equal(new[] { "00FD", "RECEIVER", "1.02.03" }, new[] { info.GetPID(1), info.GetProductName(1), info.GetDevFWVer(1) });
            Assert.Equal((int)eDevType.Dongle, info.GetDevType(1));
            Assert.True(info.IsUpdateFlashFW(1));
            Assert.Equal("4.05", info.GetFlashFWVer(1));
            Assert.Equal(new[] { "007C", "MOUSE", "2.00.00" }, new[] { info.GetPID(2), info.GetProductName(2), info.GetDevFWVer(2) });
            Assert.Equal((int)eDevType.Mouse, info.GetDevType(2));
            // FlashFWUpdate2 is missing: no flash update for device 2.
            Assert.False(info.IsUpdateFlashFW(2));
            // A negative index reads device 1.
            Assert.Equal("00FD", info.GetPID(-1));
            Assert.Equal((int)eDevType.Dongle, info.GetDevType(-1));
        }

        [Fact]
        public void AnalysisReadsAPackageWithoutDeviceNumUnderBareKeys()
        {
            // DevType is the string "4" here, yet GetDevType must return the Dongle value, so
            // string values are parsed too. PID1 is present but ignored, because without DeviceNum
            // GetPID(1) reads the bare PID key.
            string path = WritePackage(new Dictionary<string, object>
            {
                { "PID", "00FD" }, { "ProductName", "RECEIVER" }, { "DevType", "4" }, { "DevFWVer", "1.00.00" },
                { "FlashFWUpdate", 0 }, { "PID1", "0000" },
            });

            UpdateInfo info = new UpdateInfo(path);

            Assert.Equal(0, info.SupportDevCount);
            Assert.Equal("00FD", info.GetPID(1));
            Assert.Equal("RECEIVER", info.GetProductName(1));
            Assert.Equal((int)eDevType.Dongle, info.GetDevType(1));
            Assert.Equal("1.00.00", info.GetDevFWVer(1));
            Assert.False(info.IsUpdateFlashFW(1));
            // A negative index, as a new instance's CurDevIndex, reads the bare keys too.
            Assert.Equal(new[] { "00FD", "RECEIVER" }, new[] { info.GetPID(-1), info.GetProductName(-1) });
            Assert.Equal((int)eDevType.Dongle, info.GetDevType(-1));
        }

        [Fact]
        public void UpdaterReadsBareKeysAtIndexMinusOneWithoutDeviceNum()
        {
            // All values are strings. DevFWLineNum is 2 and the lines are keyed DevFWLine_0 and
            // DevFWLine_1, so a bare line key is the prefix, "_" and the line index.
            string path = WritePackage(new Dictionary<string, object>
            {
                { "BLVer", "2" }, { "DevFWType", "2" }, { "DevFWLineNum", "2" }, { "DevFWVer", "1.01.00" },
                { "DevFWLine_0", ":020000040000FA" }, { "DevFWLine_1", ":00000001FF" },
            });

            UpdateInfo info = new UpdateInfo(path);

            // CurDevIndex is -1 here, which selects the bare keys. BLVer "2" reads as 2.0f and
            // DevFWLineNum reads as unsigned 2.
            Assert.Equal(2.0f, info.GetBLVer(info.CurDevIndex));
            Assert.Equal(2, info.GetDevFWType(info.CurDevIndex));
            Assert.Equal(2u, info.GetDevFWLineNum(info.CurDevIndex));
            Assert.Equal(":020000040000FA", info.GetDevFWLine(info.CurDevIndex, 0));
            Assert.Equal(":00000001FF", info.GetDevFWLine(info.CurDevIndex, 1));
            // At index 1 DevFWVer is also read from the bare key, the same as at -1.
            Assert.Equal("1.01.00", info.GetDevFWVer(1));
        }

        [Fact]
        public void UpdaterReadsIndexedKeysWithDeviceNumAndTakesDevice1BelowIndex1()
        {
            string path = WritePackage(new Dictionary<string, object>
            {
                { "DeviceNum", "2" },
                { "BLVer1", "2" }, { "DevFWType1", "2" }, { "DevFWLineNum1", "1" }, { "DevFWLine1_0", ":00000001FF" },
                { "BLVer2", "1.5" }, { "DevFWType2", "1" }, { "DevFWLineNum2", "3" }, { "DevFWLine2_2", ":0100000011EE" },
            });

            UpdateInfo info = new UpdateInfo(path);

            // With DeviceNum present, -1 resolves to device 1, so these values come from the keys
            // ending in 1.
            Assert.Equal(2.0f, info.GetBLVer(-1));
            Assert.Equal(2, info.GetDevFWType(-1));
            Assert.Equal(1u, info.GetDevFWLineNum(-1));
            Assert.Equal(":00000001FF", info.GetDevFWLine(-1, 0));
            // BLVer2 "1.5" reads as 1.5f, so BLVer is parsed as a fraction, not an integer.
            Assert.Equal(1.5f, info.GetBLVer(2));
            Assert.Equal(1, info.GetDevFWType(2));
            Assert.Equal(3u, info.GetDevFWLineNum(2));
            Assert.Equal(":0100000011EE", info.GetDevFWLine(2, 2));
        }
    }
}
