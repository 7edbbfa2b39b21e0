/*
 * Assigns a geographic box to a folder through a native export, turning any exception into a log
 * entry and a false result.
 */
using System;
using System.Runtime.InteropServices;
using PWApi;
using System.Windows.Forms;

namespace ECComponentAssembly
{
   public class AddGeoSpatialLocation  
   {
      [DllImport("PWSpatialWrapper.dll", CharSet = CharSet.Unicode,
          EntryPoint = "AssignLocationToFolder")]
      public static extern bool AssignLocationToFolder(int iFolderId, double dLatitude, double dLongitude, double dSize);

      public static bool AddLocation(int iProjectId,double dLatitude, double dLongitude, double dSizeInSeconds)
      {
         try
         {
            // The size is divided by 3600 before the native call, e.g. 36 seconds is passed as
            // 0.01.
            return AssignLocationToFolder(iProjectId, dLatitude, dLongitude, dSizeInSeconds/3600);
         }
         catch (Exception ex)
         {
            BPSUtilities.WriteLog(ex.Message);
         }
         return false;
      }
   }
}
