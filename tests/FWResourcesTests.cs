/*
 * Opens every .resources firmware package that the NordaRio build puts in its output folder. It
 * checks that each one parses with bootloader version 2.0, firmware type 2, at least one line with
 * every line starting with ":", and a dongle as device 1.
 */
using System;
using System.IO;
using AnalyseFWResourceTool.Utility;
using Xunit;

namespace Program.Tests
{
    public class FWResourcesTests
    {
        [Fact]
        public void EveryPackageBuiltBesideNordaRioOpensForTheUpdater()
        {
            // The tests run from tests/bin/<Configuration>/net10.0/.
            DirectoryInfo testOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = testOutput.Parent.Name;
            // Four Parent steps go from net10.0 up to the repository root. The path then uses the
            // same configuration name, so NordaRio must be built in that configuration first.
            string folder = Path.Combine(testOutput.Parent.Parent.Parent.Parent.FullName,
                "NordaRio", "bin", configuration, "net48", "FWResources");

            string[] packages = Directory.GetFiles(folder, "*.resources");

            // Adding or removing a package means changing this count.
            Assert.Equal(30, packages.Length);
            foreach (string package in packages)
            {
                UpdateInfo info = new UpdateInfo(package);
                Assert.Equal(2.0f, info.GetBLVer(info.CurDevIndex));
                Assert.Equal(2, info.GetDevFWType(info.CurDevIndex));
                uint lineNum = info.GetDevFWLineNum(info.CurDevIndex);
                // The package path is the message, so a failure names the file.
                Assert.True(lineNum > 0, package);
                for (int line = 0; line < lineNum; line++)
                    Assert.StartsWith(":", info.GetDevFWLine(info.CurDevIndex, line));
                Assert.Equal((int)eDevType.Dongle, info.GetDevType(1));
            }
        }
    }
}
