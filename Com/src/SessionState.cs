/*
 * One serial communication session: its name, a message, port, line settings, and file-transfer
 * direction. ToString writes these fields as labelled lines for display or logging.
 */
using System;
using System.Text;

/// <summary>
/// 통신 세션 정보
/// </summary>
internal struct SessionState {
    public string Name;
    public string Message;
    public int PortNumber;
    public int BaudRate;
    public WCSC.Commdrv.CdrvLibNet.Parity Parity;
    public WCSC.Commdrv.CdrvLibNet.Length DataBits;
    public WCSC.Commdrv.CdrvLibNet.Stopbit StopBits;
    public WCSC.Commdrv.CdrvLibNet.FileXferDir TransferDirection;

    /// <summary>
    /// Produces one field per line. A null Name or Message prints the same placeholder text.
    /// </summary>
    public override string ToString() {
        // Name is appended right after this opening text, so it shares the first line with it.
        StringBuilder builder = new StringBuilder(StringResolver.DecodeString(-951329418));
        builder.AppendLine(Name != null ? Name : StringResolver.DecodeString(-951329463));
        builder.Append(StringResolver.DecodeString(-951329452)).AppendLine(Message != null ? Message : StringResolver.DecodeString(-951329463));
        // Port and baud rate are written as plain decimal numbers.
        builder.Append(StringResolver.DecodeString(-951329500)).Append(PortNumber).AppendLine();
        builder.Append(StringResolver.DecodeString(-951329484)).Append(BaudRate).AppendLine();
        // Enum.GetName returns null for a value outside the enum, and AppendLine then writes only
        // a line break.
        builder.Append(StringResolver.DecodeString(-951329533)).AppendLine(Enum.GetName(typeof(WCSC.Commdrv.CdrvLibNet.Parity), Parity));
        builder.Append(StringResolver.DecodeString(-951329520)).AppendLine(Enum.GetName(typeof(WCSC.Commdrv.CdrvLibNet.Length), DataBits));
        builder.Append(StringResolver.DecodeString(-951329053)).AppendLine(Enum.GetName(typeof(WCSC.Commdrv.CdrvLibNet.Stopbit), StopBits));
        // The last field uses Append, so the text ends without a trailing line break.
        builder.Append(StringResolver.DecodeString(-951329038)).Append(Enum.GetName(typeof(WCSC.Commdrv.CdrvLibNet.FileXferDir), TransferDirection));
        return builder.ToString();
    }
}
