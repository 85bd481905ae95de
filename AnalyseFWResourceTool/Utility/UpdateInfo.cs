/*
 * Loads a firmware package from a .resources file and answers per-device lookups on it. The
 * constructor copies only the primitive entries into an in-memory resource set, then reads
 * DeviceNum to choose the key scheme. With no DeviceNum every getter reads a bare key such as
 * "PID"; otherwise it appends the 1-based device index, as in "PID2". CurDevIndex is only stored
 * state that callers set to pick a device, since the getters take the index as a parameter. An
 * absent key makes the string getters throw, while the numeric and flag getters read it as 0.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Resources;

namespace AnalyseFWResourceTool.Utility
{
    /// <summary>
    /// Device protocol flag
    /// </summary>
    public enum eDevType
    {
        /// <summary>
        /// Values start at 1, so a missing DevType, which reads as 0, matches no member.
        /// </summary>
        Mouse = 1,
        Keyboard,
        Keypad,
        Dongle,
        XBox,
        Headset,
        PS4,
        MouseMat,
        Dock,
        SystemKB
    }

    /// <summary>
    /// Reads a firmware resources file
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Holds only the primitive entries copied out of the file; every getter reads from it.
        /// </summary>
        System.Resources.ResourceSet rs; 
        private int supportdevnum;
        /// <summary>
        /// Stays -1 until a caller sets it, and MainWindow uses -1 to recognise a freshly loaded
        /// file.
        /// </summary>
        private int curdevidx = -1;
        public UpdateInfo(string path)
        {
            rs = new ResourceSet(ReadPrimitiveResources(path));
            // Without DeviceNum the count is 0, which switches every getter to bare keys; a string
            // value such as "2" converts as well as an integer.
            if (rs.GetObject("DeviceNum") == null)
                supportdevnum = 0;
            else
                supportdevnum = Convert.ToInt32(rs.GetObject("DeviceNum"));
        }

        private static Stream ReadPrimitiveResources(string path)
        {
            // The writer is not disposed, because disposing a ResourceWriter closes its stream and
            // buffer must stay open for the ResourceSet.
            MemoryStream buffer = new MemoryStream();
            ResourceWriter writer = new ResourceWriter(buffer);
            using (ResourceReader reader = new ResourceReader(path))
            {
                IDictionaryEnumerator en = reader.GetEnumerator();
                while (en.MoveNext())
                {
                    string name = (string)en.Key;
                    string typeName;
                    byte[] data;
                    // GetResourceData yields the stored type name without deserializing the value.
                    // Names beginning "ResourceTypeCode." mark built-in primitive types such as
                    // strings and integers. Only those entries are copied, so any other entry is
                    // dropped and en.Value is read only for kept entries.
                    reader.GetResourceData(name, out typeName, out data);
                    if (typeName != null && typeName.StartsWith("ResourceTypeCode.", StringComparison.Ordinal))
                        writer.AddResource(name, en.Value);
                }
            }
            // Generate writes the collected entries; the position is then reset so the ResourceSet
            // reads from the start.
            writer.Generate();
            buffer.Position = 0;
            return buffer;
        }

        public int SupportDevCount
        {
            get 
            { 
                return supportdevnum;
            }
        }

        public int CurDevIndex
        {
            get
            {
                return curdevidx;
            }
            set
            {
                curdevidx = value;
            }
        }

        public string GetPID(int devidx)
        {
            string pid = "";
            // With DeviceNum a negative index reads device 1; without it the bare key is read.
            if (devidx < 0 && supportdevnum != 0)
                pid = rs.GetObject("PID" + 1).ToString();
            else if (supportdevnum == 0)
                pid = rs.GetObject("PID").ToString();
            else
                pid = rs.GetObject("PID" + devidx).ToString();
            return pid;
        }

        public string GetProductName(int devidx)
        {
            string prdName = "";
            // Same key choice as GetPID: with DeviceNum a negative index reads "ProductName1".
            if (devidx < 0 && supportdevnum != 0)
                prdName = rs.GetObject("ProductName" + 1).ToString();
            else if (supportdevnum == 0)
                prdName = rs.GetObject("ProductName").ToString();
            else
                prdName = rs.GetObject("ProductName" + devidx).ToString();
            return prdName;
        }

        public bool IsUpdateNxpFW(int devidx)
        {
            // Unlike GetPID, a negative index is not mapped to device 1. Only the exact value 1
            // counts as true, and a missing key converts to 0, giving false.
            int updateFWFlag = 0;
            if (supportdevnum == 0)
                updateFWFlag = Convert.ToInt32(rs.GetObject("DevFWUpdate"));
            else
                updateFWFlag = Convert.ToInt32(rs.GetObject("DevFWUpdate" + devidx));

            return updateFWFlag == 1;
        }

        public string GetDevFWVer(int devidx)
        {
            string strver = "";
            // The index is appended as given, so with DeviceNum an index of -1 looks up
            // "DevFWVer-1".
            if (supportdevnum == 0)
                strver = rs.GetObject("DevFWVer").ToString();
            else
                strver = rs.GetObject("DevFWVer" + devidx).ToString();

            return strver;
        }

        public bool IsUpdateFlashFW(int devidx)
        {
            int updateFWFlag = 0;
            // A missing flag key converts to 0, so IsUpdateFlashFW returns false rather than
            // throwing.
            if (supportdevnum == 0)
                updateFWFlag = Convert.ToInt32(rs.GetObject("FlashFWUpdate"));
            else
                updateFWFlag = Convert.ToInt32(rs.GetObject("FlashFWUpdate" + devidx));
            if (updateFWFlag == 1)
                return true;
            return false;
        }

        public string GetFlashFWVer(int devidx)
        {
            string strver = "";
            // As in GetDevFWVer, the index is appended without any mapping of negative values.
            if (supportdevnum == 0)
                strver = rs.GetObject("FlashFWVer").ToString();
            else
                strver = rs.GetObject("FlashFWVer" + devidx).ToString();

            return strver;
        }

        /// <summary>
        /// Firmware version read back from the device after an update.
        /// </summary>
        public string ActDevFWVer { get; set; }

        /// <summary>
        /// The read-back version compared with the package's; below 0 means older.
        /// </summary>
        public int DevSameVer { get; set; }

        /// <summary>
        /// Key of a value the updater reads: the bare key without DeviceNum, whatever the index;
        /// with DeviceNum the 1-based index, where an index below 1 (the updater keeps -1) means
        /// device 1.
        /// </summary>
        private string DevKey(string key, int devidx)
        {
            if (supportdevnum == 0)
                return key;
            return key + (devidx < 1 ? 1 : devidx);
        }

        public float GetBLVer(int devidx)
        {
            // InvariantCulture makes a string such as "1.5" parse with a dot as the decimal
            // separator whatever the machine's locale; a missing key gives 0.
            return Convert.ToSingle(rs.GetObject(DevKey("BLVer", devidx)), CultureInfo.InvariantCulture);
        }

        public int GetDevFWType(int devidx)
        {
            return Convert.ToInt32(rs.GetObject(DevKey("DevFWType", devidx)));
        }

        public uint GetDevFWLineNum(int devidx)
        {
            return Convert.ToUInt32(rs.GetObject(DevKey("DevFWLineNum", devidx)));
        }

        /// <summary>
        /// One line of the Intel HEX image, e.g. "DevFWLine_0" or "DevFWLine2_0".
        /// </summary>
        public string GetDevFWLine(int devidx, int line)
        {
            return rs.GetObject(DevKey("DevFWLine", devidx) + "_" + line).ToString();
        }

        public int GetDevType(int devidx)
        {
            int iType = 0;
            // Same selection as GetPID: with DeviceNum a negative index reads "DevType1", and
            // without DeviceNum "DevType" is read for any index.
            if (devidx < 0 && supportdevnum != 0)
                iType = Convert.ToInt32(rs.GetObject("DevType" + 1));
            else if (supportdevnum == 0)
                iType = Convert.ToInt32(rs.GetObject("DevType"));
            else
                iType = Convert.ToInt32(rs.GetObject("DevType" + devidx));
            return iType;
        }
    }
}
