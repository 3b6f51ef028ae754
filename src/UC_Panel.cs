/*
 * Three-row image panel whose constructor only loads its XAML layout.
 */
using System.Windows;

using System.Windows.Controls;



namespace UsbCharge
{
    public partial class UC_Panel : UserControl
    {
        public UC_Panel()
        {
            InitializeComponent();
        }
    }
}
