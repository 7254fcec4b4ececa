/*
 * Builds a machine identifier from three values read through WMI: the first processor's
 * ProcessorId, the serial number of the volume holding the system directory, and the MAC address
 * of the first IP-enabled network adapter. Each getter catches every exception and returns a fixed
 * run of placeholder letters when the query fails or yields an empty value. GetHWInfo joins the
 * three values, and GetFingerPrint cuts a short code out of the same joined string. GetScreenSize
 * is a separate helper for display bounds.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Drawing;

namespace IxneFen.Classes
{
  /// <summary>
  /// This class gets hardware and system information and converts it into various formats. 
  /// </summary>
  public class HardwareInfo
  {
    public static string GetHWInfo()
    {
      return GetCPUId() + GetVolumeSerial() + GetMACAddress();
    }

    public static string GetFingerPrint()
    {
      string fingerPrint;

      fingerPrint = GetCPUId() + GetVolumeSerial() + GetMACAddress();
      // Takes nine characters from fixed positions, so the joined string needs at least 36
      // characters. With every fallback in use it is exactly 16 C, 8 H and 12 M, and the picks
      // give "CCCHHHMMM".
      fingerPrint = fingerPrint.Substring(5, 1) + fingerPrint.Substring(14, 2) + fingerPrint.Substring(18, 1)
        + fingerPrint.Substring(20, 1) + fingerPrint.Substring(23, 1) + fingerPrint.Substring(30, 1) + fingerPrint.Substring(34, 2);

      //NOTE: The follow replacements are made in order to reduce the possibility that O could look like 0 (for instance).
      fingerPrint = fingerPrint.Replace("0", "R");
      // No replacement produces a letter that a later one rewrites, so the order of these calls
      // does not change the result.
      fingerPrint = fingerPrint.Replace("O", "9");
      fingerPrint = fingerPrint.Replace("S", "P");
      fingerPrint = fingerPrint.Replace("T", "K");
      fingerPrint = fingerPrint.Replace("U", "J");
      fingerPrint = fingerPrint.Replace("V", "H");
      fingerPrint = fingerPrint.Replace("W", "G");
      fingerPrint = fingerPrint.Replace("X", "F");
      fingerPrint = fingerPrint.Replace("Y", "E");
      fingerPrint = fingerPrint.Replace("Z", "D");

      return fingerPrint;
    }
    
    public static string GetVolumeSerial()
    {
      try
      {
        // The drive letter comes from the system directory, such as "C" from a path under C:.
        string drive = Environment.SystemDirectory.Substring(0, 1);
        
        if (string.IsNullOrEmpty(drive))  //Use the C drive if no drive letter was found.
          drive = "C";
          
        string serialNumber = "";
       
        System.Management.ManagementObject disk =
          new System.Management.ManagementObject(
          "win32_logicaldisk.deviceid=\"" + drive + ":\"");
        
        disk.Get();
        
        // A missing property makes ToString throw, and the catch below returns the fallback.
        serialNumber = disk["VolumeSerialNumber"].ToString();
        
        if (serialNumber == "")
          serialNumber = "HHHHHHHH";

        return serialNumber;
      }
      catch
      {
        return "HHHHHHHH";
      }
    }

    public static string GetMACAddress()
    {
      try
      {
        ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
        ManagementObjectCollection moc = mc.GetInstances();
        string MACAddress = String.Empty;

        foreach (ManagementObject mo in moc)
        {
          // Adapters come in WMI enumeration order, and once a MAC is found the rest are only
          // disposed.
          if (MACAddress == String.Empty)  // only return MAC Address from first card
            if ((bool)mo["IPEnabled"] == true) 
              MACAddress = mo["MacAddress"].ToString();
          
          mo.Dispose();
        }

        // Removes the colons, so a colon-separated MAC becomes 12 hex characters.
        MACAddress = MACAddress.Replace(":", "");

        if (MACAddress == "")
          MACAddress = "MMMMMMMMMMMM";
          
        return MACAddress;
      }
      catch
      {
        return "MMMMMMMMMMMM";
      }
    }

    public static string GetCPUId()
    {
      string cpuInfo = String.Empty;

      try
      {
        ManagementClass mc = new ManagementClass("Win32_Processor");
        
        foreach (ManagementObject mo in mc.GetInstances())
        {
          // Only the first processor instance is kept, and any others are ignored.
          if (cpuInfo == String.Empty)
          {
            cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
          }
        }

        if (cpuInfo == "")
          cpuInfo = "CCCCCCCCCCCCCCCC";
          
        return cpuInfo;
      }
      catch
      {
        return "CCCCCCCCCCCCCCCC";
      }
    }

    public static Rectangle GetScreenSize()
    {
      // Returns the bounds of the screen that contains the point (0,0).
      return Screen.GetBounds(new Point(0, 0));
    }
  }
}
