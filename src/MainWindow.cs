/*
 * Prepares the window once it has loaded, in an order the later steps depend on. Logging comes
 * first so each later step can write to it, then DPI detection, artwork and styles for that DPI
 * band, layout changes for some UI languages, and finally the current setting read back through
 * WMI. It fills log, m_curdpix and m_wmi, which the MainWindow handlers rely on afterwards. Each
 * DPI band replaces the window's resources with its own style dictionary and sets its own images;
 * below 96 DPI nothing is swapped and the XAML defaults remain.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Globalization;
using System.IO;
using System.Reflection;

using Microsoft.Win32;


namespace UsbCharge
{
    public partial class MainWindow : Window
    {
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The log goes to %PROGRAMDATA%\oem\UsbChargeManager\Log\<user>_<assembly>.log, one
            // file per Windows user name.
            string txt_Dir1 = System.Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\oem\UsbChargeManager\Log\";

            string txt_exe = System.Reflection.Assembly.GetExecutingAssembly().FullName;

            // An assembly FullName is the simple name followed by a comma, as in "Name,
            // Version=..., Culture=...", so the first piece gives "Name"; it names both the log
            // file and the registry value.
            string txt_exename = txt_exe.Split(',')[0];
            string txt_Path1 = txt_Dir1 + System.Environment.UserName + "_" + txt_exename + ".log";

            /* 1. log file */
            try
            {
                // If creating the directory or reading the key throws, the rest of this block is
                // skipped, log stays null and the exception is passed to LogWrite with that null
                // log.
                if (!Directory.Exists(txt_Dir1)) Directory.CreateDirectory(txt_Dir1);

                /* 2. enable log */
                RegistryKey regkey_log = Registry.LocalMachine.OpenSubKey(HKEY_USBCHARGE + @"\Log", false);
                // A missing Log subkey leaves logging off without an error.
                if (regkey_log != null)
                {
                    // Convert.ToInt32 turns a missing value (null) into 0, so only an explicit 1
                    // enables logging; a non-numeric string throws and goes to the catch.
                    if (Convert.ToInt32(regkey_log.GetValue(txt_exename)) == 1)
                    {
                        /* 3-1. create log instance */
                        log = new H_Log(txt_Path1, txt_exename);

                    }

                    regkey_log.Close();
                }
                H_Log.LogWrite(log, LogType.Info, "OnLoad", "Init Log Successfully");

            }
            catch (Exception x)
            {
                string s = "Init Log failed\n" + x.ToString();
                H_Log.LogWrite(log, LogType.Info, "OnLoad", s);
            }

            /* 0. Get dpi info */
            GetDpiSetting(out m_curdpix, out m_curdpiy);

            /* 1. Reload style */
            if ((m_curdpix >= 96) && (m_curdpix < 120))
            {
                // The bands are 96 up to 120, 120 up to 144, 144 up to 192, and 192 or more; a DPI
                // of 110, for example, takes this first band.
                H_Log.LogWrite(log, LogType.Info, "OnLoad", "DPI between 96~120");

                ResourceDictionary RD = null;

                try
                {
                    // The as cast yields null if the loaded object is not a ResourceDictionary,
                    // and a load failure is logged, leaving RD null in both cases.
                    RD = Application.LoadComponent(new Uri(@"/UsbCharge;component/Styles_dpi96.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                catch (Exception x)
                {
                    string s = "Apply Styles_dpi96.xaml failed\n" + x.ToString();
                    H_Log.LogWrite(log, LogType.Info, "OnLoad", s);
                }


                // Assigning the property replaces the window's whole resource dictionary with the
                // band's dictionary; nothing is merged.
                Resources = RD;


                /* 3. Reload background */
                Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/UsbCharge;component/Images/bg.png", UriKind.Absolute)));
                NeckUsbImage.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/usb_charger_img_120.png", UriKind.Relative)); ;

            }
            else if ((m_curdpix >= 120) && (m_curdpix < 144))
            {
                // In this band and the higher ones, each band-specific image is swapped, including
                // the close button. The minimize button keeps its XAML image until its first mouse
                // event.
                H_Log.LogWrite(log, LogType.Info, "OnLoad", "DPI between 120~144");

                /* 1. Reload background */
                Background = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/UsbCharge;component/Images/120/bg_120.png", UriKind.Absolute)));
                NeckUsbImage.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/usb_charger_img_120.png", UriKind.Relative));
                UsbChargeIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/icon/ic_usb_charger_120.png", UriKind.Relative));
                imageWarningIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/icon/ic_note_120.png", UriKind.Relative));
                BottomLogo.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/logo_alririo_120.png", UriKind.Relative));

                btnClose.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/close/btn_close_n_120.png", UriKind.Relative));

                /* 2. Setting Slider control images */
                uC_Slider.UsbSliderThumb.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/bar/bar_point_n_120.png", UriKind.Relative));
                // UsbSliderThumb and UsbSliderBg are images inside the UC_Slider control, reached
                // through its named fields.
                uC_Slider.UsbSliderBg.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/bar/bar_main_n_120.png", UriKind.Relative));

                /* 2-2. Setting not for support control */
                uC_Panel1.imageT.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/note/note_top_120.png", UriKind.Relative));
                // The note panel is drawn from three images (top, middle, bottom), and each one is
                // replaced with the band's file.
                uC_Panel1.imageM.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/note/note_mid_120.png", UriKind.Relative));
                uC_Panel1.imageB.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/120/note/note_down_120.png", UriKind.Relative));

                /* 3. Reload style */


                ResourceDictionary RD = null;

                try
                {
                    RD = Application.LoadComponent(new Uri(@"/UsbCharge;component/Styles_dpi120.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                catch (Exception x)
                {
                    string s = "Apply Styles_dpi120.xaml failed\n" + x.ToString();
                    H_Log.LogWrite(log, LogType.Info, "OnLoad", s);
                }



                // As in the other bands, a failed style load still reaches this assignment with RD
                // null.
                Resources = RD;
            }
            else if ((m_curdpix >= 144) && (m_curdpix < 192))
            {
                H_Log.LogWrite(log, LogType.Info, "OnLoad", "DPI > 144");

                /* 1. Reload background */
                Background = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/UsbCharge;component/Images/144/bg_144.png", UriKind.Absolute)));
                NeckUsbImage.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/usb_charger_img_144.png", UriKind.Relative));
                UsbChargeIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/icon/ic_usb_charger_144.png", UriKind.Relative));
                imageWarningIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/icon/ic_note_144.png", UriKind.Relative));
                BottomLogo.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/logo_alririo_144.png", UriKind.Relative));

                btnClose.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/close/btn_close_n_144.png", UriKind.Relative));

                /* 2. Setting Slider control images */
                uC_Slider.UsbSliderThumb.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/bar/bar_point_n_144.png", UriKind.Relative));
                uC_Slider.UsbSliderBg.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/bar/bar_main_n_144.png", UriKind.Relative));

                /* 2-2. Setting not for support control */
                uC_Panel1.imageT.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/note/note_top_144.png", UriKind.Relative));
                uC_Panel1.imageM.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/note/note_mid_144.png", UriKind.Relative));
                uC_Panel1.imageB.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/144/note/note_down_144.png", UriKind.Relative));

                /* 3. Reload style */
                ResourceDictionary RD = null;

                try
                {
                    RD = Application.LoadComponent(new Uri(@"/UsbCharge;component/Styles_dpi144.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                catch (Exception x)
                {
                    string s = "Apply Styles_dpi144.xaml failed\n" + x.ToString();
                    H_Log.LogWrite(log, LogType.Info, "OnLoad", s);
                }

                Resources = RD;
            }
            else if (m_curdpix >= 192)
            {
                // This band is the only place the 192 artwork is used; the button handlers in
                // MainWindow use the 144 images for any DPI from 144 up.
                H_Log.LogWrite(log, LogType.Info, "OnLoad", "DPI > 192");

                this.Background = new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/UsbCharge;component/Images/192/bg_192.png", UriKind.Absolute)));
                NeckUsbImage.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/usb_charger_img_192.png", UriKind.Relative));
                UsbChargeIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/icon/ic_usb_charger_192.png", UriKind.Relative));
                imageWarningIcon.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/icon/ic_note_192.png", UriKind.Relative));
                BottomLogo.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/logo_alririo_192.png", UriKind.Relative));

                btnClose.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/close/btn_close_n_192.png", UriKind.Relative));

                /* 2. Setting Slider control images */
                uC_Slider.UsbSliderThumb.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/bar/bar_point_n_192.png", UriKind.Relative));
                uC_Slider.UsbSliderBg.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/bar/bar_main_n_192.png", UriKind.Relative));

                /* 2-2. Setting not for support control */
                uC_Panel1.imageT.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/note/note_top_192.png", UriKind.Relative));
                uC_Panel1.imageM.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/note/note_mid_192.png", UriKind.Relative));
                uC_Panel1.imageB.Source = new BitmapImage(new Uri(@"/UsbCharge;component/Images/192/note/note_down_192.png", UriKind.Relative));

                /* 3. Reload style */
                ResourceDictionary RD = null;

                try
                {
                    RD = Application.LoadComponent(new Uri(@"/UsbCharge;component/Styles_dpi192.xaml", UriKind.Relative)) as ResourceDictionary;
                }
                catch (Exception x)
                {
                    string s = "Apply Styles_dpi192.xaml failed\n" + x.ToString();
                    H_Log.LogWrite(log, LogType.Info, "OnLoad", s);
                }

                this.Resources = RD;
            }

            /* For 120 >bmp */
            if ((m_curdpix == 96) || (m_curdpix == 120) ||
                (m_curdpix == 144) || (m_curdpix == 192))
            {
                // Pixel snapping and nearest-neighbor scaling apply only when the DPI equals 96,
                // 120, 144 or 192 exactly, so the bitmaps are drawn on whole device pixels without
                // smoothing. At an in-between value such as 110, the default scaling mode stays in
                // place.
                UsbChargeIcon.SnapsToDevicePixels = true;
                RenderOptions.SetBitmapScalingMode(UsbChargeIcon, BitmapScalingMode.NearestNeighbor);

                imageWarningIcon.SnapsToDevicePixels = true;
                RenderOptions.SetBitmapScalingMode(imageWarningIcon, BitmapScalingMode.NearestNeighbor);

                uC_Slider.UsbSliderThumb.SnapsToDevicePixels = true;
                uC_Slider.UsbSliderBg.SnapsToDevicePixels = true;

                RenderOptions.SetBitmapScalingMode(uC_Slider.UsbSliderThumb, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetBitmapScalingMode(uC_Slider.UsbSliderBg, BitmapScalingMode.NearestNeighbor);

                RenderOptions.SetBitmapScalingMode(uC_Panel1.imageT, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetBitmapScalingMode(uC_Panel1.imageM, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetBitmapScalingMode(uC_Panel1.imageB, BitmapScalingMode.NearestNeighbor);
            }

            if ((m_curdpix == 120) || (m_curdpix == 144))
            {
                // NeckUsbImage gets the same sharp rendering only at exactly 120 or 144.
                NeckUsbImage.SnapsToDevicePixels = true;
                RenderOptions.SetBitmapScalingMode(NeckUsbImage, BitmapScalingMode.NearestNeighbor);
            }

            /* 4. for multi-language process */
            CultureInfo _MuiInfo = CultureInfo.CurrentUICulture;
            Int32 _LocaleID = _MuiInfo.LCID;
            // The low byte of the LCID is the primary language ID: de-DE is 0x0407, and 0x0407 &
            // 0xFF gives 0x07, which reaches the German case below.
            Int32 _PrimaryLanguage = _LocaleID & 0x00FF;

            /* 5. UI Setting */
            switch (_PrimaryLanguage)
            {
                case 0x0002:   //Bulgarian
                case 0x0007:   //German
                case 0x0008:   //Greek
                case 0x0011:   //Japanese
                case 0x0015:   //Polish
                case 0x0018:   //Romanian
                case 0x0024:   //Slovenian
                case 0x0027:   //Lithuanian
                    {
                        // For these languages the note panel moves to 26,200 and grows to 54 high;
                        // its middle image is set to 44 and the bottom image is pushed down to a
                        // top margin of 48 to sit below it.
                        this.uC_Panel1.Margin = new Thickness(26, 200, 0, 0);
                        this.uC_Panel1.Height = 54;
                        this.uC_Panel1.imageM.Height = 44;
                        this.uC_Panel1.imageB.Margin = new Thickness(0, 48, 0, 0);
                        break;
                    }

                case 0x000E:   //Hungarian
                    {
                        // Hungarian changes only the stop-level text, giving it a left margin of
                        // 38.
                        this.lb_StopChargeText.Margin = new Thickness(38, 0, 0, 0);
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            /* 7. init wmi */
            this.m_wmi = new H_WMI(log);
            H_Log.LogWrite(log, LogType.Info, "OnLoad", "Init WMI");

            /* 8. get wmi status */
            int power;
            int lowLimit;
            // If the read fails, both radio buttons keep their XAML state and the slider keeps its
            // current value.
            if (m_wmi.GetUsbCharge(out power, out lowLimit))
            {
                /* check enable/disable*/
                SolidColorBrush darkBrush = new SolidColorBrush();
                darkBrush.Color = Color.FromArgb(255, 70, 70, 70);

                // Reads back the codes written by btnOK_Click, 31 for AC only and 15 for both; any
                // other code leaves the radio buttons unchanged but still moves the slider.
                // Setting radioButtonAC.IsChecked to true raises radioButtonAC_Checked, which
                // grays and disables the slider.
                if (power == 31)    //Off
                {
                    radioButtonAC.IsChecked = true;
                    radioButtonAC.Foreground = darkBrush;

                    radioButtonBoth.IsChecked = false;
                }
                else if (power == 15)
                {
                    radioButtonAC.IsChecked = false;
                    radioButtonBoth.IsChecked = true;
                    radioButtonBoth.Foreground = darkBrush;

                }
                // Integer division drops the remainder, so a stored 57 becomes position 5, and
                // pressing OK without moving the slider then writes 50.
                this.uC_Slider.UsbSlider.Value = lowLimit / 10;
            }
            // Matches the slider's enabled state to the final radio state, which also covers the
            // failed-read and unknown-code paths where no Checked handler ran.
            uC_Slider.UsbSlider.IsEnabled = (bool)radioButtonBoth.IsChecked;

            // The load sequence ends by turning off Topmost.
            this.Topmost = false;
        }
    }
}
