/*
 * Shows one connection step as an icon plus a completed state. The icon is either a raster image
 * or an SVG. Setting ImageSource or SvgSource makes that element visible and collapses the other,
 * so the setter called last decides what shows. StepComplete shows or hides a check-circle overlay
 * and dims the whole control. Every setter writes to named XAML elements, so none may run before
 * InitializeComponent in the constructor.
 */
using NordaRio.Resx;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NordaRio.Views
{
    /// <summary>
    /// UC_DevConn.xaml 的互動邏輯
    /// </summary>
    public partial class UC_DevConn : UserControl
    {
        /// <summary>
        /// Keeps the last image given, even after SvgSource has switched the display to the SVG.
        /// </summary>
        ImageSource _imageSource;
        Uri _svgSource;
        bool _stepComplete;
        public UC_DevConn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 圖示來源
        /// </summary>
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                // Collapsed, not Hidden, is used for the other element, so it gives up its layout
                // space.
                _imageSource = value;
                // 顯示 Image
                this.image_conn.Visibility = Visibility.Visible;
                // 綁定圖片
                this.image_conn.Source = _imageSource;
                // 隱藏 svg
                this.svg_conn.Visibility = Visibility.Collapsed;
            }
        }

        public Uri SvgSource
        {
            get { return _svgSource; }
            set
            {
                _svgSource = value;
                // 顯示 svg
                this.svg_conn.Visibility = Visibility.Visible;
                // 綁定圖片
                this.svg_conn.Source = _svgSource;
                // 隱藏 Image
                this.image_conn.Visibility = Visibility.Collapsed;
            }
        }

        public bool StepComplete
        {
            get { return _stepComplete; }
            set
            {
                _stepComplete = value;
                // For example, true gives a visible check mark and 0.35 opacity, and false hides
                // the mark and restores opacity to 1. Each set rewrites both, whatever the
                // previous value was.
                if (_stepComplete)
                {
                    // 已完成時，顯示完成提示
                    this.svg_checkCircle.Visibility = Visibility.Visible;
                    // UC透明度降低
                    this.Opacity = 0.35;
                }
                else
                {
                    // 未完成時，隱藏完成提示
                    this.svg_checkCircle.Visibility = Visibility.Collapsed;
                    // UC透明度恢復 100%
                    this.Opacity = 1;
                }
            }
        }
    }
}
