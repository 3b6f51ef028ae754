/*
 * Adds a plugin to the Quick Access host with a toggle and a 10/20/30 percent combo box, and
 * exchanges their values with a local service over the named pipe "treadstone_qa_service".
 * Initialize builds the UI, gives it to the host and starts InitialUIState, which reads the
 * current state and fills in the controls. The host can run the same read again through
 * ProcessMessage. Flipping the toggle, or changing the combo box after a read has succeeded, runs
 * radioBtn_RadioChanged, which packs both values into one 64-bit command and shows the host's
 * error UI when the reply is not zero. Each exchange opens its own pipe and closes it in finally.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation;
using QuickAccess;
using Microsoft.Win32.SafeHandles;
using System.Threading.Tasks;
using TsDotNetLib;
using System.IO.Pipes;


namespace UsbCharge
{
    public class UsbCharge : IPlugin
    {
        #region data
        /// <summary>
        /// Read with the two value names below through Registry.CheckLM, to decide whether
        /// InitialUIState talks to the service at all.
        /// </summary>
        protected const string QUICKACCESS_REG_PATH = @"SOFTWARE\OEM\Quick Access";
        protected const string USBCHARGE_REG_VALUE = "USBCharge";
        private const string REG_VALU_PLATFORM = "Platform";
        /// <summary>
        /// Passed to ConnectAsync. If the service does not accept within 3 seconds the call throws,
        /// and the catch block shows the error UI.
        /// </summary>
        private const int PIPE_CONNECT_TIMEOUT = 3000; // milliseconds

        private IQuickAccess _host;
        private int _pluginID;
        private string _pluginName;
        private string _pluginDescription;

        private ToggleSwitchButton _radioBtn;
        /// <summary>
        /// Its items carry the low limit as a Tag string. Its IsEnabled is bound to the toggle's
        /// IsChecked.
        /// </summary>
        private ComboBox combobox_usbcharge;
        /// <summary>
        /// Backs NotificationEnabled only.
        /// </summary>
        private bool _toastEnabled = true;
        #endregion
        # region interface method  
        public int Initialize(IQuickAccess host, int pluginID)
        {
            _host = host;
            _pluginID = pluginID;

            _radioBtn = _host.CreateQaStyleToggleSwitchButton();
            // Each flip of the toggle sends a full command to the service.
            _radioBtn.ToggleSwitchButtonChange += new RoutedEventHandler(radioBtn_RadioChanged);

            _host.SetPluginControllerUI(_pluginID, _radioBtn);
  
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;

            TextBlock innerTextblock = new TextBlock();
            innerTextblock.TextWrapping = TextWrapping.Wrap;
            innerTextblock.VerticalAlignment = VerticalAlignment.Center;
            innerTextblock.Foreground = (Brush)_host.ResourceDict["BaseColorB"];
            innerTextblock.FontFamily = (System.Windows.Media.FontFamily)_host.ResourceDict["SubtitleFontFamily"];
            innerTextblock.FontSize = (double)_host.ResourceDict["DefaultlFontSize"];
            
            innerTextblock.Text = _host.GetStringByKey("MUI_USBcharge_Combobox");
            
            combobox_usbcharge = new ComboBox();
            combobox_usbcharge.Margin = new Thickness(0, 12, 0, 0);
            combobox_usbcharge.Style = (Style)_host.ResourceDict["QAComboBox"];
            combobox_usbcharge.VerticalAlignment = VerticalAlignment.Center;
            // Selection is read by Tag, so SelectedValue yields "10", "20" or "30", which the
            // toggle handler parses with int.Parse.
            combobox_usbcharge.SelectedValuePath = "Tag";
            combobox_usbcharge.SelectedIndex = 0;
            combobox_usbcharge.SetValue(AutomationProperties.NameProperty, _host.GetStringByKey("MUI_USBcharge_Combobox"));

            ComboBoxItem combobox_item_1 = new ComboBoxItem();
            combobox_item_1.Content = "10%";
            combobox_item_1.Tag = "10";

            ComboBoxItem combobox_item_2 = new ComboBoxItem();
            combobox_item_2.Content = "20%";
            combobox_item_2.Tag = "20";

            ComboBoxItem combobox_item_3 = new ComboBoxItem();
            combobox_item_3.Content = "30%";
            combobox_item_3.Tag = "30";

            combobox_usbcharge.Items.Add(combobox_item_1);
            combobox_usbcharge.Items.Add(combobox_item_2);
            combobox_usbcharge.Items.Add(combobox_item_3);

            // With this binding the combo box is disabled while the toggle is off, so the limit
            // can only be changed while the feature is on.
            Binding controlsBinding_combobox_usbcharge = new Binding("IsChecked");
            controlsBinding_combobox_usbcharge.Source = _radioBtn;

            BindingOperations.SetBinding(
                combobox_usbcharge,
                UIElement.IsEnabledProperty,
                controlsBinding_combobox_usbcharge
                );
            // InitialUIState is async void and is not awaited. Initialize registers the panel and
            // returns before the pipe read finishes, and the controls are filled in later.
            InitialUIState();

            panel.Children.Add(innerTextblock);
            panel.Children.Add(combobox_usbcharge);

            _host.SetPluginCustomUI(_pluginID, panel);
            return 0;
        }

        /// <summary>
        /// Nothing to release: each pipe is closed in the finally block of the method that opened
        /// it.
        /// </summary>
        public int Release()
        {
            return 0;
        }
 
        public void ProcessMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam)
        {   
            switch (msg)
            {
                // When the host forwards message 0x8002, the state is read again from the service
                // and the controls are refreshed.
                case 0x8002:
                    InitialUIState();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Control radiobtn handle functino
        /// <summary>
        /// The combo box handler also calls this method, passing _radioBtn as sender, so the casts
        /// to ToggleSwitchButton hold on both paths.
        /// </summary>
        private async void radioBtn_RadioChanged(object sender, RoutedEventArgs e)
        {
            NamedPipeClientStream PipeClient = null;
            try
            {
                _host.HideErrInfoUI(_pluginID);

                //Send TrackEvent
                string action = ((ToggleSwitchButton)sender).IsChecked ? "On" : "Off";
                _host.SendTrackEvent(action, "FunctionControl", "UsbCharge");
                _host.StartLoadingAnimation(_pluginID);
                PipeClient = new NamedPipeClientStream(".", "treadstone_qa_service", PipeDirection.InOut);

                // Awaited on the UI thread, so the code after each await can touch the controls.
                await PipeClient.ConnectAsync(PIPE_CONNECT_TIMEOUT);

                long enable = (sender as ToggleSwitchButton).IsChecked ? 1 : 0;
                // If nothing is selected, SelectedValue is null and ToString throws. The catch
                // block then logs the exception and shows the error UI.
                UInt64 lowLimit = (UInt64)int.Parse(combobox_usbcharge.SelectedValue.ToString());


                // STOP-Toggle 1:15
                // DISABLE-Toggle 0:31

                //<Cmd[7:0], Toggle[13:8], Low limit[23:16],Reserved[63:24]>.

                UInt64 input = 4UL
                    |(UInt64)((enable==1? 0x0f:0x1f) << 8) |(lowLimit << 16);

                // Example: enabled with 20 packs to 4 | 0x0F00 | 0x140000 = 0x140F04, and disabled
                // with 30 packs to 0x1E1F04. The blocking write, drain and read run on a pool
                // thread.
                int response = await Task.Run(() =>
                {
                    IPCMethods.SendCommandByNamedPipe(
                       PipeClient,
                       8,
                       input
                   );
                    PipeClient.WaitForPipeDrain();

                    // The reply is read into 9 bytes, and the status is the Int32 built from bytes
                    // 5 through 8.
                    byte[] data = new byte[9];
                    PipeClient.Read(data, 0, data.Length);
                    return BitConverter.ToInt32(data, 5);
                });
                // Shifting left and then right by 24 keeps only the low byte, sign-extended. Any
                // non-zero low byte is a failure, e.g. 0x00000F01 fails while 0x00000F00 passes.
                if (response << 24 >> 24 != 0)
                {
                    _host.SetErrInfo(_pluginID, _host.GetStringByKey("MUI_RadioControlError"));
                    _host.ShowErrInfoUI(_pluginID);
                }
                // Runs after both success and status failure. The catch block stops the animation
                // when an exception is thrown.
                _host.StopLoadingAnimation(_pluginID);
            }
            catch (Exception exc)
            {
                // Writes the message to the log file only. The user sees the generic localized
                // error below.
                Log.LogWrite(_host.Log, TsDotNetLib.LogType.FileOnly, MethodBase.GetCurrentMethod().Name, "An error occurred: " + exc.Message);
                _host.StopLoadingAnimation(_pluginID);
                _host.SetErrInfo(_pluginID, _host.GetStringByKey("MUI_RadioControlError"));
                _host.ShowErrInfoUI(_pluginID);
            }
            finally
            {
                // PipeClient is null when the failure happened before the constructor ran.
                PipeClient?.Close();
            }
        }
        #endregion

        #region property
        public string PluginName
        {
            set
            {
                _pluginName = value;
            }
            get
            {
                // Each get reloads the localized string, so a value stored by the setter is
                // replaced on the next read.
                _pluginName = _host.GetStringByKey("MUI_USBcharge");
                return _pluginName;
            }
        }

        public string PluginDescription
        {
            set
            {
                _pluginDescription = value;
            }
            get
            {
                _pluginDescription = _host.GetStringByKey("MUI_USBcharge_Info");
                return _pluginDescription;
            }
        }

        /// <summary>
        /// Always false, whatever NotificationEnabled holds.
        /// </summary>
        public bool CanNotify => false;

        public bool NotificationEnabled
        {
            get => _toastEnabled;
            set => _toastEnabled = value;
        }

        #endregion

        # region Custom non-override method
        /// <summary>
        /// Strips every '#' and parses the hex digits according to the remaining length: 3 (rgb), 4
        /// (argb), 6 (rrggbb) or 8 (aarrggbb). Example: "#80FF0000" gives a = 0x80, r = 0xFF, g =
        /// 0, b = 0.
        /// </summary>
        public static Color ColorFromString(string htmlColor)
        {
            htmlColor = htmlColor.Replace("#", "");

            byte a = 0xff;  //assume fully visible unless specified in hex
            byte r = 0;
            byte g = 0;
            byte b = 0;
            // Each single digit is parsed on its own value, not doubled, so "#f00" gives r = 0x0F,
            // not 0xFF.
            if (htmlColor.Length == 3)//#rgb
            {
                r = byte.Parse(htmlColor.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(htmlColor.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(htmlColor.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
            }
            else if (htmlColor.Length == 4)//#argb
            {
                a = byte.Parse(htmlColor.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                r = byte.Parse(htmlColor.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(htmlColor.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(htmlColor.Substring(3, 1), System.Globalization.NumberStyles.HexNumber);
            }
            else if (htmlColor.Length == 6)//#rrggbb
            {
                r = byte.Parse(htmlColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(htmlColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(htmlColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            }
            else if (htmlColor.Length == 8)//#aarrggbb
            {
                a = byte.Parse(htmlColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                r = byte.Parse(htmlColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(htmlColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(htmlColor.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            // Any other length, including empty, keeps the defaults and returns opaque black. A
            // non-hex digit makes byte.Parse throw a FormatException.
            return Color.FromArgb(a, r, g, b);
        }
        /// <summary>
        /// Reads the current state from the service and pushes it into the toggle and the combo
        /// box. Failures go to the log and to the host's error UI.
        /// </summary>
        private async void InitialUIState()
        {
            NamedPipeClientStream PipeClient = null;
            try
            {
                _host.HideErrInfoUI(_pluginID);
                _host.StartLoadingAnimation(_pluginID);

                // The service is contacted only when the Platform value is not 1 and the USBCharge
                // value is 1. Otherwise the controls keep their current state.
                if (Registry.CheckLM(QUICKACCESS_REG_PATH, REG_VALU_PLATFORM) != 1 &&
                    Registry.CheckLM(QUICKACCESS_REG_PATH, USBCHARGE_REG_VALUE) == 1)
                {
                    PipeClient = new NamedPipeClientStream(".", "treadstone_qa_service", PipeDirection.InOut);

                    await PipeClient.ConnectAsync(PIPE_CONNECT_TIMEOUT);
                    int input = 4;
                    // Enable control and  get bios status 
                    long response = await Task.Run(() =>
                    {
                        // Sends command 9 with input 4, with the same write-drain-read pattern the
                        // toggle handler uses.
                        IPCMethods.SendCommandByNamedPipe(PipeClient, 9, input);
                        PipeClient.WaitForPipeDrain();

                        // The 13-byte reply carries an Int64 in bytes 5 through 12. The low byte
                        // is the status, and the next two bytes hold the toggle code and the
                        // limit.
                        byte[] data = new byte[13];
                        PipeClient.Read(data, 0, data.Length);
                        return BitConverter.ToInt64(data, 5);
                    });
                    // Example: response 0x140F00 has status 0, chargeStatus 0x0F = 15, so the
                    // toggle turns on, and lowLimit 0x14 = 20.
                    int chargeStatus = (int)(response >> 8 & 0xFF);
                    int lowLimit = (int)(response >> 16 & 0xFF);
                    if ((response & 0xFF) == 0x00)
                    {
                        // 15 is the same 0x0F code that the toggle handler writes when enabling.
                        _radioBtn.IsChecked = (chargeStatus == 15);
                        // The handler is detached while the value is assigned, so this refresh
                        // sends no command back. Removing it before adding it also keeps it from
                        // being attached twice on repeated reads.
                        combobox_usbcharge.SelectionChanged -= combobox_USBCharge_SelectionChanged;
                        combobox_usbcharge.SelectedValue = lowLimit;
                        combobox_usbcharge.SelectionChanged += combobox_USBCharge_SelectionChanged;
                        
                    }
                    else
                    {
                        _host.SetErrInfo(_pluginID, _host.GetStringByKey("MUI_RadioControlError"));
                        _host.ShowErrInfoUI(_pluginID);
                    }
                }
                // Also reached when the registry check skips the pipe, so the animation always
                // stops.
                _host.StopLoadingAnimation(_pluginID);
            }
            catch(Exception exc)
            {
                Log.LogWrite(_host.Log, TsDotNetLib.LogType.FileOnly, MethodBase.GetCurrentMethod().Name, "An error occurred: " + exc.Message);
                _host.StopLoadingAnimation(_pluginID);
                _host.SetErrInfo(_pluginID, _host.GetStringByKey("MUI_RadioControlError"));
                _host.ShowErrInfoUI(_pluginID);
            }           
            finally
            {
                PipeClient?.Close();
            }
        }
        /// <summary>
        /// Resends the whole command with the current toggle state and the newly selected limit.
        /// </summary>
        private void combobox_USBCharge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            radioBtn_RadioChanged(_radioBtn, e);
        }

        #endregion
    }
}
