using System;


using System.Linq;


using System.Management;



namespace UsbCharge
{
    public class H_WMI
    {
        H_Log wmi_log;

        public H_WMI(H_Log log)
        {
            this.wmi_log = log;
        }

        public bool GetUsbCharge(out int chargeStatus, out int lowLimit)
        {
            H_Log.LogWrite(wmi_log, LogType.Info, "GetUsbCharge", "Getting low-bound charge value from BIOS.(\\\\.\\root\\wmi, APGeAction)");
            bool ret = false;
            chargeStatus = 0;
            lowLimit = 0;

            try
            {
                //Create the scope
                ManagementScope theScope = new ManagementScope(@"\\.\root\wmi", null);
                theScope.Connect();

                //Create the query
                ObjectQuery theQuery = new ObjectQuery("SELECT * FROM APGeAction");

                //Create the searcher using the scope and query
                ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(theScope, theQuery);

                //For each object returned, query the interface methods

                foreach (ManagementObject mo in theSearcher.Get())
                {
                    ManagementBaseObject GetFunctioninputParameters = mo.GetMethodParameters("GetFunction");
                    GetFunctioninputParameters["uiInput"] = 4;

                    ManagementBaseObject results = mo.InvokeMethod("GetFunction", GetFunctioninputParameters, null);

                    ulong returnCode = Convert.ToUInt64(results.Properties["uiOutput"].Value);

                    if ((returnCode & 0xFF) == 0)
                    {
                        chargeStatus = (byte)(returnCode >> 8);
                        lowLimit = (byte)(returnCode >> 16);
                        H_Log.LogWrite(wmi_log, LogType.Info, "GetUsbCharge", "Get ChargeStatus: " + chargeStatus + " lowLimit: " + lowLimit);
                        ret = true;
                    }

                }
                theSearcher.Dispose();
            }
            catch (Exception e)
            {

#if DEBUG
                Console.WriteLine(e.ToString());
#endif
                string str = "Bios Fetch failed\n" + e.ToString();
                H_Log.LogWrite(wmi_log, LogType.Error, "GetUsbCharge", str);
            }

            return ret;
        }

        public bool SetUsbCharge(int chargeStatus, int lowLimit)
        {
            H_Log.LogWrite(wmi_log, LogType.Info, "SetUsbCharge", "Setting low-bound charge value to BIOS.(\\\\.\\root\\wmi, APGeAction)");
            H_Log.LogWrite(wmi_log, LogType.Info, "SetUsbCharge", "Set ChargeStatus: " + chargeStatus + " lowLimit: " + lowLimit);
            bool ret = false;
            try
            {
                //Create the scope
                ManagementScope theScope = new ManagementScope(@"\\.\root\wmi", null);
                theScope.Connect();

                //Create the query
                ObjectQuery theQuery = new ObjectQuery("SELECT * FROM APGeAction");

                //Create the searcher using the scope and query
                ManagementObjectSearcher theSearcher = new ManagementObjectSearcher(theScope, theQuery);

                //For each object returned, query the interface methods
                foreach (ManagementObject mo in theSearcher.Get())
                {
                    ManagementBaseObject SetFunctioninputParameters = mo.GetMethodParameters("SetFunction");
                    SetFunctioninputParameters["uiInput"] = (ulong)(4 | chargeStatus << 8 | lowLimit << 16);
                    ManagementBaseObject results = mo.InvokeMethod("SetFunction", SetFunctioninputParameters, null);

                    uint returnCode = Convert.ToUInt32(results.Properties["uiOutput"].Value);

                    if (((returnCode & 0xFF) == 0) && ((returnCode & 0xFF00) == 0))
                        ret = true;
                }
                theSearcher.Dispose();
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e.ToString());
#endif
                string str = "Bios set failed\n" + e.ToString();
                H_Log.LogWrite(wmi_log, LogType.Error, "SetUsbCharge", str);
            }
            return ret;
        }

    }
}
