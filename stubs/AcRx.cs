// Stand-in for the CAD host's SDK, which is not rebuilt here: the app return and message codes
// that the plug-in uses, the base app record, the base app's init handler, and the copy and
// destroy of the SDK's wide string.
using System.Runtime.InteropServices;

internal static class AcRx
{
    internal enum AppRetCode
    {
        kRetOK
    }

    internal enum AppMsgCode
    {
        kInitAppMsg
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcRxArxApp
{
}

internal partial class Module1
{
    internal static unsafe AcRx.AppRetCode OnInitArxApp(AcRxArxApp* a, void* pkt)
    {
        return AcRx.AppRetCode.kRetOK;
    }

    // The SDK's wide string: a buffer of UTF-16 units at 0 and their count at 4.
    internal static unsafe void CopyWideString(AcDMMWideString* target, AcDMMWideString* source)
    {
        int length = *(int*)((byte*)source + 4);
        void* buffer = malloc((uint)length * 2u);
        memcpy(buffer, *(void**)source, (uint)length * 2u);
        *(void**)target = buffer;
        *(int*)((byte*)target + 4) = length;
    }

    internal static unsafe void DestroyWideString(AcDMMWideString* target)
    {
        FreeBlock(*(void**)target);
        *(void**)target = null;
        *(int*)((byte*)target + 4) = 0;
    }
}
