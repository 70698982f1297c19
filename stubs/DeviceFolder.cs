// Stand-in for the hardware: the folder named by COM_DEVICE_DIR stands for what is plugged into
// this machine. A subfolder named by a number is a COM port and holds the device's stored file;
// each *.txt file directly in the folder is an attached device, its WMI properties as name=value
// lines.
internal static class DeviceFolder
{
    public static string Root
    {
        get { return System.Environment.GetEnvironmentVariable("COM_DEVICE_DIR"); }
    }
}
