/*
 * Writes a charge setting through H_WMI.SetUsbCharge, reads it back with GetUsbCharge, and checks
 * both the values and the two INFO lines logged to a temporary file.
 */
using System.IO;
using Xunit;

namespace UsbCharge.Tests
{
    public class WmiTests
    {
        [Fact]
        public void SettingWrittenThroughSetUsbChargeReadsBackAndIsLogged()
        {
            string path = Path.GetTempFileName();
            H_Log log = new H_Log(path, "UsbCharge");
            H_WMI wmi = new H_WMI(log);

            // MainWindow writes 15 for AC and battery, and the slider position times 10.
            Assert.True(wmi.SetUsbCharge(15, 50));
            Assert.True(wmi.GetUsbCharge(out int chargeStatus, out int lowLimit));
            log.Close();

            // Both values must come back unchanged.
            Assert.Equal(15, chargeStatus);
            Assert.Equal(50, lowLimit);
            string text = File.ReadAllText(path);
            File.Delete(path);
            Assert.Contains("| SetUsbCharge | [INFO] Set ChargeStatus: 15 lowLimit: 50", text);
            Assert.Contains("| GetUsbCharge | [INFO] Get ChargeStatus: 15 lowLimit: 50", text);
        }
    }
}
