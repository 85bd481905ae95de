/*
 * A draggable window that reports a failed update for the device whose name it is given. The
 * constructor's isUnplug flag chooses the message: check the dongle, or retry the update. The
 * Retry button uses the same flag to choose where to go next. If true, it resets the dongle status
 * shared through Common and opens the plug-in view. If false, it opens the update view again for
 * the same device name. Back opens the device-selection view. Each button shows its new window
 * before closing this one.
 */
using NordaRio.Resx;
using NordaRio.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NordaRio.Views
{
    /// <summary>
    /// UpdateFailView.xaml 的互動邏輯
    /// </summary>
    public partial class UpdateFailView : Window
    {
        string _productName;
        bool _isUnplug;

        public UpdateFailView(string devName, bool isUnplug)
        {
            InitializeComponent();
            lb_CurrentTitle.Content = devName;
            // The device name is kept so that a retry can reopen the update view for the same
            // device.
            _productName = devName;
            _isUnplug = isUnplug;
            if (_isUnplug)
            {
                this.lb_message.Content = StrResource.checkdongle;
            }
            else
            {
                this.lb_message.Content = StrResource.strupdateretry;
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter closes the window. Key.Return and Key.Enter are the same key, and other
            // keys are ignored.
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }

        #region 實現拖曳
        //實現窗體拖動 
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException if the left button is no longer down.
                // The empty catch keeps a short click from ending in an exception.
                DragMove();
            }
            catch (Exception)
            {
            }
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }
        #endregion

        private void Btn_Retry_Click(object sender, RoutedEventArgs e)
        {
            if (_isUnplug)
            {
                // The shared status is cleared before the plug-in view is created and shown.
                Common.CurrentGenericDongleStatus = GenericDongleStatus.NULL;
                PlugInGenericDongleView plugInGenericDongleView = new PlugInGenericDongleView();
                plugInGenericDongleView.Show();
                this.Close();
            }
            else
            {
                // 繼續更新 FW
                UpdateFWView updateFWView = new UpdateFWView(_productName);
                updateFWView.Show();
                this.Close();
            }
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            SelectDevView selectDevView = new SelectDevView();
            selectDevView.Show();
            this.Close();
        }

        private void lb_CurrentTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var l = sender as Control;
            // This runs on every size change. Once the title is wider than 1200 units, its font
            // drops to 40, and nothing here restores the earlier size.
            if (l.ActualWidth > 1200)
            {
                l.FontSize = 40;
            }
        }
    }
}
