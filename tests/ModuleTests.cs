/*
 * Drives the plug-in's native helpers from xUnit by building raw records in stack or pinned memory
 * and reading them back by byte offset. The vector and matrix tests check where components and
 * row-major cells land. The mesh, reader and wide-string tests check which blocks get allocated,
 * freed or cleared. A pointer is stored in an int slot, so each block address must fit in 32 bits.
 */
using System.Linq;
using Xunit;

public unsafe class ModuleTests
{
    /// <summary>
    /// A matrix cell sits at byte 4 × (row × 4 + column), so byte 12 is row 0, column 3.
    /// </summary>
    static float At(void* p, int offset) => *(float*)((byte*)p + offset);

    // free writes the allocator's list links over a block's first bytes, so a block that keeps
    // its fill was not freed.
    const long Fill = 0x5555555555555555;

    /// <summary>
    /// Each 64-byte block starts with Fill, and its address comes back as nint so that tests can
    /// cast it into int-sized record slots.
    /// </summary>
    static nint[] FilledBlocks(int count) =>
        Enumerable.Range(0, count).Select(_ => { long* block = (long*)Module1.malloc(64); *block = Fill; return (nint)block; }).ToArray();

    static void AssertFreed(nint[] blocks) => Assert.DoesNotContain(blocks, block => *(long*)block == Fill);

