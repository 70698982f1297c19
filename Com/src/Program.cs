/*
 * Entry point that passes one decoded string to Controller.Run on an STA thread.
 */
using System;

namespace VALBERIO.Com
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Controller.Run(StringResolver.DecodeString(-951329547));
        }
    }
}
