// Stand-in for the serial library WCSC.Commdrv.CdrvLibNet: no serial port is opened. A port is a
// numbered folder in the device folder (DeviceFolder), and an XMODEM-1K transfer moves the file
// between that folder and this machine one 1024-byte block a call.
using System;
using System.IO;

namespace WCSC.Commdrv
{
    public class CdrvLibNet
    {
        public enum CommStatus { ER_NONE, ER_OPENCOMPORT, ER_BAUD, ER_PARITY, ER_BYTE, ER_STOP, ER_WAITCONNECT, ER_CANCEL, ER_FILEOPEN, ER_FILERECEIVE, ER_SEEKFAILED, ER_STRWRITE, ER_TIMEOUT, ER_WRITEWPORT }
        public enum Parity { NOPARITY, ODDPARITY, EVENPARITY }
        public enum Length { BYTE_7, BYTE_8 }
        public enum Stopbit { ONESTOPBIT, TWOSTOPBITS }
        public enum FileXferDir { IN, OUT }
        public enum FileXferProt { X_1KCRC }
        public enum FileXferCmd { READY, TRANSFER, CANCEL }
        public enum FlowControl { NO_FLOWCONTROL }

        public struct FileXferInfo
        {
            public string FName;
            public int CurrentBlock;
            public int FileSize;
            public int OffsetBytes;
            public int NumberOfBytes;
        }

        private const int BlockSize = 1024;
        private static readonly int[] BaudRates = { 300, 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 57600, 115200, 230400 };

        private string portFolder;
        private int offset;
        private int block;

        public CommStatus OpenComPort(int port, int inBufferSize, int outBufferSize)
        {
            string root = DeviceFolder.Root;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(Path.Combine(root, port.ToString())))
                return CommStatus.ER_OPENCOMPORT;
            portFolder = Path.Combine(root, port.ToString());
            Abort();
            return CommStatus.ER_NONE;
        }

        public CommStatus SetPortCharacteristics(int baudRate, Parity parity, Length length, Stopbit stopbit, FlowControl flowControl)
        {
            if (Array.IndexOf(BaudRates, baudRate) < 0)
                return CommStatus.ER_BAUD;
            if (!Enum.IsDefined(typeof(Parity), parity))
                return CommStatus.ER_PARITY;
            if (!Enum.IsDefined(typeof(Length), length))
                return CommStatus.ER_BYTE;
            if (!Enum.IsDefined(typeof(Stopbit), stopbit))
                return CommStatus.ER_STOP;
            return portFolder == null ? CommStatus.ER_OPENCOMPORT : CommStatus.ER_NONE;
        }

        /// <summary>
        /// OUT: info is the file to send. IN: info is the folder the received file goes to.
        /// </summary>
        public CommStatus FileXfer(FileXferCmd cmd, FileXferDir dir, FileXferProt prot, string info, out FileXferInfo result)
        {
            result = new FileXferInfo();
            if (portFolder == null)
                return CommStatus.ER_OPENCOMPORT;
            if (cmd != FileXferCmd.TRANSFER)
            {
                Abort();
                if (cmd == FileXferCmd.READY && dir == FileXferDir.IN && StoredFile() == null)
                {
                    // A poll of the line takes time, like waiting for the device's first block.
                    System.Threading.Thread.Sleep(50);
                    return CommStatus.ER_WAITCONNECT;
                }
                return CommStatus.ER_NONE;
            }

            string source = dir == FileXferDir.OUT ? info : StoredFile();
            if (source == null || !File.Exists(source))
                return CommStatus.ER_FILEOPEN;
            string target;
            if (dir == FileXferDir.OUT)
            {
                target = Path.Combine(portFolder, Path.GetFileName(source));
                // The device keeps one file: a new one replaces what it held.
                if (block == 0)
                    foreach (string file in Directory.GetFiles(portFolder))
                        File.Delete(file);
            }
            else
            {
                Directory.CreateDirectory(info);
                target = Path.Combine(info, Path.GetFileName(source));
            }

            result.FName = Path.GetFileName(source);
            result.FileSize = (int)new FileInfo(source).Length;
            result.OffsetBytes = offset;
            if (block > 0 && offset >= result.FileSize)
            {
                result.NumberOfBytes = offset;
                result.CurrentBlock = block;
                return CommStatus.ER_NONE;
            }

            byte[] buffer = new byte[BlockSize];
            int count;
            using (FileStream input = File.OpenRead(source))
            {
                input.Seek(offset, SeekOrigin.Begin);
                count = input.Read(buffer, 0, BlockSize);
            }
            using (FileStream output = new FileStream(target, block == 0 ? FileMode.Create : FileMode.Append))
                output.Write(buffer, 0, count);
            offset += count;
            result.CurrentBlock = ++block;
            result.NumberOfBytes = offset;
            return CommStatus.ER_WAITCONNECT;
        }

        public void Abort()
        {
            offset = 0;
            block = 0;
        }

        public CommStatus CloseComPort()
        {
            Abort();
            portFolder = null;
            return CommStatus.ER_NONE;
        }

        private string StoredFile()
        {
            string[] files = Directory.GetFiles(portFolder);
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? files[0] : null;
        }
    }
}
