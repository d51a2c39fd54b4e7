// Does the CAD host's part and no more: loads the plug-in, sends the init message through its
// entry point and prints the code that comes back.
using System;

static class Program
{
    static unsafe void Main()
    {
        Console.WriteLine("kInitAppMsg answered " + Module1.acrxEntryPoint(AcRx.AppMsgCode.kInitAppMsg, null));
    }
}
