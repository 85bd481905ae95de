/*
 * Works like a connection-step icon control that shows either a raster image or an SVG, with a
 * check-circle overlay for a completed step. Setting ImageSource or SvgSource shows that element
 * and hides the other, so the last setter called wins. Hidden elements use Hidden rather than
 * Collapsed, so they keep their layout space and the control's size stays the same when it
 * switches between image and SVG or when the check mark goes away. StepComplete also dims the
 * whole control to 35% opacity.
 */
using NordaRio.Resx;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NordaRio.Views
{
    /// <summary>
    /// UC_LongDevConn.xaml 的互動邏輯
    /// </summary>
    public partial class UC_LongDevConn : UserControl
    {
        ImageSource _imageSource;
        Uri _svgSource;
        bool _stepComplete;
        public UC_LongDevConn()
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
                // The SVG is hidden below but still reserves its space, so the image does not
                // shift or resize the control.
                _imageSource = value;
                // 顯示 Image
                this.image_conn.Visibility = Visibility.Visible;
                // 綁定圖片
                this.image_conn.Source = _imageSource;
                // 隱藏 svg
                this.svg_conn.Visibility = Visibility.Hidden;
            }
        }

        public Uri SvgSource
        {
            get { return _svgSource; }
            set
            {
                // Same swap as the image setter but the other way round. Setting both leaves only
                // the one set last visible.
                _svgSource = value;
                // 顯示 svg
                this.svg_conn.Visibility = Visibility.Visible;
                // 綁定圖片
                this.svg_conn.Source = _svgSource;
                // 隱藏 Image
                this.image_conn.Visibility = Visibility.Hidden;
            }
        }

        public bool StepComplete
        {
            get { return _stepComplete; }
            set
            {
                _stepComplete = value;
                // When false, the check circle is hidden but keeps its space, and opacity goes
                // back from 0.35 to 1.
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
                    this.svg_checkCircle.Visibility = Visibility.Hidden;
                    // UC透明度恢復 100%
                    this.Opacity = 1;
                }
            }
        }
    }
}
