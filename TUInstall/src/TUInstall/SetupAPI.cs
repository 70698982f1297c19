using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace TUInstall
{
    static class SetupAPI
    {
        /// <summary>
        /// The OemCopyStyle enumeration specifies the actions to be taken when copying an INF file
        /// as part of a call to SetupCopyOEMInf.
        /// </summary>
        enum OemCopyStyle
        {
            /// <summary>
            /// Numeric values are passed unchanged to setupapi.dll and must match the native flag
            /// values.
            /// </summary>
            SP_COPY_NEWER = 0x00000004,

            /// <summary>
            /// Should only copy the file if it doesn't exist or is newer than the one that does.
            /// </summary>
            SP_COPY_NEWER_ONLY = 0x00010000,

            /// <summary>
            /// Catalog file is not copied to %windir%\Inf. Only the INF is copied in this case.
            /// </summary>
            SP_COPY_OEMINF_CATALOG_ONLY = 0x00040000,
        }

        /// <summary>
        /// The OemSourceMediaType enumeration specifies the media type of the source INF file.
        /// </summary>
        enum OemSourceMediaType
        {
            /// <summary>
            /// Members have implicit values 0 to 3 that are passed to native code, so their order
            /// must not change.
            /// </summary>
            SPOST_NONE,
            /// <summary>
            /// The source INF file is from removable media.
            /// </summary>
            SPOST_PATH,
            /// <summary>
            /// The source INF file is from the network.
            /// </summary>
            SPOST_URL,
            SPOST_MAX
        }

        /// <summary>
        /// The SetupCopyOEMInf function installs an INF file that resides on the user's system, a network share, or removable media.
        /// </summary>
        /// <param name="SourceInfFileName">
        /// File name of an INF file to install. The source file can be any INF file that contains control panel data.
        /// </param>
        /// <param name="OEMSourceMediaLocation">
        /// Directory of a location to search for the catalog file associated with the INF file 
        /// specified by SourceInfFileName, or as specified by the INF file itself (using the 
        /// CatalogFile= entry). Pass a NULL value for this parameter if the location is either 
        /// referenced directly in the INF file or assumed to be in the same directory as the INF 
        /// file specified by SourceInfFileName.
        /// </param>
        /// <param name="OEMSourceMediaType">
        /// Media type of the source INF file to copy that is specified by the SourceInfFileName 
        /// paramete.
        /// </param>
        /// <param name="CopyStyle">
        /// If SPOST_URL is specified in the OEMSourceMediaType parameter, this parameter cannot 
        /// be SP_COPY_NEWER_ONLY.
        /// </param>
        /// <param name="DestinationInfFileName">
        /// This buffer to receive a pointer to a null-terminated string that specifies the file 
        /// name of the copied INF (for example, Oemxxxx.inf, where xxxx is a 
        /// unique number for each copied INF file).
        /// </param>
        /// <param name="DestinationInfFileNameSize">
        /// The size, in bytes, of the buffer to receive the name of the copied INF file. 
        /// SetupCopyOEMInf sets this variable to the required size of the destination INF name 
        /// buffer. No buffer overrun occurs if the buffer size is insufficient.
        /// </param>
        /// <param name="RequiredSize">
        /// Pointer to a DWORD variable that receives the required destination INF name buffer size in bytes.
        /// </param>
        /// <param name="DestinationInfFileNameComponent">
        /// Pointer to a variable of type LPTSTR that receives the address of the destination INF 
        /// name component.
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is nonzero, and the output parameters are 
        /// specified in DestinationInfFileName, RequiredSize, and 
        /// DestinationInfFileNameComponent .
        /// If the function fails, the return value is zero. To get extended error information, call 
        /// GetLastError.
        /// </returns>
        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupCopyOEMInf(
            string SourceInfFileName,
            string OEMSourceMediaLocation,
            OemSourceMediaType OEMSourceMediaType,
            OemCopyStyle CopyStyle,
            string DestinationInfFileName,
            int DestinationInfFileNameSize,
            ref int RequiredSize,
            string DestinationInfFileNameComponent);

        /// <summary>
        /// Calls SetupAPI's SetupCopyOEMInf function to install the provided INF file.
        /// </summary>
        public static string InstallInfFile(string infFullFilenameAndPath)
        {
            // Receives the size the native call reports for the destination name, which is not
            // used afterwards.
            int requiredSize = 0;
            // With no destination buffer and a size of 0, only success or failure is read from
            // this call. SP_COPY_NEWER is passed as the copy style.
            bool result = SetupCopyOEMInf(
                    infFullFilenameAndPath,
                    "",                              // location of the INF is unknown
                    SetupAPI.OemSourceMediaType.SPOST_NONE,
                    SetupAPI.OemCopyStyle.SP_COPY_NEWER,
                    null,                           // We don't want the installed file name
                    0,                              // Set the size of the destination INF name buffer to zero (null string)
                    ref requiredSize,
                    null);                          // We don't want the installed file name

            if (result)
                return null;
            // Read immediately after the native call, while the error recorded through
            // SetLastError = true is still current.
            int error=Marshal.GetLastWin32Error();
            string msg = new Win32Exception(error).Message;
            // Falls back to a fixed text so that a failure never returns an empty message, which
            // callers would treat as success.
            if (string.IsNullOrEmpty(msg))
                msg = "INF installation failed.";
            return msg;
        }
      }
   }
