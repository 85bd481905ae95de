/*
 * Shows the outcome of one device-pairing attempt in its own window. The constructor stores its
 * arguments and branches on the result code. A positive code builds a success view: a per-product
 * image, a message chosen by the version comparison and an optional updater link. Zero or a
 * negative code builds a failure view with a warning image and a message chosen by that code. The
 * button handlers then close the window, go back to device selection, or reopen pairing at the
 * stored step. The Hyperlink_Click handler reads the link that PairingSuccess stored in
 * _updaterHyperlink.
 */
using NordaRio.Resx;
using NordaRio.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NordaRio.Views
{
    /// <summary>
    /// Interaction logic for PairingResultView.xaml
    /// </summary>
    public partial class PairingResultView : Window
    {
        /// <summary>
        /// Starts empty, so a product that matches no branch, or whose branch sets no link, keeps
        /// the hyperlink hidden and makes Hyperlink_Click do nothing.
        /// </summary>
        private string _updaterHyperlink = "";
        private string _productName;
        private DeviceSolution _deviceSolution;
        /// <summary>
        /// Pairing result code: any value above zero counts as success, while 0, -1 and -2 select
        /// specific failure messages.
        /// </summary>
        private int _resultNum;
        /// <summary>
        /// Kept only so a retry can hand it back to PairingView, letting the new attempt start at
        /// the same step.
        /// </summary>
        private int _pairingStartStepNum;
        /// <summary>
        /// Only its sign is used: 0 shows the congratulation text, a positive value shows the
        /// update prompt plus the link if one exists, and a negative value shows the prompt alone.
        /// </summary>
        private int _versionCompare;
        
        public PairingResultView(string devName, DeviceSolution deviceSolution, int resultNum, int pairingStartStepNum, int versionCompare = 0)
        {   
            // Must run before anything else here, because the named controls set below do not
            // exist until the XAML is loaded.
            InitializeComponent();

            lb_CurrentTitle.Content = devName;

            _productName = devName;
            _deviceSolution = deviceSolution;
            _resultNum = resultNum;
            _pairingStartStepNum = pairingStartStepNum;
            _versionCompare = versionCompare;

            // Only a strictly positive code is success; for example resultNum 1 goes to
            // PairingSuccess, while 0 or -1 goes to PairingFailed.
            if (_resultNum > 0)
            {
                PairingSuccess();
            }
            else
            {
                PairingFailed();
            }
        }

        /// <summary>
        /// Pairing Success Events
        /// </summary>
        private void PairingSuccess()
        {
            // Each branch compares devName against a resource string with ordinary string
            // equality, so the name must match exactly. The first match wins. If nothing matches,
            // image_dev keeps whatever the XAML set and the link stays empty.
            if (_productName == StrResource.DAV2pro)
            {
                // Relative URI into the application's Images folder; each branch pairs one image
                // with one updater address.
                image_dev.Source = new BitmapImage(new Uri("/Images/DeathAdder V2 Pro (Lily Wireless).png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/DeathAdderV2Pro/win/DeathAdderV2Pro_007D007C_FirmwareUpdater_v2.05.01_r1.exe";
            }
            else if (_productName == StrResource.DAV2Xhyperspeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/DEATHADDER V2 X HYPERSPEED (Lilith).png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/DeathAdderV2XHyperSpeed/win/DeathAdder%20V2%20X%20HyperSpeed_FirmwareUpdater_v1.01.00_r2.exe";
            }
            else if (_productName == StrResource.nagapro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/Naga Pro (Aria T1).png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/NagaPro/win/NagaPro_0090008F_FirmwareUpdater_v2.03.02_r1.exe";
            }
            else if (_productName == StrResource.orochiV2)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/Orochi V2.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/Orochi%20V2/win/F635A2BDDFFDCBED6D546DFC233651C8/OrochiV2_00940095_FirmwareUpdater_v1.03.00_r2.exe";
            }
            else if (_productName == StrResource.proclickmini)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/Pro Click Mini.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/ProClickMini/win/0A3A425AE93662E9887DF8EF50DD663D/ProClickMini_009A009B_FirmwareUpdater_v1.01.00_r1.exe";
            }
            else if (_productName == StrResource.blackwidowV3pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BLACKWIDOW V3 PRO.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/BlackWidow%20V3%20Pro/win/BlackWidowV3Pro_025C025A_FirmwareUpdater_v3.02.01_r1.exe";
            }
            else if (_productName == StrResource.blackwidowV3minihyperspeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BlackWidow V3 Mini hyperspeed.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/BlackWidowV3MiniHyperspeed/win/BlackwidowV3MiniHyperspeed_02710258_FirmwareUpdater_v2.03.01_r1.exe";
            }
            else if (_productName == StrResource.viperV2pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/ViperV2Pro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/Viper%20V2%20Pro/win/ViperV2Pro_00A600A5_FirmwareUpdater_v2.01.01_r1.exe";
            }
            else if (_productName == StrResource.basiliskV3pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskV3Pro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/BasiliskV3Pro/win/BasiliskV3Pro_00AB00AA_FirmwareUpdater_v2.00.03_r1.exe";
            }
            else if (_productName == StrResource.deathAdderV3pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/DeathAdderV3Pro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/DeathAdderV3Pro/win/DeathAdderV3Pro_00B700B6_FirmwareUpdater_v2.01.01_r1.exe";
            }
            else if (_productName == StrResource.deathStalkerV2pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/DeathStalkerV2Pro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/DeathStalkerV2Pro/win/69E070C02C61B807D5444E58AF080946/DeathStalkerV2Pro_02900292_FirmwareUpdater_v1.04.02_r3.exe";
            }
            else if (_productName == StrResource.deathStalkerV2proTkl)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/DeathStalkerV2ProTenkeyless.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/DeathStalkerV2ProTenkeyless/win/DeathStalkerV2ProTenkeyless_02960298_FirmwareUpdater_v1.06.01_r1.exe";
            }
            else if (_productName == StrResource.nagaV2pro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/NagaV2Pro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/NagaV2Pro/win/NagaV2Pro_00A800A7_FirmwareUpdater_v1.02.01_r1.exe";
            }
            else if (_productName == StrResource.nagaV2HyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/NagaV2HyperSpeed.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/NagaV2HyperSpeed/win/NagaV2HyperSpeed_00B400B5_FirmwareUpdater_v1.01.00_r2.exe";
            }
            else if (_productName == StrResource.cobraPro)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/CobraPro.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers/CobraPro/win/CobraPro_00B000AF_FirmwareUpdater_v2.01.00_r1.exe";
            }
            else if (_productName == StrResource.basiliskV3XHyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskV3XHyperspeed.png", UriKind.Relative));
                // Set to empty on purpose, so even a positive version comparison will not reveal
                // the hyperlink for this product.
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.viperV3HyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/ViperV3HyperSpeed.png", UriKind.Relative));
                _updaterHyperlink = "https://downloads.vendor.example/drivers//ViperV3HyperSpeed//win//ViperV3HyperSpeed_00B8_FirmwareUpdater_v2.00.01_r1.exe";
            }
            else if (_productName == StrResource.basiliskXHyperSpeed)
            {
                // Sets no link, so the field keeps its initial empty value and the hyperlink stays
                // hidden.
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskXHyperSpeed.png", UriKind.Relative));
            }
            else if (_productName == StrResource.deathAdderV3HyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/DeathAdderV3HyperSpeed.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.blackwidowV4minihyperspeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BlackWidow V4 Mini hyperspeed.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.basiliskV3Pro35K)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskV3Pro35K.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.proClickV2VerticalEdition)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/ProClickV2VerticalEdition.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.proClickV2)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/ProClickV2.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.basiliskMobile)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskMobile.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.basiliskV3Pro35KPhantom)
            {
                // This is the only branch that also replaces the description label text.
                lb_Description.Content = StrResource.baV3proDescription;
                image_dev.Source = new BitmapImage(new Uri("/Images/BasiliskV3Pro35KPhantom.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.BlackwidowV4LowProfileHyperSpeed)
            {
                // Uses the same image as the protypeergo branch below; cobraHyperSpeed likewise
                // reuses the CobraPro image.
                image_dev.Source = new BitmapImage(new Uri("/Images/XenaT2_Home.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.BlackwidowV4LowProfileTenkeylessHyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/XenaT2TKL_Home.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.BlackwidowV4TenkeylessHyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/SelenaT2TKL_Home.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.viperV3ProSE)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/ViperV3ProSE@2x.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.protypeergo)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/XenaT2_Home.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            else if (_productName == StrResource.cobraHyperSpeed)
            {
                image_dev.Source = new BitmapImage(new Uri("/Images/CobraPro.png", UriKind.Relative));
                _updaterHyperlink = "";
            }
            // The success text is set after the product chain, so it applies whether or not a
            // product branch matched.
            lb_success.Content = StrResource.success;

            if (_versionCompare == 0)
            {
                tb_message.Text = StrResource.congratulationmessage;
                
            }
            else if (_versionCompare > 0)
            {
                tb_message.Text = StrResource.promptusertoupdate;
                // The link appears only when both conditions hold. For example, versionCompare 1
                // with a product whose link is empty shows the update prompt with no link.
                if (!string.IsNullOrEmpty(_updaterHyperlink))
                {
                    tb_Hyperlink.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // A negative comparison gets the same prompt as a positive one, but the hyperlink
                // is never made visible here.
                tb_message.Text = StrResource.promptusertoupdate;
            }
            // On success the Back button is disabled, so closing the window is the only way out.
            btn_Back.IsEnabled = false;
            
        }

        /// <summary>
        /// Pairing failed Events
        /// </summary>
        private void PairingFailed()
        {
            // The product image is replaced by a warning icon whatever product was passed in.
            image_dev.Source = new BitmapImage(new Uri("/Images/ExclamationCircle.png", UriKind.Relative));
            lb_success.Content = StrResource.pairfail;
            // Tag is set only on failure; the success path leaves it untouched.
            lb_success.Tag = 0;

            // Each known code picks a message. Any other negative value, such as -3, leaves
            // tb_message at its XAML value.
            if (_resultNum == 0)
            {
                tb_message.Text = StrResource.strpairretry;
            }
            else if (_resultNum == (-1))
            {
                tb_message.Text = StrResource.checkdongle;
            }
            else if (_resultNum == (-2))
            {
                // Code -2 sets a message only for the two wired solutions; any other solution
                // leaves the message unset.
                if (_deviceSolution == DeviceSolution.WiredMouse)
                {
                    tb_message.Text = StrResource.checkmouse;
                }
                else if (_deviceSolution == DeviceSolution.WiredKeyboard)
                {
                    tb_message.Text = StrResource.checkkeyboard;
                }
            }


            // Relabels the same Close button as retry; Btn_Close_Click repeats the _resultNum test
            // to decide which action to take.
            btn_Close.Content = StrResource.retry;
        }

        /// <summary>
        /// Clicking the image closes the window without opening any other view.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the Return key closes; all other keys are ignored.
        /// </summary>
        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Close();
            }
        }

        /// <summary>
        /// DragMove lets the user drag the window from any point. It throws
        /// InvalidOperationException if the left button is no longer down, and any exception is
        /// swallowed here so a click never ends in an error.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Only forwards to the base handler and adds no behaviour of its own.
            base.OnMouseLeftButtonUp(e);
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // The selection window is created and shown before this one closes, so the user moves
            // straight back to choosing a device.
            SelectDevView selectDevView = new SelectDevView();
            selectDevView.Show();

            Close();
        }

        private void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // After a success the button just closes the window. After a failure it acts as retry
            // and reopens PairingView with the same product name and start step.
            if (_resultNum > 0)
            {
                Close();
            }
            else
            {
                PairingView pairingView = new PairingView(_productName, _pairingStartStepNum);
                pairingView.Show();

                Close();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Guards against an empty link, which PairingSuccess leaves in place for products
            // without an updater. The address is handed to Process.Start as is.
            if (!string.IsNullOrEmpty(_updaterHyperlink))
            {
                System.Diagnostics.Process.Start(_updaterHyperlink);
            }
        }

        private void lb_CurrentTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Label lb = sender as Label;
            // The threshold is in device-independent units; for example an ActualWidth of 1250
            // sets the font to 40. Nothing ever resets the size, so it stays at 40 even if the
            // label later shrinks.
            if (lb.ActualWidth > 1200)
            {
                lb.FontSize = 40;
            }
        }
    }
}
