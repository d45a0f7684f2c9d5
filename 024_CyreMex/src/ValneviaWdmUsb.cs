
namespace CyreMex
{

    public class ValneviaWdmUsb
    {
        private readonly string pathOfDebugMode;
        #region local variables

        private string valneviaDevicePathName;
        private bool valneviaDeviceFound = false;
        private IntPtr deviceNotificationHandle;
        private const string GuidClassCp3000Bulk = "{FE87448C-1B70-4200-922E-9A3E5C5AD4CF}";
        private readonly DeviceManager deviceManager = new();
        private readonly ValneviaUsbComm valneviaDevice = new();
        public ushort ActualPid;
        public int? Revision = null;
        private List<Tuple<string, int>> knownDevicePathNamesAndRevisions = [];

        /// <summary>
        /// Method that tells us if we have found a ValneVia USB device
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceStatus()
        {
            return valneviaDeviceFound;
        }

        /// <summary>
        /// Method that returns the actual Pid of an USB device.   
        /// </summary>
        /// <returns>0xFFFF if the devises has any issue or it isn't a valid device.</returns>
        public virtual ushort GetActualPid()
        {
            return ActualPid;
        }

        /// <summary>
        /// Method that returns de SDA area length for the current pid device
        /// </summary>
        /// <param name="devPid"></param>
        /// <returns></returns>
        public int GetSdaLen(ushort devPid)
        {
            return valneviaDevice.GetSdaLen(devPid);
        }

        /// <summary>
        /// Method that return the number of the connected devices
        /// </summary>
        /// <returns></returns>
        public virtual int GetConnectedUsbDeviceNumber()
        {
            return knownDevicePathNamesAndRevisions.Count;
        }

        #endregion

        private void AddDebugLog(string message)
        {
            if (pathOfDebugMode == null) return;
            string stackTraceStr = Environment.StackTrace;
                var logMessageLines = new List<string>() {
                    "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]",
                    stackTraceStr,
                    new('-',50),
                    "" // Empty line for better separation
                };

            File.AppendAllLines(pathOfDebugMode, [message + "\nSTACKTRACE:\n" + string.Join("\n", logMessageLines)]);
        }
        /// <summary>
        /// Method that sends a command to USB
        /// </summary>
        /// <param name="cmd">Command to send.</param>             
        public virtual bool SendCommand(byte cmd)
        {
            AddDebugLog("SendCommand: " + cmd.ToString());
            byte[] data = [];
            try
            {
                bool sendOk = valneviaDevice.ControlWriteData(data, cmd);
                if (!sendOk)
                {
                    Utils.writeLog("SendCommand(" + cmd.ToString() + ")=False");
                }
                return sendOk;
            }
            catch (Exception ex)
            {
                Utils.writeLog(ex.Message + " " + ex.StackTrace);
                throw new DeviceComunicationInnerException();
            }
        }

        /// <summary>
        /// Method that obtains a char * from the device
        /// It transfers any data from an endpoint over an Endpoint 0 REQUEST_GET_CHAR request to a device
        /// </summary>
        /// <param name="dataBuffer">A byte array for incomming data.</param>
        /// <param name="numData">The number of bytes to read.</param>
        /// <param name="Cmd">The command sent in the request.</param>
        public bool GetCommand(ref byte[] dataBuffer, int numData, byte cmd)
        {
            AddDebugLog("GetCommand: " + BitConverter.ToString([cmd]).Replace("-", " "));
            byte[] bData = new byte[numData];
            try
            {
                if (valneviaDevice.ControlReadData(ref bData, cmd))
                {
                    bData.CopyTo(dataBuffer, 0);
                    return true;
                }
                Utils.writeLog("GetCommand(" + cmd.ToString() + ")=False");
                return false;
            }
            catch (Exception ex)
            {
                Utils.writeLog(ex.Message + " " + ex.StackTrace);
                throw new DeviceComunicationInnerException();
            }
        }

