/*
 * Owns native arrays and arenas for vertices, normals, texture coordinates, faces, meshes,
 * materials and a hash table, and releases them on disposal. Explicit Dispose and the finalizer
 * both end in ReleaseUnmanaged, which frees each block through Module1.FreeBlock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public partial class ArAcObjReader : IDisposable
{
    public unsafe CArArray* Vertices;
    public unsafe CArArray* Normals;
    public unsafe CArArray* TexCoords;
    public unsafe CArArena* m_pArena;
    public unsafe CArArray* m_pHashTable;
    public unsafe CArArena* m_pHashArena;
    public unsafe CArArray* Faces;
    public unsafe CArArray* Meshes;
    public unsafe CArArray* Materials;
    public int m_nMeshVerts;
    public string m_pMtlFileName;

    ~ArAcObjReader()
    {
        Dispose(false);
    }

    /// <summary>
    /// Frees each native block and clears its field, so a second call frees nothing twice.
    /// </summary>
    unsafe void ReleaseUnmanaged()
    {
        Free(ref Vertices);
        Free(ref Normals);
        Free(ref TexCoords);
        Free(ref m_pArena);
        Free(ref m_pHashTable);
        Free(ref m_pHashArena);
        Free(ref Faces);
        Free(ref Meshes);
        Free(ref Materials);
    }

    /// <summary>
    /// Nulling the field through the ref parameter is what lets ReleaseUnmanaged clear each field
    /// right after freeing it.
    /// </summary>
    static unsafe void Free<T>(ref T* block) where T : unmanaged
    {
        Module1.FreeBlock(block);
        block = null;
    }

    void DisposeManaged()
    {
        ReleaseUnmanaged();
    }

    /// <summary>
    /// Both branches reach ReleaseUnmanaged; the flag only decides whether the call goes through
    /// DisposeManaged.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseUnmanaged();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppressing finalization keeps ~ArAcObjReader from calling Dispose(false) again later.
        System.GC.SuppressFinalize(this);
    }
}
