using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System;

namespace NordaRio.Utility
{
    /// <summary>
    /// Catalogue entry for one supported product, with its IDs, firmware resource and pairing
    /// steps.
    /// </summary>
    class DeviceInfo
    {
        public string DeviceName { get; set; } // Device name
        public DeviceSolution DeviceSolution { get; set; } // Specific device
        public VidPid DongleVidPid { get; set; } //Dongle VidPid
        public VidPid DeviceVidPid { get; set; } //Device VidPid
        public string FwResource { get; set; } //Fw resouce
        public int PairingStepNum { get; set; } // Pairing step
        /// <summary>
        /// Keyed by step number. The constructor creates it empty, so it is never null on a new
        /// instance.
        /// </summary>
        public Dictionary<int, PairingStepDetail> PairingStepDetailDic { get; set; } // Reierence <int, PairingStepDetail(astep, svg, image, isVisible)>

        public DeviceInfo()
        {
            PairingStepDetailDic = new Dictionary<int, PairingStepDetail>();
        }
    }

    /// <summary>
    /// One illustrated pairing step. It shows either a bitmap or an SVG, depending on IsSVG.
    /// </summary>
    class PairingStepDetail
    {
        public string Step { get; set; }
        public BitmapImage Image { get; set; }
        public Uri Svg { get; set; } // Add for svg image
        public int SvgMaxWidth { get; set; }
        public int SvgMaxHeight { get; set; }
        public bool IsSVG { get; set; } // false for not svg, true for svg.
        public string ActionTips { get; set; }
        public bool HadCompleted { get; set; }
        
        /// <summary>
        /// Defaults to bitmap mode. Zero max sizes mean no limit has been set.
        /// </summary>
        public PairingStepDetail()
        {
            IsSVG = false;
            SvgMaxWidth = 0;
            SvgMaxHeight = 0;
        }
    }


    class UC_DevClickInfo
    {
        public string Name { get; set; }
        public string ImageSource { get; set; }
    }
}
