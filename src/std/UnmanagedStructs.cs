/*
 * Declares field-less value types that stand for native structures, each with static pointer-based
 * helpers that forward copying, assignment or destruction to routines in Module1. Callers pass raw
 * pointers, and nothing here allocates or checks memory.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// Size = 12 fixes the struct at 12 bytes although it declares no fields, so pointers to it step by
/// that size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct AcDMMWideString
{
    public static unsafe void CopyFrom(AcDMMWideString* target, AcDMMWideString* source)
    {
        Module1.CopyWideString(target, source);
    }

    /// <summary>
    /// Teardown of the pointed-to string is left entirely to Module1.DestroyWideString.
    /// </summary>
    public static unsafe void Destroy(AcDMMWideString* target)
    {
        Module1.DestroyWideString(target);
    }
}

namespace std
{
    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
    internal struct ByteSpan
    {
        /// <summary>
        /// Like every Assign in this namespace, it takes the target first and the source second,
        /// and the matching Module1 routine does the work.
        /// </summary>
        public static unsafe void Assign(ByteSpan* target, ByteSpan* source)
        {
            Module1.AssignByteSpan(target, source);
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
    internal struct ArrayPointer
    {
        public static unsafe void Assign(ArrayPointer* target, ArrayPointer* source)
        {
            Module1.AssignArrayPointer(target, source);
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
    internal struct ArrayView
    {
        public static unsafe void Assign(ArrayView* target, ArrayView* source)
        {
            Module1.AssignArrayView(target, source);
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
    internal struct BlockBuffer
    {
        public static unsafe void Assign(BlockBuffer* target, BlockBuffer* source)
        {
            Module1.AssignBlockBuffer(target, source);
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
    internal struct IndexKey
    {
        public static unsafe void Assign(IndexKey* target, IndexKey* source)
        {
            Module1.AssignIndexKey(target, source);
        }
    }
}
