/*
 * Shows a borderless warning dialog. The header lets the user drag the window, the image close
 * button swaps its picture to match the mouse state, and either the close image or the OK button
 * closes the window. When the window loads, it reads the screen scale and picks a header icon
 * sized for 120 or 144 DPI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace UsbCharge
{
    public partial class GuestWindow : Window
    {
        private double m_curdpix;
        private double m_curdpiy;

        /// <summary>
        /// The close-button images are loaded once per window, and the mouse handlers swap them in.
        /// </summary>
        ImageSource btnClose_p = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/close_guest/btn_guestClose_p.png", UriKind.Relative));
        ImageSource btnClose_h = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/close_guest/btn_guestClose_h.png", UriKind.Relative));
        ImageSource btnClose_n = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/close_guest/btn_guestClose_n.png", UriKind.Relative));
        ImageSource btnClose_d = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/close_guest/btn_guestClose_d.png", UriKind.Relative));

        public GuestWindow()
        {
            InitializeComponent();
        }

        private void btnClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // If the left button is already held on entry, the pressed image shows, so a press
            // dragged in from outside still looks pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                btnClose.Source = btnClose_p;
            }
            else
            {
                btnClose.Source = btnClose_h;
            }
        }
        private void btnClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnClose.Source = btnClose_n;
        }
        private void btnClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            btnClose.Source = btnClose_p;
        }
        /// <summary>
        /// Releasing the left button over the image closes the window. The hover image is set just
        /// before that.
        /// </summary>
        private void btnClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            btnClose.Source = btnClose_h;
            Close();
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bdrHeader_Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which is why it runs from this
            // button-down handler.
            this.DragMove();

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only 120 and 144 DPI load an icon here. At any other value, UsbChargeIcon keeps its
            // current source.
            GetDpiSetting(out m_curdpix, out m_curdpiy);

            if (m_curdpix == 120)
            {
                this.UsbChargeIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/120/icon/ic_usb_charger_120.png", UriKind.Relative));
            }
            else if (m_curdpix == 144)
            {
                this.UsbChargeIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/UsbCharge;component/Images/144/icon/ic_usb_charger_144.png", UriKind.Relative));
            }
        }

        private void GetDpiSetting(out double DpiX, out double DpiY)
        {
            // M11 and M22 are scale factors against 96 DPI, so 1.25 gives 120 and 1.5 gives 144.
            // The main window must already have a presentation source when this runs.
            Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
            DpiX = m.M11 * 96;
            DpiY = m.M22 * 96;
        }
    }
}
