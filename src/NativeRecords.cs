/*
 * Declares the plug-in's native records as blank structs that only fix a size, and code reaches
 * their contents by byte offset. The tests read ArVec3 as three floats, and CArAcTMOMesh and
 * ArAc3dsReader as eight ints.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// The plug-in's own native records; like AcDMMWideString they are only handled through pointers,
/// at the offsets of a 32-bit build.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct ArVec3
{
}

/// <summary>
/// Four rows of four floats. The tests find the translation at bytes 12, 28 and 44, and the bottom
/// row 0, 0, 0, 1 at bytes 48 to 60.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct ArMatrix
{
}

[StructLayout(LayoutKind.Sequential, Size = 32), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct CArAcTMOMesh
{
}

/// <summary>
/// One int lock word, which InitSpinlock sets to 0.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct CArSpinlock
{
}

[StructLayout(LayoutKind.Sequential, Size = 524), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct CArMaterialFile
{
}

[StructLayout(LayoutKind.Sequential, Size = 32), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct ArAc3dsReader
{
}

[StructLayout(LayoutKind.Sequential), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct CArAcTexturedMeshApp
{
}

[StructLayout(LayoutKind.Sequential), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
public struct CArArray
{
}

[StructLayout(LayoutKind.Sequential), MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
public struct CArArena
{
}
