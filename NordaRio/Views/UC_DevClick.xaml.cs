/*
 * Draws one clickable tile that shows an upper-cased name, a device image, an optional description
 * and an SVG background. It exposes a bubbling Click routed event, raised on a left mouse press or
 * on Return. The background switches to the highlighted image while the tile has focus or the
 * mouse is over it, and each exit handler checks the other state before it restores the plain
 * image.
 */
using SharpVectors.Converters;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NordaRio.Views
{
    /// <summary>
    /// UC_DevClick.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DevClick : UserControl
    {
        public UC_DevClick()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bubble routing means ancestors of the tile can also handle Click after the tile's own
        /// handlers have run.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_DevClick));

        public event RoutedEventHandler Click
        {
            add
            {
                this.AddHandler(ClickEvent, value);
            }
            remove
            {
                this.RemoveHandler(ClickEvent, value);
            }
        }

        private void Click_RaiseEvent()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(UC_DevClick.ClickEvent);
            base.RaiseEvent(routedEventArgs);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Click is raised on the press, not on the release, and before the base handling runs.
            // Anything a Click handler does, such as closing the owning window, happens while the
            // button is still down.
            Click_RaiseEvent();
            base.OnMouseLeftButtonDown(e);
        }

        private string _devProductName;

        public string DevProductName
        {
            get { return _devProductName; }
            set
            {
                // The value is upper-cased before it is stored, so the getter returns the
                // upper-case form. A null value throws a NullReferenceException here.
                _devProductName = value.ToUpper();
                this.label_devname.Text = _devProductName;
            }
        }

        private ImageSource _devImageSource;

        public ImageSource DevImageSource
        {
            get { return _devImageSource; }
            set
            {
                _devImageSource = value;
                this.image_dev.Source = _devImageSource;
                // Halves the height the image currently has, so every further assignment halves it
                // again; callers should set this property once per tile.
                this.image_dev.Height = this.image_dev.Height / 2;
            }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                this._description = value;
                // Only the displayed text is upper-cased, while the getter returns the value as it
                // was passed; a null value throws here.
                this.lb_description.Text = value.ToUpper();
            }
        }

        /// <summary>
        /// 鼠标进入时 光标变为手型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Click_RaiseEvent();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Focus and hover share the highlighted background. Losing one restores the plain
            // background only when the other no longer applies.
            this.svg_backSvg.Source = new Uri("/Images/DevBackgroundFocused.svg", UriKind.Relative);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            this.svg_backSvg.Source = new Uri(this.IsMouseOver ? "/Images/DevBackgroundFocused.svg" : "/Images/DevBackground.svg", UriKind.Relative);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            this.svg_backSvg.Source = new Uri("/Images/DevBackgroundFocused.svg", UriKind.Relative);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.svg_backSvg.Source = new Uri(this.IsFocused ? "/Images/DevBackgroundFocused.svg" : "/Images/DevBackground.svg", UriKind.Relative);
            base.OnMouseLeave(e);
        }
    }
}
