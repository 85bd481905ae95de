/*
 * Fills a DeviceInfo with what a pairing flow needs for one named device: a device class, dongle
 * and device VID/PID constants, the full path of a firmware resource file, and an ordered set of
 * on-screen pairing steps. The one public method matches DeviceInfo.DeviceName against StrResource
 * strings and passes the object to at most one private builder. Each builder writes straight into
 * that object and adds step entries keyed 1, 2, 3 and so on to PairingStepDetailDic, with
 * PairingStepNum set to the number of entries it adds. Wired mice and keyboards set both VID/PIDs
 * and get two or three steps; wireless mice set only the dongle VID/PID and get four steps.
 * Nothing is returned, so callers read the results back from the same DeviceInfo.
 */
using NordaRio.Resx;
using System;
using System.Windows.Media.Imaging;

namespace NordaRio.Utility
{
    /// <summary>
    /// Has no fields, so one instance can configure any number of DeviceInfo objects, one after
    /// another; all state lives in the object passed in.
    /// </summary>
    internal class PairingFactory
    {
        /// <summary>
        /// Matches DeviceName with string ==, which is an ordinal, case-sensitive comparison, so
        /// the name must equal the StrResource text exactly, including spacing. Branches are tried
        /// from top to bottom as one else-if chain, so at most one builder runs. If two resource
        /// entries ever held the same text, the earlier branch would win. An unmatched name falls
        /// through every branch and leaves deviceInfo unchanged, with no error raised. Callers that
        /// need to know whether a match happened must check the fields themselves, for example a
        /// PairingStepNum that is still unset. A null deviceInfo fails on the first DeviceName
        /// read.
        /// </summary>
        public void ConfigureDevicePairingInfo(DeviceInfo deviceInfo)
        {
            // First branch: the wired-mouse, two-step case. The return after each builder call
            // only ends the method early; the chain would end there anyway.
            if (deviceInfo.DeviceName == StrResource.DAV2pro)
            {
                ConfigureDAV2Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.DAV2Xhyperspeed)
            {
                ConfigureDAV2XHyperspeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.nagapro)
            {
                ConfigureNagaPro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.orochiV2)
            {
                ConfigureOrochiV2(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.proclickmini)
            {
                ConfigureProClickMini(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.blackwidowV3pro)
            {
                ConfigureBlackWidowV3Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.blackwidowV3minihyperspeed)
            {
                // This branch has no return, unlike most others, but the else-if chain skips every
                // later branch, so the behaviour is the same.
                ConfigureBlackWidowV3MiniHyperspeed(deviceInfo);
            }
            else if (deviceInfo.DeviceName == StrResource.viperV2pro)
            {
                ConfigureViperV2Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskV3pro)
            {
                ConfigureBasiliskV3Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.deathAdderV3pro)
            {
                ConfigureDeathAdderV3Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.deathStalkerV2pro)
            {
                ConfigureDeathStalkerV2Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.deathStalkerV2proTkl)
            {
                ConfigureDeathStalkerV2ProTenkeyless(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.nagaV2pro)
            {
                ConfigureNagaV2Pro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.nagaV2HyperSpeed)
            {
                ConfigureNagaV2HyperSpeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.cobraPro)
            {
                ConfigureCobraPro(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskV3XHyperSpeed)
            {
                ConfigureBasiliskV3XHyperSpeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.viperV3HyperSpeed)
            {
                ConfigureViperV3HyperSpeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskXHyperSpeed)
            {
                ConfigureBasiliskXHyperSpeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.deathAdderV3HyperSpeed)
            {
                ConfigureDeathAdderV3HyperSpeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.blackwidowV4minihyperspeed)
            {
                ConfigureBlackWidowV4MiniHyperspeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskV3Pro35K)
            {
                ConfigureBasiliskV3Pro35K(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.proClickV2VerticalEdition)
            {
                ConfigureProClickV2VerticalEdition(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.proClickV2)
            {
                ConfigureProClickV2(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskMobile)
            {
                ConfigureBasiliskMobile(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.basiliskV3Pro35KPhantom)
            {
                ConfigureBasiliskV3Pro35KPhantom(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.BlackwidowV4LowProfileHyperSpeed)
            {
                ConfigureBlackWidowV4LpHyperspeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.BlackwidowV4LowProfileTenkeylessHyperSpeed)
            {
                ConfigureBlackwidowV4LpTenkeylessHyperspeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.BlackwidowV4TenkeylessHyperSpeed)
            {
                ConfigureBlackwidowV4TenkeylessHyperspeed(deviceInfo);
                return;
            }
            else if (deviceInfo.DeviceName == StrResource.viperV3ProSE)
            {
                // The last two branches also have no return; control simply reaches the end of the
                // method after the builder finishes.
                ConfigureViperV3ProSE(deviceInfo);
            }
            else if (deviceInfo.DeviceName == StrResource.cobraHyperSpeed)
            {
                ConfigureCobraHyperSpeed(deviceInfo);
            }
        }

        /// <summary>
        /// Two-step wired-mouse builder. It sets both the dongle VID/PID and the mouse VID/PID,
        /// where the wireless builders set only the dongle. Step 1 asks the user to plug in the
        /// dongle and step 2 to connect the mouse, with a device-specific picture for step 2. Every
        /// other two-step wired-mouse builder repeats this shape and changes only the constants,
        /// the firmware file name and the step-2 image.
        /// </summary>
        private void ConfigureDAV2Pro(DeviceInfo deviceInfo)
        {
            // DeviceSolution is the only field that separates wired mice, wireless mice and
            // keyboards; later readers of DeviceInfo see only this value, not the device name.
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.DAV2Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.DAV2Pro_Mouse_VidPid;
            // Builds an absolute path by plain concatenation, so it relies on BaseDirectory
            // already ending in a path separator. Whether the file exists is not checked here; a
            // missing file shows up only when something reads FwResource.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DAV2Pro.resources";
            // Must equal the number of entries added below: two entries, keys 1 and 2, so 2.
            // Changing one without the other leaves the count and the entries out of step.
            deviceInfo.PairingStepNum = 2;
            // Each step is a new PairingStepDetail object, so no step is shared between devices or
            // between calls.
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            // The image is addressed by a relative URI under /Images, not by a file-system path
            // like FwResource. A new BitmapImage is created on each call on the calling thread.
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            // The key is the step's position in the flow. Keys start at 1, not 0, and run up to
            // PairingStepNum. Calling a builder twice on the same DeviceInfo would add key 1
            // again.
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DAV2Pro_Step2.png", UriKind.Relative));
            // connmouse is the closing tip for the wired-mouse builders, shown once the dongle
            // from step 1 is in.
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Four-step wireless-mouse builder. Only DongleVidPid is set, so DeviceVidPid keeps
        /// whatever value the object already held. The steps are: remove the dongle, put the mouse
        /// into wireless mode, put it into pairing mode, then plug the dongle back in. The other
        /// wireless builders follow the same order with their own images and, in places, other tip
        /// strings.
        /// </summary>
        private void ConfigureDAV2XHyperspeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.DAV2XHyperspeed_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DAV2XHyperspeed.resources";
            // Four entries follow, keys 1 to 4, so 4.
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            // Step 1 shows the shared RemoveDongle picture, which is the same for every wireless
            // builder.
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DAV2Xhyperspeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/DAV2Xhyperspeed_Step3.png", UriKind.Relative));
            // Joins two resource strings with no separator, so any space or line break between the
            // pairing-mode instruction and the follow-up text must come from the resource text
            // itself.
            step3.ActionTips = StrResource.intopairingmode + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            // Step 4 reuses the ConnDongle picture and the plug-in tip that wired builders show as
            // step 1, so re-inserting the dongle is the last action of the wireless flow.
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Two-step wired-mouse builder with the same structure and tips as the other two-step
        /// wired mice; only the constants, the firmware file name and the step-2 image are specific
        /// to it.
        /// </summary>
        private void ConfigureNagaPro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.NagaPro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.NagaPro_Mouse_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\NagaPro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/NagaPro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Four-step wireless-mouse builder, distinct in that its step 2 carries an SVG instead of
        /// a bitmap; the other three steps use bitmaps as usual.
        /// </summary>
        private void ConfigureOrochiV2(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.OrochiV2_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\OrochiV2.resources";
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            // Step 2 sets Svg rather than Image, so Image stays at whatever a new
            // PairingStepDetail starts with.
            step2.Svg = new Uri("/Images/OrochiV2_Step2.svg", UriKind.Relative);
            // IsSVG marks which of Svg or Image this step carries; every other step in this class
            // leaves it unset.
            step2.IsSVG = true;
            // Caps the drawn SVG at 175 in height and 155 in width. These limits are set only for
            // this step, and only alongside IsSVG.
            step2.SvgMaxHeight = 175;
            step2.SvgMaxWidth = 155;
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/OrochiV2_Step3.png", UriKind.Relative));
            // Uses the plain intopairingmode instruction, the same as two other wireless builders;
            // others swap in a numbered variant.
            step3.ActionTips = StrResource.intopairingmode + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Four-step wireless-mouse builder using the standard remove, wireless mode, pairing mode,
        /// plug-in order and the plain intopairingmode instruction. Only the dongle constant, the
        /// firmware file and the step-2 and step-3 images are its own.
        /// </summary>
        private void ConfigureProClickMini(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.ProClickMini_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ProClickMini.resources";
            // Four steps, matching keys 1 to 4 added below.
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/ProClickMini_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/ProClickMini_Step3.png", UriKind.Relative));
            // The pairing-mode tip is again a concatenation with no separator, the same as in the
            // other wireless builders.
            step3.ActionTips = StrResource.intopairingmode + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Two-step wired-mouse builder: plug in the dongle, then connect the mouse, with both
        /// VID/PIDs set.
        /// </summary>
        private void ConfigureViperV2Pro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.ViperV2Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.ViperV2Pro_Mouse_VidPid;
            // The firmware file name matches the method name, which keeps one resource file per
            // supported device under FWResources.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ViperV2Pro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/ViperV2Pro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder in the common shape; its step-2 picture is the only
        /// device-specific image.
        /// </summary>
        private void ConfigureBasiliskV3Pro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.BasiliskV3Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.BasiliskV3Pro_Mouse_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskV3Pro.resources";
            // Two wired steps, so the dictionary ends with keys 1 and 2 only.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskV3Pro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder; both the dongle and mouse VID/PID come from Common
        /// constants named after the device.
        /// </summary>
        private void ConfigureDeathAdderV3Pro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.DeathAdderV3Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.DeathAdderV3Pro_Mouse_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DeathAdderV3Pro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DeathAdderV3Pro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder. Its firmware file and step-2 image follow the same
        /// name-based scheme as the other builders.
        /// </summary>
        private void ConfigureNagaV2Pro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.NagaV2Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.NagaV2Pro_Mouse_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\NagaV2Pro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/NagaV2Pro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Four-step wireless-mouse builder that differs from the base wireless flow only in its
        /// step-3 instruction.
        /// </summary>
        private void ConfigureNagaV2HyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.NagaV2HyperSpeed_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\NagaV2HyperSpeed.resources";
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/NagaV2HyperSpeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/NagaV2HyperSpeed_Step3.png", UriKind.Relative));
            // Uses intopairingmode1 instead of intopairingmode, then appends the same
            // showpairingmode text, so only the first part of the tip differs from the base
            // wireless flow.
            step3.ActionTips = StrResource.intopairingmode1 + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Two-step wired-mouse builder in the common plug-in-dongle, connect-mouse shape.
        /// </summary>
        private void ConfigureCobraPro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.CobraPro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.CobraPro_Mouse_VidPid;
            // Firmware path under the application base directory, built the same way as in every
            // builder, so moving the FWResources folder affects all devices at once.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\CobraPro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/CobraPro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Four-step wireless-mouse builder that uses the intopairingmode2 instruction at step 3;
        /// two more wireless builders share that variant.
        /// </summary>
        private void ConfigureBasiliskV3XHyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.BasiliskV3XHyperSpeed_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskV3XHyperSpeed.resources";
            // Four entries follow, keys 1 to 4.
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskV3XHyperspeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/BasiliskV3XHyperspeed_Step3.png", UriKind.Relative));
            // intopairingmode2 followed by showpairingmode; the ViperV3HyperSpeed and
            // BasiliskXHyperSpeed builders join the same pair.
            step3.ActionTips = StrResource.intopairingmode2 + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Four-step wireless-mouse builder and the only one whose step 2 tells the user to switch
        /// the mouse on rather than to enter wireless mode. Step 3 uses the intopairingmode2
        /// variant.
        /// </summary>
        private void ConfigureViperV3HyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.ViperV3HyperSpeed_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ViperV3HyperSpeed.resources";
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/ViperV3HyperSpeed_Step2.png", UriKind.Relative));
            // switchOnMouse replaces intowirelessmode here; the step still sits at key 2, so the
            // order of the flow is unchanged.
            step2.ActionTips = StrResource.switchOnMouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/ViperV3HyperSpeed_Step3.png", UriKind.Relative));
            step3.ActionTips = StrResource.intopairingmode2 + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Four-step wireless-mouse builder, the same as the intopairingmode2 group, with its own
        /// step-2 and step-3 images.
        /// </summary>
        private void ConfigureBasiliskXHyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WirelessMouse;
            deviceInfo.DongleVidPid = Common.BasiliskXHyperSpeed_Dongle_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskXHyperSpeed.resources";
            // PairingStepNum 4 matches the four Add calls below.
            deviceInfo.PairingStepNum = 4;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/RemoveDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.removedongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskXHyperSpeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.intowirelessmode;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/BasiliskXHyperSpeed_Step3.png", UriKind.Relative));
            // Same pairing-mode text pair as the other intopairingmode2 builders.
            step3.ActionTips = StrResource.intopairingmode2 + StrResource.showpairingmode;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
            PairingStepDetail step4 = new PairingStepDetail();
            step4.Step = StrResource.step4;
            step4.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step4.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(4, step4);
        }

        /// <summary>
        /// Set up as a wired mouse. It sets the mouse VID/PID and uses the two-step plug-in flow,
        /// not the four-step wireless one, whatever its name suggests.
        /// </summary>
        private void ConfigureDeathAdderV3HyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.DeathAdderV3HyperSpeed_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.DeathAdderV3HyperSpeed_Mouse_VidPid;
            // The firmware file name follows the method name, like every other builder.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DeathAdderV3HyperSpeed.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DeathAdderV3HyperSpeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder. Its constants, firmware file and step-2 image are separate
        /// from those of the similarly named Phantom builder further down.
        /// </summary>
        private void ConfigureBasiliskV3Pro35K(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.BasiliskV3Pro35K_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.BasiliskV3Pro35K_Mouse_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskV3Pro35K.resources";
            // Two steps, keys 1 and 2.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskV3Pro35K_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Three-step wired-mouse builder: plug in the dongle, switch the mouse to wired, then
        /// connect it. The extra middle step is why PairingStepNum is 3 here.
        /// </summary>
        private void ConfigureProClickV2VerticalEdition(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.ProClickV2VerticalEdition_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.ProClickV2VerticalEdition_Mouse_Vidpid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ProClickV2VerticalEdition.resources";
            // Three entries follow, keys 1 to 3.
            deviceInfo.PairingStepNum = 3;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/ProClickV2VerticalEdition_Step2.png", UriKind.Relative));
            // switchWired at key 2 pushes the connmouse tip to key 3, where the two-step builders
            // have it at key 2.
            step2.ActionTips = StrResource.switchWired;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/ProClickV2VerticalEdition_Step3.png", UriKind.Relative));
            step3.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
        }

        /// <summary>
        /// Three-step wired-mouse builder with the same plug-in, switch-to-wired, connect order as
        /// the vertical-edition builder, using its own constants and images.
        /// </summary>
        private void ConfigureProClickV2(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.ProClickV2_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.ProClickV2_Mouse_Vidpid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ProClickV2.resources";
            deviceInfo.PairingStepNum = 3;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/ProClickV2_Step2.png", UriKind.Relative));
            // Middle step: switch the mouse to wired before connecting it at step 3.
            step2.ActionTips = StrResource.switchWired;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
            PairingStepDetail step3 = new PairingStepDetail();
            step3.Step = StrResource.step3;
            step3.Image = new BitmapImage(new Uri("/Images/ProClickV2_Step3.png", UriKind.Relative));
            step3.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(3, step3);
        }

        /// <summary>
        /// Two-step wired-mouse builder in the common shape.
        /// </summary>
        private void ConfigureBasiliskMobile(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.BasiliskMobile_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.BasiliskMobile_Mouse_Vidpid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskMobile.resources";
            // Two steps, keys 1 and 2.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskMobile_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder with its own VID/PID constants and firmware file, apart
        /// from the non-Phantom 35K builder.
        /// </summary>
        private void ConfigureBasiliskV3Pro35KPhantom(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.BasiliskV3Pro35KPhantom_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.BasiliskV3Pro35KPhantom_Mouse_Vidpid;
            // A separate firmware file from the non-Phantom variant, so each of the two can change
            // alone.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BasiliskV3Pro35KPhantom.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BasiliskV3Pro35KPhantom_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder whose step 2 shows the generic connMouse picture rather
        /// than a device-specific one.
        /// </summary>
        private void ConfigureViperV3ProSE(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.ViperV3ProSE_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.ViperV3ProSE_Mouse_Vidpid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\ViperV3ProSE.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            // A shared, device-neutral image path; any change to connMouse.png affects only this
            // builder as the code stands.
            step2.Image = new BitmapImage(new Uri("/Images/connMouse.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-mouse builder in the common shape; the device-specific parts are the
        /// Common constants, the firmware file and the step-2 image.
        /// </summary>
        private void ConfigureCobraHyperSpeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredMouse;
            deviceInfo.DongleVidPid = Common.CobraHyperSpeed_Dongle_Vidpid;
            deviceInfo.DeviceVidPid = Common.CobraHyperSpeed_Mouse_Vidpid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\CobraHyperSpeed.resources";
            // Two steps, keys 1 and 2.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/CobraHyperSpeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connmouse;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder. It sets DeviceSolution to WiredKeyboard and takes the
        /// device VID/PID from a keyboard constant. Step 2 tells the user to connect the keyboard
        /// instead of a mouse; step 1 is the same plug-in-dongle step as for mice.
        /// </summary>
        private void ConfigureBlackWidowV3Pro(DeviceInfo deviceInfo)
        {
            // WiredKeyboard is set by all keyboard builders and never by the mouse builders.
            deviceInfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceInfo.DongleVidPid = Common.BlackwidowV3Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.BlackwidowV3Pro_Keyboard_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV3Pro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BlackWidowV3Pro_Step2.png", UriKind.Relative));
            // connkeyboard is the keyboard counterpart of the connmouse tip at the same key.
            step2.ActionTips = StrResource.connkeyboard;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder in the same shape, with its own keyboard VID/PID,
        /// firmware file and step-2 image.
        /// </summary>
        private void ConfigureBlackWidowV3MiniHyperspeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceInfo.DongleVidPid = Common.BlackwidowV3MiniHyperspeed_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.BlackwidowV3MiniHyperspeed_Keyboard_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV3MiniHyperspeed.resources";
            // Two steps, keys 1 and 2.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BlackWidowV3MiniHyperspeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connkeyboard;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder: plug in the dongle, then connect the keyboard.
        /// </summary>
        private void ConfigureDeathStalkerV2Pro(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceInfo.DongleVidPid = Common.DeathStalkerV2Pro_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.DeathStalkerV2Pro_Keyboard_VidPid;
            // One firmware file per keyboard, named after the method.
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DeathStalkerV2Pro.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DeathStalkerV2Pro_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connkeyboard;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder for the tenkeyless variant. Its constants and firmware
        /// file are separate from the full-size builder above.
        /// </summary>
        private void ConfigureDeathStalkerV2ProTenkeyless(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceInfo.DongleVidPid = Common.DeathStalkerV2ProTenkeyless_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.DeathStalkerV2ProTenkeyless_Keyboard_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\DeathStalkerV2ProTenkeyless.resources";
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/DeathStalkerV2ProTenkeyless_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connkeyboard;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder. Its step-2 image path is the same file the V3 mini
        /// builder uses, while the VID/PID constants and firmware file are its own.
        /// </summary>
        private void ConfigureBlackWidowV4MiniHyperspeed(DeviceInfo deviceInfo)
        {
            deviceInfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceInfo.DongleVidPid = Common.BlackwidowV4MiniHyperSpeed_Dongle_VidPid;
            deviceInfo.DeviceVidPid = Common.BlackwidowV4MiniHyperSpeed_Keyboard_VidPid;
            deviceInfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV4MiniHyperspeed.resources";
            // Two steps, keys 1 and 2.
            deviceInfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceInfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/BlackWidowV3MiniHyperspeed_Step2.png", UriKind.Relative));
            step2.ActionTips = StrResource.connkeyboard;
            deviceInfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder whose step-2 tip adds an instruction to move the
        /// keyboard's mode switch to wired after the connect tip.
        /// </summary>
        private void ConfigureBlackWidowV4LpHyperspeed(DeviceInfo deviceinfo)
        {
            deviceinfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceinfo.DongleVidPid = Common.BlackwidowV4LowProfileHyperSpeed_Dongle_VidPid;
            deviceinfo.DeviceVidPid = Common.BlackwidowV4LowProfileHyperSpeed_Keyboard_VidPid;
            deviceinfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV4LowProfileHyperSpeed.resources";
            deviceinfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceinfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/XenaT2_Step2.png", UriKind.Relative));
            // Joins the two resource strings with a single space. This and the next two builders
            // are the only ones that add a separator themselves; the other concatenated tips rely
            // on the resource text.
            step2.ActionTips = StrResource.connkeyboard + " " + StrResource.switchmodetowired;
            deviceinfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder with the same combined connect-and-switch tip at step 2,
        /// using the tenkeyless constants, firmware file and image.
        /// </summary>
        private void ConfigureBlackwidowV4LpTenkeylessHyperspeed(DeviceInfo deviceinfo)
        {
            deviceinfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceinfo.DongleVidPid = Common.BlackwidowV4LowProfileTenkeylessHyperSpeed_Dongle_VidPid;
            deviceinfo.DeviceVidPid = Common.BlackwidowV4LowProfileTenkeylessHyperSpeed_Keyboard_VidPid;
            deviceinfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV4LowProfileTenkeylessHyperSpeed.resources";
            // Two steps, keys 1 and 2.
            deviceinfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceinfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/XenaT2TKL_Step2.png", UriKind.Relative));
            // Same space-joined tip as the low-profile builder above, so spacing between the two
            // sentences is fixed here, not in the resources.
            step2.ActionTips = StrResource.connkeyboard + " " + StrResource.switchmodetowired;
            deviceinfo.PairingStepDetailDic.Add(2, step2);
        }

        /// <summary>
        /// Two-step wired-keyboard builder, the last in the chain, again pairing the connect tip
        /// with the switch-to-wired instruction at step 2.
        /// </summary>
        private void ConfigureBlackwidowV4TenkeylessHyperspeed(DeviceInfo deviceinfo)
        {
            deviceinfo.DeviceSolution = DeviceSolution.WiredKeyboard;
            deviceinfo.DongleVidPid = Common.BlackwidowV4TenkeylessHyperSpeed_Dongle_VidPid;
            deviceinfo.DeviceVidPid = Common.BlackwidowV4TenkeylessHyperSpeed_Keyboard_VidPid;
            deviceinfo.FwResource = AppDomain.CurrentDomain.BaseDirectory + "FWResources\\BlackwidowV4TenkeylessHyperSpeed.resources";
            // Two steps, keys 1 and 2, matching the Add calls below.
            deviceinfo.PairingStepNum = 2;
            PairingStepDetail step1 = new PairingStepDetail();
            step1.Step = StrResource.step1;
            step1.Image = new BitmapImage(new Uri("/Images/ConnDongle.png", UriKind.Relative));
            step1.ActionTips = StrResource.pulgdongle;
            deviceinfo.PairingStepDetailDic.Add(1, step1);
            PairingStepDetail step2 = new PairingStepDetail();
            step2.Step = StrResource.step2;
            step2.Image = new BitmapImage(new Uri("/Images/SelenaT2TKL_Step2.png", UriKind.Relative));
            // Connect tip, a space, then the switch-to-wired instruction, as in the two builders
            // above.
            step2.ActionTips = StrResource.connkeyboard + " " + StrResource.switchmodetowired;
            deviceinfo.PairingStepDetailDic.Add(2, step2);
        }
    }
}
