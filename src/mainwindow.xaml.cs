/*
 * Runs the borderless settings window. The close and minimize images change artwork on hover,
 * press and release, and each handler picks the artwork from the horizontal DPI band held in
 * m_curdpix. The AC-only radio button grays out and disables the stop-level slider, and unchecking
 * it turns the slider back on. The fields log, m_wmi and m_curdpix are all filled by
 * Window_Loaded, so these handlers depend on it having run; until then m_curdpix is 0, no band
 * matches and the image handlers change nothing. OK turns the radio choice and slider position
 * into a power code and a low limit, passes them to m_wmi.SetUsbCharge, and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Interop;

using Microsoft.Win32;

namespace UsbCharge
{
    /// <summary>
    /// Interaction logic for mainwindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Custom Define
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE; Window_Loaded opens its Log subkey to decide
        /// whether logging is switched on.
        /// </summary>
        private const string HKEY_USBCHARGE = @"SOFTWARE\OEM\UsbChargeManager";

        /// <summary>
        /// Created in Window_Loaded and used by btnOK_Click to write the setting, so it is null
        /// until the window has loaded.
        /// </summary>
        private H_WMI m_wmi;

        /// <summary>
        /// Stays null unless the registry switch read in Window_Loaded enables logging; it is
        /// passed as is to every H_Log.LogWrite call in this class.
        /// </summary>
        private H_Log log;

        private IntPtr windowHandle;

        /// <summary>
        /// Horizontal DPI from GetDpiSetting, stored once in Window_Loaded; every artwork branch in
        /// this class tests this value, never the vertical one.
        /// </summary>
        private double m_curdpix = 0;

        private double m_curdpiy = 0;

        /// <summary>
        /// Close-button images for the 96 DPI band, built once and reused; the other bands build a
        /// new BitmapImage on every mouse event.
        /// </summary>
        private ImageSource btnClose_p = new BitmapImage(new Uri(@"/UsbCharge;component/Images/close/btn_close_p.png", UriKind.Relative));

        private ImageSource btnClose_h = new BitmapImage(new Uri(@"/UsbCharge;component/Images/close/btn_close_h.png", UriKind.Relative));

        private ImageSource btnClose_n = new BitmapImage(new Uri(@"/UsbCharge;component/Images/close/btn_close_n.png", UriKind.Relative));

        private ImageSource btnClose_d = new BitmapImage(new Uri(@"/UsbCharge;component/Images/close/btn_close_d.png", UriKind.Relative));
        #endregion Custom Define

        public MainWindow()
        {
            InitializeComponent();
            windowHandle = new WindowInteropHelper(MainWin).Handle;
        }

        #region [Button events]
        /// <summary>
        /// Shows the pressed close image while the button is held. Bands are 96 up to 120, 120 up
        /// to 144, and 144 or more, so at 192 DPI these handlers use the 144 artwork, and a DPI
        /// below 96 leaves the image unchanged.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                btnClose.Source = btnClose_p;
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_p_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_p_144.png", UriKind.Relative));
            }

        }

        /// <summary>
        /// Same three DPI bands as the close button, but every minimize image is loaded from its
        /// URI each time instead of from a cached field.
        /// </summary>
        private void btnMinimize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/minimize/btn_min_p.png", UriKind.Relative));
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/minimize/btn_min_p_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/minimize/btn_min_p_144.png", UriKind.Relative));
            }

        }

        /// <summary>
        /// Entering with the left button already down shows the pressed image, so a press that
        /// drifts off the button and comes back looks held again; otherwise the hover image is
        /// shown.
        /// </summary>
        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (m_curdpix >= 96 && m_curdpix < 120)
                {
                    btnClose.Source = btnClose_p;
                }
                else if (m_curdpix >= 120 && m_curdpix < 144)
                {
                    this.btnClose.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_p_120.png", UriKind.Relative));
                }
                else if (m_curdpix >= 144)
                {
                    this.btnClose.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_p_144.png", UriKind.Relative));
                }
            }
            else
            {
                if (m_curdpix >= 96 && m_curdpix < 120)
                {
                    this.btnClose.Source = btnClose_h;
                }
                else if (m_curdpix >= 120 && m_curdpix < 144)
                {
                    this.btnClose.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_h_120.png", UriKind.Relative));
                }
                else if (m_curdpix >= 144)
                {
                    this.btnClose.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_h_144.png", UriKind.Relative));
                }
            }

        }

        private void btnMinimize_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (m_curdpix >= 96 && m_curdpix < 120)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/minimize/btn_min_p.png", UriKind.Relative));
                }
                else if (m_curdpix >= 120 && m_curdpix < 144)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/minimize/btn_min_p_120.png", UriKind.Relative));
                }
                else if (m_curdpix >= 144)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/minimize/btn_min_p_144.png", UriKind.Relative));
                }
            }
            else
            {
                if (m_curdpix >= 96 && m_curdpix < 120)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/minimize/btn_min_h.png", UriKind.Relative));
                }
                else if (m_curdpix >= 120 && m_curdpix < 144)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/minimize/btn_min_h_120.png", UriKind.Relative));
                }
                else if (m_curdpix >= 144)
                {
                    this.btnMinimize.Source =
                        new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/minimize/btn_min_h_144.png", UriKind.Relative));
                }
            }

        }

        /// <summary>
        /// Leaving always restores the normal image for the current band, whether or not the button
        /// was held.
        /// </summary>
        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                this.btnClose.Source = btnClose_n;
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_n_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_n_144.png", UriKind.Relative));
            }

        }

        private void btnMinimize_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/minimize/btn_min_n.png", UriKind.Relative));
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/minimize/btn_min_n_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/minimize/btn_min_n_144.png", UriKind.Relative));
            }

        }

        /// <summary>
        /// Switches back to the hover image, since the pointer is still over the button, and then
        /// closes the window without writing any setting.
        /// </summary>
        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                btnClose.Source = btnClose_h;
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_h_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnClose.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_h_144.png", UriKind.Relative));
            }
            this.Close();
        }

        /// <summary>
        /// Returns to the hover image before minimizing, so the button shows that image when the
        /// window is restored.
        /// </summary>
        private void btnMinimize_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_curdpix >= 96 && m_curdpix < 120)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/minimize/btn_min_h.png", UriKind.Relative));
            }
            else if (m_curdpix >= 120 && m_curdpix < 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/minimize/btn_min_h_120.png", UriKind.Relative));
            }
            else if (m_curdpix >= 144)
            {
                this.btnMinimize.Source =
                    new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/minimize/btn_min_h_144.png", UriKind.Relative));
            }
            this.WindowState = WindowState.Minimized;

        }
        #endregion [Button events]

        #region [Form main botton events]
        /// <summary>
        /// Maps the radio choice to a power code, 31 for AC only and 15 for both; if neither button
        /// is checked, power stays 0 and is still sent.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            int power = 0;
            int lowLimit;
            H_Log.LogWrite(log, LogType.Info, "btn_OK_Click", "Click OK Button");
            if ((bool)this.radioButtonAC.IsChecked)
            {
                power = 31;
            }
            else if ((bool)this.radioButtonBoth.IsChecked)
            {
                power = 15;
            }
            // Slider position times 10, for example position 5 gives 50; Window_Loaded divides by
            // 10 to reverse this.
            lowLimit = ((int)uC_Slider.UsbSlider.Value) * 10;
            // Only a successful write is logged; the window closes in either case.
            if (m_wmi.SetUsbCharge(power, lowLimit))
            {
                H_Log.LogWrite(log, LogType.Info, "btn_OK_Click", "Set WMI USB Charge Func Succefully");
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion [Form main botton events]

        /// <summary>
        /// Runs whenever AC only becomes checked, including when Window_Loaded sets it from the
        /// firmware value. It grays the stop-level text and slider fill to 160,160,160, darkens the
        /// AC label to 70,70,70 and disables the slider, so no stop level can be chosen in this
        /// mode.
        /// </summary>
        private void radioButtonAC_Checked(object sender, RoutedEventArgs e)
        {
            H_Log.LogWrite(log, LogType.Info, "radioButtonAC_Checked", "Select charging on AC only");

            /* 1.  change text color */
            SolidColorBrush grayBrush = new SolidColorBrush();
            SolidColorBrush darkBrush = new SolidColorBrush();
            grayBrush.Color = Color.FromArgb(255, 160, 160, 160);
            darkBrush.Color = Color.FromArgb(255, 70, 70, 70);

            /* 2. change slider status */
            try
            {
                radioButtonAC.Foreground = darkBrush;
                lb_StopChargeText.Foreground = grayBrush;

                /* slider */
                uC_Slider.UsbSlider.IsEnabled = false;

                // rect_ForeSlider is part of UC_Slider; any exception while restyling is caught
                // and logged, so the radio choice itself still stands.
                uC_Slider.rect_ForeSlider.Fill = grayBrush;
            }
            catch (Exception x)
            {
                string s = "Change Style failed\n" + x.ToString();
                H_Log.LogWrite(log, LogType.Info, "radioButtonAC_Checked", s);

                
            }
        }

        /// <summary>
        /// Both radio buttons sit in one panel without a GroupName, so WPF makes them mutually
        /// exclusive, and checking Both unchecks AC and raises this handler. It darkens the
        /// stop-level text and the Both label to 70,70,70, enables the slider and paints its fill
        /// 126,169,31.
        /// </summary>
        private void radioButtonAC_Unchecked(object sender, RoutedEventArgs e)
        {
            H_Log.LogWrite(log, LogType.Info, "radioButtonAC_Unchecked", "Select charging on AC and DC");

            /* 1. change text color */
            SolidColorBrush darkBrush = new SolidColorBrush();
            SolidColorBrush greenBrush = new SolidColorBrush();
            darkBrush.Color = Color.FromArgb(255, 70, 70, 70);
            greenBrush.Color = Color.FromArgb(255, 126, 169, 31);

            /* 2. change slider status */
            try
            {
                lb_StopChargeText.Foreground = darkBrush;
                radioButtonBoth.Foreground = darkBrush;

                /* slider */
                uC_Slider.UsbSlider.IsEnabled = true;

                uC_Slider.rect_ForeSlider.Fill = greenBrush;
            }
            catch (Exception x)
            {
                string s = "Change Style failed\n" + x.ToString();
                H_Log.LogWrite(log, LogType.Info, "radioButtonAC_Unchecked", s);

            }
        }

        /// <summary>
        /// The window has no system frame, so the header border stands in for a title bar when the
        /// user drags.
        /// </summary>
        private void bdrHeader_Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// TransformToDevice scales logical units to device pixels, so the scale factor times 96
        /// gives the DPI; at 125% scaling M11 is 1.25, giving 120. It measures
        /// Application.Current.MainWindow, which needs a presentation source, so Window_Loaded
        /// calls it only after the window is shown.
        /// </summary>
        private void GetDpiSetting(out double DpiX, out double DpiY)
        {
            PresentationSource source =
                PresentationSource.FromVisual(Application.Current.MainWindow);

            Matrix matrix = source.CompositionTarget.TransformToDevice;

            DpiX = matrix.M11 * 96;
            DpiY = matrix.M22 * 96;
        }

        /// <summary>
        /// Any maximize is undone at once, so the window keeps its fixed layout; the XAML also sets
        /// NoResize.
        /// </summary>
        private void MainWin_StateChanged(object sender, EventArgs e)
        {
            H_Log.LogWrite(log, LogType.Info, "MainWin_StateChanged", "Change state to : " + this.WindowState);

            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }
    }
}