        /// <summary>
        /// Method that does a bulk IN transfer
        /// </summary>
        /// <param name="dataBuffer">A byte array that receives the data read from the device.</param>
        /// <param name="numBytes">The number of bytes to read.</param>
        public virtual bool ReadData(ref byte[] dataBuffer, uint numBytes)
        {
            uint bytesRead = 0;
            bool ok = valneviaDevice.BulkDataRead(numBytes, ref dataBuffer, ref bytesRead);
            AddDebugLog("ReadData: " + BitConverter.ToString(dataBuffer).Replace("-", " ") + " (" + numBytes.ToString() + ")");
            if (!ok)
            {
                Utils.writeLog("ReadData=False NumBytes=" + numBytes.ToString());
            }
            return ok;
        }

        /// <summary>
        /// Method that does a bulk OUT transfer
        /// </summary>
        /// <param name="dataBuffer">A byte array that contains the data to be whitten to the device.</param>
        /// <param name="bytesToWrite">The number of bytes to be written to the data buffer.</param>
        public virtual bool WriteData(ref byte[] dataBuffer, uint bytesToWrite)
        {
            AddDebugLog("WriteData: " + BitConverter.ToString(dataBuffer).Replace("-", " "));
            bool ok = valneviaDevice.BulkDataWrite(ref dataBuffer, bytesToWrite);
            if (!ok)
            {
                Utils.writeLog("WriteData=False BytesToWrite=" + bytesToWrite.ToString());
            }
            return ok;
        }