    [Fact]
    public void VectorComponentsAndNegateInPlace()
    {
        ArVec3 v;
        Module1.ConstructVec(&v, 1f, 2f, 3f);
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { *Module1.VecAt(&v, 0), *Module1.VecAt(&v, 1), *Module1.VecAt(&v, 2) });
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { *Module1.VecX(&v), *Module1.VecY(&v), *Module1.VecZ(&v) });
        // Passing v as both source and target checks that negation works in place.
        Module1.NegateVec(&v, &v);
        Assert.Equal(new[] { -1f, -2f, -3f }, new[] { *Module1.VecX(&v), *Module1.VecY(&v), *Module1.VecZ(&v) });
    }

    [Fact]
    public void QuarterTurnAboutZTakesXOntoY()
    {
        ArMatrix m;
        ArVec3 z;
        Module1.ConstructMatrix(&m);
        // ConstructVec returns its target, which lets the axis be built inline.
        Module1.SetRotation(&m, Module1.ConstructVec(&z, 0f, 0f, 1f), (float)(System.Math.PI / 2));
        // A quarter turn about z puts cos = 0 at cell (0,0) and sin = 1 at byte 16, cell (1,0), so
        // x maps onto y. The tolerance of 5 digits absorbs the float error in cos(π/2).
        Assert.Equal(0f, At(&m, 0), 5);
        Assert.Equal(1f, At(&m, 16), 5);
        Assert.Equal(0f, At(&m, 32), 5);
    }

    [Fact]
    public void TranslationScaleAndCopyKeepTheirOffsets()
    {
        ArMatrix m, copy;
        ArVec3 v;
        Module1.ConstructMatrix(&m);
        Module1.SetTranslation(&m, Module1.ConstructVec(&v, 2f, 3f, 4f));
        // Translation fills column 3 of rows 0 to 2, while cell (2,2) at byte 40 keeps the 1 set
        // by ConstructMatrix.
        Assert.Equal(new[] { 2f, 3f, 4f, 1f }, new[] { At(&m, 12), At(&m, 28), At(&m, 44), At(&m, 40) });
        Module1.SetScale(&m, Module1.ConstructVec(&v, 2f, 1f, 0.5f));
        // Besides putting the factors on the diagonal, SetScale clears the earlier translation,
        // which is why byte 12 reads 0.
        Assert.Equal(new[] { 2f, 1f, 0.5f, 0f }, new[] { At(&m, 0), At(&m, 20), At(&m, 40), At(&m, 12) });
        Module1.CopyMatrix(&copy, &m);
        // The copy is checked in the bottom row, bytes 48 to 60, and in the scaled cell at byte
        // 40.
        Assert.Equal(new[] { 0f, 0f, 0f, 1f, 0.5f }, new[] { At(&copy, 48), At(&copy, 52), At(&copy, 56), At(&copy, 60), At(&copy, 40) });
    }

    [Fact]
    public void MeshRecordStartsEmptyAndFreesItsBlocks()
    {
        CArAcTMOMesh mesh;
        int* f = (int*)Module1.InitTmoMesh(&mesh);
        // A fresh mesh reads -1 in int 0 and 0 in the other seven ints.
        Assert.Equal(new[] { -1, 0, 0, 0, 0, 0, 0, 0 }, new[] { f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7] });
        var blocks = FilledBlocks(4);
        // Ints 2, 4, 5 and 6 are the slots that FreeTmoMesh frees.
        f[2] = (int)blocks[0]; f[4] = (int)blocks[1]; f[5] = (int)blocks[2]; f[6] = (int)blocks[3];
        Module1.FreeTmoMesh(&mesh);
        AssertFreed(blocks);
    }

    [Fact]
    public void InitSpinlockSetsTheLockFree()
    {
        // The word starts at 1, so a 0 afterwards shows that InitSpinlock wrote it.
        int lockWord = 1;
        Module1.InitSpinlock((CArSpinlock*)&lockWord);
        Assert.Equal(0, lockWord);
    }

    [Fact]
    public void SceneWalkKeepsMeshInstancesInOrder()
    {
        var memory = new byte[5 * 24];
        fixed (byte* pinned = memory)
        {
            byte* nodes = pinned;
            // Each node is 24 bytes viewed as ints: int 2 is the next sibling (byte 8), int 3 the
            // first child (byte 12) and int 5 the type (byte 20).
            int* n(int i) => (int*)(nodes + i * 24);
            // 0 mesh { 1 mesh }, 2 camera { 3 mesh }, 4 mesh
            foreach (var (i, type) in new[] { (0, 1), (1, 1), (2, 2), (3, 1), (4, 1) }) n(i)[5] = type;
            n(0)[2] = (int)n(2); n(2)[2] = (int)n(4);
            n(0)[3] = (int)n(1); n(2)[3] = (int)n(3);
            // Every int starts at -1, so the count of 0 read later was written by the reader code
            // rather than found in zeroed memory.
            var reader = stackalloc int[8] { -1, -1, -1, -1, -1, -1, -1, -1 };
            Module1.InitReader((ArAc3dsReader*)reader);
            // A null node adds nothing, and the count in int 5 stays 0.
            Module1.ReadMeshNodes((ArAc3dsReader*)reader, null, null);
            Assert.Equal(0, reader[5]);
            Module1.ReadMeshNodes((ArAc3dsReader*)reader, null, (Lib3dsNode*)n(0));
            int* held = (int*)reader[4];
            // The order is 0, its child 1, then 4. Node 3 is a mesh but sits under the camera node
            // 2, and it is not collected.
            Assert.Equal(new[] { (int)n(0), (int)n(1), (int)n(4) }, Enumerable.Range(0, reader[5]).Select(i => held[i]));
            // The test releases the pointer array from int 4 itself.
            Module1.FreeBlock(held);
        }
    }

    [Fact]
    public void ReaderDisposeFreesAndClearsEachBlockOnce()
    {
        // One block for each of the nine pointer fields that Dispose releases.
        var blocks = FilledBlocks(9);
        var reader = new ArAcObjReader
        {
            Vertices = (CArArray*)blocks[0], Normals = (CArArray*)blocks[1], TexCoords = (CArArray*)blocks[2],
            m_pArena = (CArArena*)blocks[3], m_pHashTable = (CArArray*)blocks[4], m_pHashArena = (CArArena*)blocks[5],
            Faces = (CArArray*)blocks[6], Meshes = (CArArray*)blocks[7], Materials = (CArArray*)blocks[8],
        };
        reader.Dispose();
        AssertFreed(blocks);
        // The freed fields are set to null, so the second Dispose below must pass without freeing
        // any block again.
        Assert.True(reader.Vertices == null && reader.m_pArena == null && reader.m_pHashArena == null && reader.Materials == null);
        reader.Dispose();
    }

    [Fact]
    public void WideStringCopyHasItsOwnBuffer()
    {
        fixed (char* text = "mesh")
        {
            // Builds the wide string by hand, with the buffer pointer in int 0 and the count of
            // UTF-16 units in int 1.
            var source = stackalloc int[3] { (int)text, 4, 0 };
            var target = stackalloc int[3];
            AcDMMWideString.CopyFrom((AcDMMWideString*)target, (AcDMMWideString*)source);
            // A different buffer address shows that CopyFrom allocated its own copy instead of
            // sharing the source's buffer.
            Assert.NotEqual(source[0], target[0]);
            Assert.Equal("mesh", new string((char*)target[0], 0, target[1]));
            AcDMMWideString.Destroy((AcDMMWideString*)target);
            // The source is not destroyed, because its buffer is the pinned managed string.
            Assert.Equal(0, target[0]);
        }
    }

    [Fact]
    public void EntryPointAnswersInitWithOnInitAppsCode()
    {
        // The stub OnInitArxApp answers kRetOK, so this checks that the entry point passes that
        // code on for kInitAppMsg.
        Assert.Equal(AcRx.AppRetCode.kRetOK, Module1.acrxEntryPoint(AcRx.AppMsgCode.kInitAppMsg, null));
    }
}
