// Stand-in for the C++ standard library's copy assignments behind the std structs' Assign.
internal partial class Module1
{
    internal static unsafe void akj(std.ByteSpan* target, std.ByteSpan* source)
    {
        *target = *source;
    }

    internal static unsafe void akq(std.ArrayPointer* target, std.ArrayPointer* source)
    {
        *target = *source;
    }

    internal static unsafe void akv(std.ArrayView* target, std.ArrayView* source)
    {
        *target = *source;
    }

    internal static unsafe void avs(std.BlockBuffer* target, std.BlockBuffer* source)
    {
        *target = *source;
    }

    internal static unsafe void ard(std.IndexKey* target, std.IndexKey* source)
    {
        *target = *source;
    }
}
