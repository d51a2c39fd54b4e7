// Stand-in for lib3ds 2.x, layouts only: a node's next sibling is at 8, its child list at 12 and
// its type at 20, 1 being a mesh instance; a mesh-instance node starts with a node.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct Lib3dsFile
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct Lib3dsNode
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct Lib3dsMeshInstanceNode
{
}
