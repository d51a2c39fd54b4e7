// Stand-in for the C++ standard library's copy assignments behind the std structs' Assign.
internal partial class Module1
{
    internal static unsafe void AssignByteSpan(std.ByteSpan* target, std.ByteSpan* source)
    {
        *target = *source;
    }

    internal static unsafe void AssignArrayPointer(std.ArrayPointer* target, std.ArrayPointer* source)
    {
        *target = *source;
    }

    internal static unsafe void AssignArrayView(std.ArrayView* target, std.ArrayView* source)
    {
        *target = *source;
    }

    internal static unsafe void AssignBlockBuffer(std.BlockBuffer* target, std.BlockBuffer* source)
    {
        *target = *source;
    }

    internal static unsafe void AssignIndexKey(std.IndexKey* target, std.IndexKey* source)
    {
        *target = *source;
    }
}
