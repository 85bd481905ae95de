/*
 * Shows a percentage. Setting Percentage writes it to a label as text such as "42%" and moves a
 * progress bar to the same value.
 */
using System.Windows;
using System.Windows.Controls;

namespace NordaRio.Views
{
    /// <summary>
    /// UC_DevUpdate.xaml 的互動邏輯
    /// </summary>
    public partial class UC_DevUpdate : UserControl
    {
        int _percentage;

        public UC_DevUpdate()
        {
            InitializeComponent();
        }

        public int Percentage
        {
            get { return _percentage; }
            set 
            {
                _percentage = value;
                this.label_percentage.Content = string.Format("{0}%", _percentage);
                // The value is not clamped here. The label can read "120%" while the progress bar
                // coerces the value to its own Maximum.
                pb_percentage.Value = _percentage;
            }
        }
    }
}
