/*
 * Stand-in for the QuickAccess host's plug-in types, so that src/UsbCharge.cs builds. The host
 * program loads the plug-in and hands in its own IQuickAccess; nothing here implements it. Only
 * the members that the plug-in uses are here.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace QuickAccess
{
    public interface IPlugin
    {
        int Initialize(IQuickAccess host, int pluginID);
        int Release();
        void ProcessMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
        string PluginName { get; set; }
        string PluginDescription { get; set; }
        bool CanNotify { get; }
        bool NotificationEnabled { get; set; }
    }

    public interface IQuickAccess
    {
        ResourceDictionary ResourceDict { get; }
        TsDotNetLib.Log Log { get; }
        ToggleSwitchButton CreateQaStyleToggleSwitchButton();
        void SetPluginControllerUI(int pluginID, UIElement controller);
        void SetPluginCustomUI(int pluginID, UIElement customUI);
        string GetStringByKey(string key);
        void SendTrackEvent(string action, string category, string label);
        void StartLoadingAnimation(int pluginID);
        void StopLoadingAnimation(int pluginID);
        void SetErrInfo(int pluginID, string message);
        void ShowErrInfoUI(int pluginID);
        void HideErrInfoUI(int pluginID);
    }

    /// <summary>
    /// An on/off switch: each click flips IsChecked, a dependency property that bindings follow,
    /// and raises ToggleSwitchButtonChange.
    /// </summary>
    public class ToggleSwitchButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleSwitchButton));

        public event RoutedEventHandler ToggleSwitchButtonChange;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnClick()
        {
            IsChecked = !IsChecked;
            base.OnClick();
            ToggleSwitchButtonChange?.Invoke(this, new RoutedEventArgs());
        }
    }
}
