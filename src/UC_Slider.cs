/*
 * Draws a stepped percentage slider on top of an invisible WPF Slider. Each value change moves the
 * thumb image, the filled bar and the label on a 26-pixel grid. Dragging is handled by hand: a
 * press on the thumb sets IsPressed, mouse moves map the pointer x-position to a step, and a
 * mouse-up clears the flag. Leaving the control during a drag captures the mouse on the slider, so
 * the drag goes on outside it.
 */
using System.Windows;

using System.Windows.Controls;



using System.Windows.Input;


using UsbCharge;

namespace UsbCharge
{
    public partial class UC_Slider : System.Windows.Controls.UserControl
    {
        private const string UnPlusInt = @"^((-\d+)|(0+))$";
        private bool IsPressed = false;

        public UC_Slider()
        {
            InitializeComponent();
            // The preview handler lets a release end a drag while the slider holds mouse capture.
            this.UsbSlider.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(UsbSlider_MouseUp);
        }

        private void UsbSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Example: a new value of 3 gives an offset of 2, a thumb margin of 23+2*26=75 and the
            // label "30%". A value of 0 is drawn as 1 and then reset to 1 below, so the lowest
            // step shown is 10%.
            double value = e.NewValue == 0 ? 0 : e.NewValue - 1;
            lb_Number.Margin = new Thickness(23 + value * 26, 10, 0, 0);
            lb_Number.Content = (value + 1).ToString() + "0%";

            rect_ForeSlider.Width = value * 26;
            UsbSliderThumb.Margin = new Thickness(23 + value * 26, 2, 0, 0);
            if (e.NewValue == 0)
            {
                UsbSlider.Value = 1;
            }
        }

        private void UsbSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsPressed) return;
            double pos = e.GetPosition(this).X;
            // Example: x=100 gives 100/26≈3.85, which truncates to step 3. Any x of 233 or more
            // maps to step 9, and any x under 26 maps to step 1.
            pos = pos >= 233 ? 256 : (pos < 26 ? 26 : pos);

            pos = pos / 26;
            int i = (int)pos;

            // Moving down only snaps when the pointer is within the first tenth of a step. Moving
            // up, or staying on the same step, snaps at once.
            if (UsbSlider.Value - i > 0)
            {
                if (pos - i < 0.1)  UsbSlider.Value = i;
            }
            else
            {
                UsbSlider.Value = i;
            }
        }

        private void UsbSliderThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!UsbSlider.IsEnabled) return;
            IsPressed = true;
            UsbSlider.Focus();
        }

        private void UsbSliderThumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!UsbSlider.IsEnabled) return;
            IsPressed = false;
            UsbSlider.ReleaseMouseCapture();
        }

        private void UsbSlider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta >= 0)
            {
                UsbSlider.Value += 1;
                return;
            }
            // Downward wheel steps stop at 1, the same floor UsbSlider_ValueChanged keeps.
            UsbSlider.Value = (UsbSlider.Value - 1) <= 1 ? 1 : UsbSlider.Value - 1;
            return;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Capturing the mouse here keeps MouseMove reaching the slider after the pointer
            // leaves the control.
            if (IsPressed) UsbSlider.CaptureMouse();
        }
        private void UsbSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (UsbSlider.IsMouseCaptured)
            {
                IsPressed = false;
                UsbSlider.ReleaseMouseCapture();
            }
        }

        private void UsbSliderThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsPressed) UsbSlider.CaptureMouse();
        }
    }
}
