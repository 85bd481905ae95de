/*
 * Lets the user pick a .resources firmware package, then lists each device it describes in a grid:
 * PID, name, device type, device firmware version and, when flagged, flash firmware version. The
 * click handler stores a new UpdateInfo in the static _updateInfo and calls Analyse to rebuild the
 * grid. Analyse steps CurDevIndex through the devices so that the static GetDeviceType reads the
 * same device as the other lookups. Show places each title and value as a pair of labels, and any
 * exception raised while reading ends up in the click handler's message box.
 */
using AnalyseFWResourceTool.Utility;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnalyseFWResourceTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by the static GetDeviceType, so it always refers to the last file chosen; each
        /// selection replaces it with a fresh instance whose CurDevIndex starts at -1.
        /// </summary>
        public static UpdateInfo _updateInfo = null;
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler of open resources file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SelectFile_Click(object sender, RoutedEventArgs e)
        {
            // Only the path is taken from the dialog; the file is read by UpdateInfo, and a file
            // that is not a valid resources file, or lacks a key the grid shows, is reported in a
            // message box.
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = "Resources files(*.resources)|*.resources";
            dialog.DefaultExt = "resources";
            dialog.Title = "Please select resources file";

            if (dialog.ShowDialog() == true)
            {
                textbox_Path.Text = dialog.FileName;
                try
                {
                    _updateInfo = new UpdateInfo(dialog.FileName);
                    Analyse(true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, dialog.Title);
                }
            }
        }

        /// <summary>
        /// Analyze current selected file
        /// </summary>
        /// <param name="isAuto"></param>
        private void Analyse(bool isAuto)
        {
            // Children and definitions are cleared first, so the layout for a newly chosen file
            // replaces the previous one instead of adding to it.
            gd_Info.Children.Clear();
            gd_Info.RowDefinitions.Clear();
            gd_Info.ColumnDefinitions.Clear();

            // Five star-sized rows, one per field; the four columns alternate a fixed 150-pixel
            // title column and an auto-sized value column, giving two title/value pairs side by
            // side.
            for (int i = 0; i < 5; i++)
            {
                gd_Info.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
            gd_Info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150.0, GridUnitType.Pixel) });
            gd_Info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            gd_Info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150.0, GridUnitType.Pixel) });
            gd_Info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            // Only a freshly built UpdateInfo, whose index is still -1, is laid out. The loop
            // leaves CurDevIndex at the last device, so calling Analyse again on the same instance
            // leaves the grid empty.
            if (_updateInfo.CurDevIndex < 0)
            {
                // A file without DeviceNum reports 0 devices but still shows one device, read from
                // the bare keys.
                int displayCnt = _updateInfo.SupportDevCount > 0 ? _updateInfo.SupportDevCount : 1;
                for (int i = 1; i <= displayCnt; i++)
                {
                    // Set before the lookups because GetDeviceType takes its index from
                    // _updateInfo rather than from a parameter.
                    _updateInfo.CurDevIndex = i;
                    string strpid = _updateInfo.GetPID(_updateInfo.CurDevIndex);
                    // Device i fills columns 2i-2 and 2i-1: device 1 uses columns 0 and 1, device
                    // 2 uses columns 2 and 3.
                    Show("PID:", strpid, 0, i*2-2);

                    string strprdname = _updateInfo.GetProductName(_updateInfo.CurDevIndex);
                    Show("Name:", strprdname, 1, i*2-2);

                    string strdevType = GetDeviceType();
                    Show("Devcie Type:", strdevType, 2, i * 2 - 2);

                    string strdevfwver = _updateInfo.GetDevFWVer(_updateInfo.CurDevIndex);
                    Show("NXP FW Version:", strdevfwver, 3, i * 2 - 2);

                    // The flash version row is filled only when the flag is exactly 1; otherwise
                    // row 4 stays empty for that device.
                    if (_updateInfo.IsUpdateFlashFW(_updateInfo.CurDevIndex))
                    {
                        string strflashfwver = _updateInfo.GetFlashFWVer(_updateInfo.CurDevIndex);
                        Show("Flash FW Version:", strflashfwver, 4, i * 2 - 2);
                    }
                }
            }
        }
        /// <summary>
        /// Get device protocol flag
        /// </summary>
        public static string GetDeviceType()
        {
            // Outside Analyse's loop the index is -1, so device 1 is read.
            int iDevType;
            if (_updateInfo.CurDevIndex < 0)
                iDevType = _updateInfo.GetDevType(1);
            else
                iDevType = _updateInfo.GetDevType(_updateInfo.CurDevIndex);
            string strvalue = string.Empty;
            // The integer is matched against eDevType: for example 3 gives "Keypad". A missing
            // DevType reads as 0, and 0 or any value outside 1 to 10 leaves the empty string.
            switch (iDevType)
            {
                case (int)eDevType.Mouse:
                    strvalue = "Mouse";
                    break;
                case (int)eDevType.Keyboard:
                    strvalue = "Keyboard";
                    break;
                case (int)eDevType.Keypad:
                    strvalue = "Keypad";
                    break;
                case (int)eDevType.Dongle:
                    strvalue = "Dongle";
                    break;
                case (int)eDevType.XBox:
                    strvalue = "XBox";
                    break;
                case (int)eDevType.Headset:
                    strvalue = "Headset";
                    break;
                case (int)eDevType.PS4:
                    strvalue = "PS4";
                    break;
                case (int)eDevType.MouseMat:
                    strvalue = "MouseMat";
                    break;
                case (int)eDevType.Dock:
                    strvalue = "Dock";
                    break;
                case (int)eDevType.SystemKB:
                    strvalue = "SystemKB";
                    break;
                default:
                    break;
            }
            return strvalue;
        }

        /// <summary>
        /// Show info one by one
        /// </summary>
        /// <param name="title"></param>
        /// <param name="value"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void Show(string title, string value, int row, int col)
        {
            Label lbltitle = new Label();
            lbltitle.Content = title;
            // FindResource throws if the style key is found in neither the window's nor the
            // application's resources.
            lbltitle.Style = (Style)this.FindResource("white18Label");
            Grid.SetRow(lbltitle, row);
            Grid.SetColumn(lbltitle, col);
            gd_Info.Children.Add(lbltitle);
            Label lblvalue = new Label();
            lblvalue.Content = value;
            lblvalue.Style = (Style)this.FindResource("green18Label");
            Grid.SetRow(lblvalue, row);
            // Title and value share the row; the value goes one column to the right, into the
            // auto-sized column.
            Grid.SetColumn(lblvalue, col +1);
            gd_Info.Children.Add(lblvalue);
        }
    }
}