        /// <summary>
        /// Method which starts searching for ValneVia USB device in the system
        /// and callback messages for ValneVia USB device arrivals/removals.
        /// </summary>
        /// <param name="formHandle">Handle of tab</param>
        public bool FindMyDevice(IntPtr formHandle)
        {
            if (valneviaDeviceFound)
                return valneviaDeviceFound;

            Guid classGuid = new(GuidClassCp3000Bulk);
            Tuple<string, int>? p = deviceManager.GetDeviceNamesAndRevisionsFromGuid(classGuid).FirstOrDefault();
            if (p != null)
            {
                string devPathName = p.Item1; // Get the first available device.
                if (valneviaDevice.GetDeviceHandle(devPathName))
                {
                    valneviaDeviceFound = true;
                    valneviaDevicePathName = devPathName;
                }
                else
                {
                    valneviaDeviceFound = false;
                    valneviaDevice.CloseDeviceHandle();
                }
            }

            if (!valneviaDeviceFound)
                return valneviaDeviceFound;

            //Register for notification of USB device attachment/removal.
            deviceManager.RegisterForDeviceNotifications(valneviaDevicePathName, formHandle, classGuid, ref deviceNotificationHandle);
            if (p != null)
            {
                ActualPid = valneviaDevice.GetPIDFromDevicename(valneviaDevicePathName, p.Item2);
                Revision = p.Item2;
            }
            valneviaDevice.Initialize_WDM(valneviaDevicePathName, ActualPid);

            return valneviaDeviceFound;
        }
        /// <summary>
        /// Processes WM_DEVICECHANGE message.
        /// e.g. devices being plugged or removed. You
        /// should call this function in your parent Winforms
        /// form's WndProc when it receives WM_DEVICECHANGE 
        /// message, passing in the WM_DEVICECHANGE parameters.
        /// </summary>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="isConnected"></param>
        public void OnDeviceChange(IntPtr wParam, IntPtr lParam, ref bool isConnected)
        {
            //Got a window message that hardware has been connected or removed.
            switch (wParam.ToInt32())
            {
                case UsbConstants.DEVICE_ARRIVAL:
                    if (deviceManager.DeviceNameMatch(lParam, valneviaDevicePathName))
                        isConnected = true;
                    break;
                case UsbConstants.DEVICE_REMOVECOMPLETE:
                    if (deviceManager.DeviceNameMatch(lParam, valneviaDevicePathName))
                    {
                        isConnected = false;
                        valneviaDeviceFound = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Method which starts searching for ValneVia USB devices. Returns true if the device has been found.
        /// </summary>
        public virtual bool FindMyDevice()
        {
            string devicePathName = "";
            if (valneviaDeviceFound)
                return valneviaDeviceFound;

            int revision = 0;
            bool newDeviceFound = false;

            Guid classGuid = new(GuidClassCp3000Bulk);
            List<Tuple<string, int>> devicePathNames = deviceManager.GetDeviceNamesAndRevisionsFromGuid(classGuid);
            List<Tuple<string, int>> newPathNames = [];

            // Search in all the available paths
            foreach (var p in devicePathNames)
            {
                if (!knownDevicePathNamesAndRevisions.Contains(p))
                    newPathNames.Add(p);
            }

            // Select new device connected
            if (newPathNames.Count >= 1)
            {
                devicePathName = newPathNames[0].Item1;
                revision = newPathNames[0].Item2;
                newDeviceFound = true;
            }
            else if (devicePathNames.Count != 0)
            {
                var selectedDevice = devicePathNames.FirstOrDefault(
                        x => x.Item1.Equals(valneviaDevicePathName) && ActualPid == valneviaDevice.GetPIDFromDevicename(valneviaDevicePathName, x.Item2));
                newDeviceFound = (selectedDevice != null);
                if (newDeviceFound)
                {

                    devicePathName = valneviaDevicePathName;
                    revision = selectedDevice.Item2;
                }
            }

            knownDevicePathNamesAndRevisions = new List<Tuple<string, int>>(devicePathNames);
            if (!newDeviceFound)
                return valneviaDeviceFound;

            if (valneviaDevice.GetDeviceHandle(devicePathName))
            {
                valneviaDeviceFound = true;
                valneviaDevicePathName = devicePathName;
                ActualPid = valneviaDevice.GetPIDFromDevicename(valneviaDevicePathName, revision);
                Revision = revision;
                valneviaDevice.Initialize_WDM(valneviaDevicePathName, ActualPid);
            }
            else
            {
                valneviaDeviceFound = false;
                valneviaDevice.CloseDeviceHandle();
            }
            return valneviaDeviceFound;
        }
        /// <summary>
        /// Method that get the hardware pid from device path name
        /// </summary>
        /// <returns></returns>
        public ushort GetHardwarePid()
        {
            if (ActualPid != 0xFFFF)
                return ActualPid;
            return UInt16.Parse(valneviaDevicePathName.Split('#')[1].Split('&')[1].Split('_')[1], System.Globalization.NumberStyles.HexNumber);
            
        }

        public void CloseUsb()
        {
            valneviaDeviceFound = false;
            valneviaDevice.CloseDeviceHandle();
            deviceManager.StopReceivingDeviceNotifications(deviceNotificationHandle);
        }

        /// <summary>
        /// Method for retrieving the usb configuration descriptor
        /// </summary>
        /// <param name="configDesc">A UsbStruct.USB_CONFIGURATION_DESCRIPTOR structure to receive the configuration descriptor</param>
        /// <returns>true if the configuration descritpor has been gotten successfully</returns>
        public bool ConfigDescriptor(ref UsbStruct.USB_CONFIGURATION_DESCRIPTOR configDesc)
        {
            return valneviaDevice.GetConfigDescriptor(ref configDesc);
        }

        /// <summary>
        /// Method for retrieving the usb device descriptor
        /// </summary>
        /// <param name="deviceDesc">A UsbStruct.USB_DEVICE_DESCRIPTOR structure to receive the usb device descriptor</param>
        /// <returns>true if the device descritpor has been gotten successfully</returns>
        public bool DeviceDescriptor(ref UsbStruct.USB_DEVICE_DESCRIPTOR deviceDesc)
        {
            return valneviaDevice.GetDeviceDescriptor(ref deviceDesc);
        }
    }
}
