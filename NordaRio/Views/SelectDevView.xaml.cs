/*
 * Presents a window of clickable device tiles built from two fixed tables, one for keyboards and
 * one for mice, and filtered by three category labels. Each label handler recolours the labels,
 * stores the chosen category and calls RefreshDeviceRegion, which rebuilds the grid from scratch
 * as rows of four tiles sorted by table key. Clicking a tile passes that tile's upper-cased
 * display name to UpdateFWView, shows that window and closes this one. The window can be dragged
 * from any point, and the close image closes it on a click or on Return.
 */
using NordaRio.Resx;
using NordaRio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NordaRio.Views
{
    /// <summary>
    /// Interaction logic for SelectDevView.xaml
    /// </summary>
    public partial class SelectDevView : Window
    {
        /// <summary>
        /// Written only when a tile is clicked; it holds the tile's DevProductName, which is the
        /// upper-cased localized name, not the table key.
        /// </summary>
        private string _productName = "";
        /// <summary>
        /// Green marks the selected category label and gray marks the other two; every label
        /// handler sets all three labels so that exactly one is green.
        /// </summary>
        private readonly SolidColorBrush _green = (SolidColorBrush)new BrushConverter().ConvertFrom("#44D62C");
        private readonly SolidColorBrush _gray = (SolidColorBrush)new BrushConverter().ConvertFrom("#CCCCCC");

        /// <summary>
        /// Keys decide uniqueness and the display order, because RefreshDeviceRegion sorts by key;
        /// values carry the localized tile name and a relative image URI that is resolved into a
        /// BitmapImage for each tile.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _keyboardsNamesDic = new Dictionary<string, UC_DevClickInfo>() {
            #region keyboards
            { "BLACKWIDOW V3 PRO",new UC_DevClickInfo(){Name= StrResource.blackwidowV3pro,ImageSource="/Images/BLACKWIDOW V3 PRO@2x.png" } },
            { "BLACKWIDOW V3 MINI HYPERSPEED",new UC_DevClickInfo(){Name=StrResource.blackwidowV3minihyperspeed,ImageSource="/Images/BlackWidow V3 Mini hyperspeed@2x.png" } },
            { "DEATHSTALKER V2 PRO",new UC_DevClickInfo(){Name=StrResource.deathStalkerV2pro,ImageSource="/Images/DeathStalkerV2Pro@2x.png" } },
            { "DEATHSTALKER V2 PRO TKL",new UC_DevClickInfo(){Name=StrResource.deathStalkerV2proTkl,ImageSource="/Images/DeathStalkerV2ProTenkeyless@2x.png" } },
            { "BLACKWIDOW V4 MINI HYPERSPEED",new UC_DevClickInfo(){Name=StrResource.blackwidowV4minihyperspeed,ImageSource="/Images/BlackWidow V4 Mini hyperspeed.png" } },
            { "BLACKWIDOW V4 LOWPROFILE HYPERSPEED",new UC_DevClickInfo(){Name=StrResource.BlackwidowV4LowProfileHyperSpeed,ImageSource="/Images/XenaT2_Home.png" } },
            { "BLACKWIDOW V4 LP TENKEYLESS HYPERSPEED",new UC_DevClickInfo(){Name=StrResource.BlackwidowV4LowProfileTenkeylessHyperSpeed,ImageSource="/Images/XenaT2TKL_Home.png" } },
            { "BLACKWIDOW V4 TENKELESS HYPERSPEED",new UC_DevClickInfo(){Name=StrResource.BlackwidowV4TenkeylessHyperSpeed,ImageSource="/Images/SelenaT2TKL_Home.png" } },
            #endregion
        };

        /// <summary>
        /// One key here differs from another only by a trailing space, so both entries stay
        /// distinct; trimming it would make this initializer throw on the duplicate key. The same
        /// key in both tables would make the ALL merge throw.
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _miceNamesDic = new Dictionary<string, UC_DevClickInfo>() {
            #region mice
            { "DEATHADDER V2 PRO",new UC_DevClickInfo(){Name =StrResource.DAV2pro,ImageSource = "/Images/DeathAdder V2 Pro (Lily Wireless)@2x.png" } },
            { "DEATHADDER V2 X HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.DAV2Xhyperspeed,ImageSource="/Images/DEATHADDER V2 X HYPERSPEED (Lilith)@2x.png" } },
            { "NAGA PRO",new UC_DevClickInfo(){Name =StrResource.nagapro,ImageSource="/Images/Naga Pro (Aria T1)@2x.png" } },
            { "OROCHI V2",new UC_DevClickInfo(){Name =StrResource.orochiV2,ImageSource ="/Images/Orochi V2@2x.png" } },
            { "PRO CLICK MINI",new UC_DevClickInfo(){Name =StrResource.proclickmini,ImageSource ="/Images/Pro Click Mini@2x.png" } },
            { "VIPER V2 PRO",new UC_DevClickInfo(){Name =StrResource.viperV2pro,ImageSource ="/Images/ViperV2Pro@2x.png" } },
            { "BASILISK V3 PRO",new UC_DevClickInfo(){Name =StrResource.basiliskV3pro,ImageSource ="/Images/BasiliskV3Pro@2x.png" } },
            { "DEATHADDER V3 PRO",new UC_DevClickInfo(){Name =StrResource.deathAdderV3pro,ImageSource ="/Images/DeathAdderV3Pro@2x.png" } },
            { "NAGA V2 PRO",new UC_DevClickInfo(){Name =StrResource.nagaV2pro,ImageSource ="/Images/NagaV2Pro@2x.png" } },
            { "NAGA V2 HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.nagaV2HyperSpeed,ImageSource ="/Images/NagaV2HyperSpeed@2x.png" } },
            { "COBRA PRO",new UC_DevClickInfo(){Name =StrResource.cobraPro,ImageSource ="/Images/CobraPro@2x.png" } },
            { "BASILISK V3 X HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.basiliskV3XHyperSpeed,ImageSource ="/Images/BasiliskV3XHyperspeed@2x.png" } },
            { "VIPER V3 HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.viperV3HyperSpeed,ImageSource ="/Images/ViperV3HyperSpeed@2x.png" } },
            { "BASILISK X HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.basiliskXHyperSpeed,ImageSource ="/Images/BasiliskXHyperSpeed@2x.png" } },
            { "DEATHADDER V3 HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.deathAdderV3HyperSpeed,ImageSource ="/Images/DeathAdderV3HyperSpeed@2x.png" } },
            { "BASILISK V3 PRO 35K",new UC_DevClickInfo(){Name =StrResource.basiliskV3Pro35K,ImageSource ="/Images/BasiliskV3Pro35K@2x.png" } },
            { "PRO CLICK V2 VERTICAL EDITION",new UC_DevClickInfo(){Name =StrResource.proClickV2VerticalEdition,ImageSource ="/Images/ProClickV2VerticalEdition@2x.png" } },
            { "PRO CLICK V2",new UC_DevClickInfo(){Name =StrResource.proClickV2,ImageSource ="/Images/ProClickV2@2x.png" } },
            { "BASILISK MOBILE",new UC_DevClickInfo(){Name =StrResource.basiliskMobile,ImageSource ="/Images/BasiliskMobile@2x.png" } },
            { "BASILISK V3 PRO 35K ",new UC_DevClickInfo(){Name =StrResource.basiliskV3Pro35KPhantom,ImageSource ="/Images/BasiliskV3Pro35KPhantom@2x.png" } },
            { "VIPER V3 PRO SE",new UC_DevClickInfo(){Name =StrResource.viperV3ProSE,ImageSource ="/Images/ViperV3ProSE@2x.png" } },
            { "COBRA HYPERSPEED",new UC_DevClickInfo(){Name =StrResource.cobraHyperSpeed,ImageSource ="/Images/CobraHyperSpeed@2x.png" } },
            #endregion
        };

        public SelectDevView()
        {
            InitializeComponent();
            //添加 窗口任意位置拖动
            this.AddHandler(Window.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Win_MouseLeftButtonDown), true);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            lb_ALL.Foreground = _green;
            lb_MICE.Foreground = _gray;
            lb_KEYBOARDS.Foreground = _gray;
            // Sets the starting filter before the first build; until this runs, the field holds
            // the enum's default value.
            _currentDeviceClassify = DeviceClassify.ALL;
            RefreshDeviceRegion();
        }


        private DeviceClassify _currentDeviceClassify;

        /// <summary>
        /// 当前需要展示的设备列表
        /// </summary>
        private Dictionary<string, UC_DevClickInfo> _currentDevicesNamesDic = new Dictionary<string, UC_DevClickInfo>();

        /// <summary>
        /// 刷新展示的区域
        /// </summary>
        private void RefreshDeviceRegion()
        {
            //过滤数据
            switch (_currentDeviceClassify)
            {
                case DeviceClassify.ALL:
                    // ToDictionary throws ArgumentException if a key is in both tables, so the two
                    // tables must keep disjoint keys.
                    this._currentDevicesNamesDic = _keyboardsNamesDic.Concat(_miceNamesDic).ToDictionary(x => x.Key, x => x.Value);
                    break;
                case DeviceClassify.MICE:
                    // The shared table itself is assigned here, but the sort below replaces it
                    // with a new dictionary, so the source tables are never modified.
                    this._currentDevicesNamesDic = _miceNamesDic;
                    break;
                case DeviceClassify.KEYBOARDS:
                    this._currentDevicesNamesDic = _keyboardsNamesDic;
                    break;
                // An unknown category keeps whatever list was built last.
                default:
                    break;
            }
            //对设备列表进行排序
            this._currentDevicesNamesDic = _currentDevicesNamesDic.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
            // Removing the old rows and panels lets each filter change rebuild the grid rather
            // than append to it.
            grid_DeviceRegion.Children.Clear();
            grid_DeviceRegion.RowDefinitions.Clear();
            int i = 0;
            var sp = new StackPanel();
            foreach (var item in this._currentDevicesNamesDic)
            {
                var ucClick = new UC_DevClick();
                ucClick.Height = 200;
                ucClick.Width = 290;
                var ucPictureInfo = item.Value;
                // A null table value still yields a blank tile that can be clicked, since the
                // Click handler is attached below either way.
                if (ucPictureInfo != null)
                {
                    ucClick.DevProductName = ucPictureInfo.Name;
                    ucClick.DevImageSource = new BitmapImage(new Uri(ucPictureInfo.ImageSource, UriKind.Relative));
                    // Matches on the localized name, so only the entry whose name equals that
                    // resource string gets the extra description line.
                    if (ucPictureInfo.Name == StrResource.basiliskV3Pro35KPhantom)
                    {
                        ucClick.Description = StrResource.baV3proDescription;
                    }
                }
                ucClick.Click += new RoutedEventHandler(UserControl_Click);
                // Every fourth tile starts a new 220-high row holding a horizontal StackPanel. For
                // example, tile i = 5 goes into row 5 / 4 = 1 as that row's second tile, with a
                // 20-pixel left margin. With all 30 entries the grid has 8 rows, and the last row
                // holds 2 tiles.
                if (i % 4 == 0)
                {
                    grid_DeviceRegion.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(220) });
                    sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    Grid.SetRow(sp, i / 4);
                    grid_DeviceRegion.Children.Add(sp);
                }
                else
                {
                    ucClick.Margin = new Thickness(20, 0, 0, 0);
                }
                // sp always refers to the panel of the current row, because tile 0 hits the i % 4
                // == 0 branch before anything is added.
                sp.Children.Add(ucClick);
                i++;
            }
        }

        /// <summary>
        /// 当鼠标点击关闭按钮时 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 当按键盘的回车键时 关闭窗口
        /// </summary>
        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 拖动鼠标，窗口跟着移动
        /// </summary>
        private void Win_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down; the
                // empty catch discards that, so a press never surfaces as an error.
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        private void UserControl_Click(object sender, RoutedEventArgs e)
        {
            // sender is the tile whose Click handler was attached in RefreshDeviceRegion, so the
            // cast yields that tile.
            var uc = sender as UC_DevClick;
            _productName = uc.DevProductName;
            // The next window is shown before this one closes, which hands it the name that was
            // just captured.
            var upv = new UpdateFWView(_productName);
            upv.Show();
            this.Close();
        }

        private void Lb_ALL_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _green;
            lb_MICE.Foreground = _gray;
            lb_KEYBOARDS.Foreground = _gray;
            _currentDeviceClassify = DeviceClassify.ALL;
            RefreshDeviceRegion();
        }

        private void Lb_MICE_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_MICE.Foreground = _green;
            lb_KEYBOARDS.Foreground = _gray;
            _currentDeviceClassify = DeviceClassify.MICE;
            RefreshDeviceRegion();
        }

        private void Lb_KEYBOARDS_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lb_ALL.Foreground = _gray;
            lb_MICE.Foreground = _gray;
            lb_KEYBOARDS.Foreground = _green;
            _currentDeviceClassify = DeviceClassify.KEYBOARDS;
            RefreshDeviceRegion();
        }
    }
}
