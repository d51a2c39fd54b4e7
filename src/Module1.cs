/*
 * Wraps C runtime math and heap routines, and works on native records through raw byte offsets.
 * Initializers zero chosen fields, FreeTmoMesh returns a mesh's heap blocks, the 3ds reader
 * gathers mesh-instance nodes into a growing pointer array, and small helpers fill 3-float vectors
 * and 4x4 float matrices. Matrix setters write only the first 48 bytes, so ConstructMatrix or
 * CopyMatrix must supply the last row. The host calls acrxEntryPoint, which on the init message
 * allocates one shared app record in a static field and hands it to the app's init routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// These imports bind directly to the C runtime in msvcrt.dll with cdecl calls; sizes are uint,
	/// so one block stays under 4 GiB.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "sin", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double sin(double p0);

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "cos")]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern double cos(double p0);

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcpy", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* memcpy(void* p0, void* p1, uint p2);

	/// <summary>
	/// FreeBlock is the C free, so it should receive only pointers from malloc or realloc, or null.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "free")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void FreeBlock(void* p0);

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "malloc")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* malloc(uint p0);

	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "realloc")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* realloc(void* p0, uint p1);

	/// <summary>
	/// One app record shared by every entry-point call; it is null until the first init message
	/// allocates it.
	/// </summary>
	static unsafe CArAcTexturedMeshApp* app;

	/// <summary>
	/// Sets the first int to -1 and zeroes offsets 4 to 28, so the pointers at 8, 16, 20 and 24
	/// start null and FreeTmoMesh on a fresh record frees only nulls.
	/// </summary>
	internal static unsafe CArAcTMOMesh* InitTmoMesh(CArAcTMOMesh* a)
	{
		*(int*)((byte*)(nint)a + 4) = 0;
		*(int*)((byte*)(nint)a + 8) = 0;
		*(int*)a = -1;
		*(int*)((byte*)(nint)a + 12) = 0;
		*(int*)((byte*)(nint)a + 16) = 0;
		*(int*)((byte*)(nint)a + 20) = 0;
		*(int*)((byte*)(nint)a + 24) = 0;
		*(int*)((byte*)(nint)a + 28) = 0;
		return a;
	}

	internal static unsafe void FreeTmoMesh(CArAcTMOMesh* a)
	{
		// Frees the blocks at offsets 16, 20, 24 and 8 but leaves the pointers in place, so the
		// record needs InitTmoMesh again before reuse.
		FreeBlock(*(void**)((byte*)(nint)a + 16));
		FreeBlock(*(void**)((byte*)(nint)a + 20));
		FreeBlock(*(void**)((byte*)(nint)a + 24));
		FreeBlock(*(void**)((byte*)(nint)a + 8));
	}

	internal static unsafe CArSpinlock* InitSpinlock(CArSpinlock* a)
	{
		// Initializing a spinlock is the same as resetting it: the first int becomes 0.
		ResetSpinlock(a);
		return a;
	}

	internal static unsafe void ResetSpinlock(CArSpinlock* a)
	{
		*(int*)a = 0;
	}

	internal static unsafe void ReleaseSpinlock(CArSpinlock* a)
	{
	}

	/// <summary>
	/// Only the int at offset 520 is cleared; the bytes before it keep whatever the memory held.
	/// </summary>
	internal static unsafe CArMaterialFile* InitMaterialFile(CArMaterialFile* a)
	{
		*(int*)((byte*)(nint)a + 520) = 0;
		return a;
	}

	/// <summary>
	/// Clearing offsets 16 and 20 gives AddMeshNode an empty array, since realloc on a null pointer
	/// behaves like malloc.
	/// </summary>
	internal static unsafe ArAc3dsReader* InitReader(ArAc3dsReader* a)
	{
		*(int*)((byte*)(nint)a + 4) = 0;
		*(int*)((byte*)(nint)a + 16) = 0;
		*(int*)((byte*)(nint)a + 20) = 0;
		*(int*)((byte*)(nint)a + 24) = 0;
		*(int*)((byte*)(nint)a + 28) = 0;
		return a;
	}

	/// <summary>
	/// Appends the mesh-instance node to the block at offset 16, grown by one pointer, and counts it
	/// at offset 20.
	/// </summary>
	internal static unsafe void AddMeshNode(ArAc3dsReader* a, Lib3dsFile* f, Lib3dsMeshInstanceNode* node)
	{
		// Example: with count 2 the block is resized to 3 pointers (24 bytes in a 64-bit process),
		// the node lands in slot 2 and the count becomes 3. realloc keeps the earlier slots.
		int count = *(int*)((byte*)(nint)a + 20);
		void** nodes = (void**)realloc(*(void**)((byte*)(nint)a + 16), (uint)((count + 1) * sizeof(void*)));
		nodes[count] = node;
		*(void***)((byte*)(nint)a + 16) = nodes;
		*(int*)((byte*)(nint)a + 20) = count + 1;
	}

	/// <summary>
	/// Walks a sibling list through the pointer at offset 8. Only nodes whose int at offset 20 is 1
	/// go to AddMeshNode, and only their list at offset 12 is walked. Lists under any other node are
	/// skipped whole. Recursion depth follows the nesting depth of that list.
	/// </summary>
	internal static unsafe void ReadMeshNodes(ArAc3dsReader* a, Lib3dsFile* f, Lib3dsNode* first_node)
	{
		Lib3dsNode* node = first_node;
		while (node != null)
		{
			if (*(int*)((byte*)(nint)node + 20) == 1)
			{
				AddMeshNode(a, f, (Lib3dsMeshInstanceNode*)node);
				// The parent is appended before its child list is walked, so the array holds nodes
				// in depth-first pre-order.
				ReadMeshNodes(a, f, *(Lib3dsNode**)((byte*)(nint)node + 12));
			}
			// Sibling link; a null pointer ends this level.
			node = *(Lib3dsNode**)((byte*)(nint)node + 8);
		}
	}

	/// <summary>
	/// Writes nothing, so the three floats keep whatever the memory held.
	/// </summary>
	internal static unsafe ArVec3* ConstructVec(ArVec3* a)
	{
		return a;
	}

	internal static unsafe ArVec3* ConstructVec(ArVec3* a, float f0, float f1, float f2)
	{
		*(float*)a = f0;
		*(float*)((byte*)(nint)a + 4) = f1;
		*(float*)((byte*)(nint)a + 8) = f2;
		return a;
	}

	/// <summary>
	/// The byte offset is i*4, so i of 0, 1 and 2 gives x, y and z; there is no range check, so
	/// callers must keep i within 0..2.
	/// </summary>
	internal static unsafe float* VecAt(ArVec3* a, int i)
	{
		return (float*)((byte*)a + i * 4);
	}

	internal static unsafe float* VecAtConst(ArVec3* a, int i)
	{
		return (float*)((byte*)a + i * 4);
	}

	internal static unsafe float* VecX(ArVec3* a)
	{
		return (float*)a;
	}

	internal static unsafe float* VecY(ArVec3* a)
	{
		return (float*)((byte*)a + 4);
	}

	internal static unsafe float* VecZ(ArVec3* a)
	{
		return (float*)((byte*)a + 8);
	}

	internal static unsafe float* VecXConst(ArVec3* a)
	{
		return (float*)a;
	}

	internal static unsafe float* VecYConst(ArVec3* a)
	{
		return (float*)((byte*)a + 4);
	}

	internal static unsafe float* VecZConst(ArVec3* a)
	{
		return (float*)((byte*)a + 8);
	}

	internal static unsafe ArVec3* NegateVec(ArVec3* a, ArVec3* b)
	{
		// All three components of a are read as arguments before ConstructVec writes b, so a and b
		// may be the same vector.
		ConstructVec(b, -(*(float*)a), -(*(float*)((byte*)(nint)a + 4)), -(*(float*)((byte*)(nint)a + 8)));
		return b;
	}

	/// <summary>
	/// Sets only the last row to 0, 0, 0, 1. SetIdentity, SetRotation, SetTranslation and SetScale
	/// never touch offsets 48 to 60, so they rely on this row.
	/// </summary>
	internal static unsafe ArMatrix* ConstructMatrix(ArMatrix* a)
	{
		*(float*)((byte*)(nint)a + 48) = 0f;
		*(float*)((byte*)(nint)a + 52) = 0f;
		*(float*)((byte*)(nint)a + 56) = 0f;
		*(float*)((byte*)(nint)a + 60) = 1f;
		return a;
	}

	internal static unsafe ArMatrix* CopyMatrix(ArMatrix* a, ArMatrix* m)
	{
		// Copies all 16 floats, the last row included.
		memcpy((void*)a, (void*)m, 64u);
		return a;
	}

	/// <summary>
	/// Writes only the first three rows; together with the last row from ConstructMatrix the result
	/// is the full identity.
	/// </summary>
	internal static unsafe void SetIdentity(ArMatrix* a)
	{
		*(float*)a = 1f;
		*(float*)((byte*)(nint)a + 4) = 0f;
		*(float*)((byte*)(nint)a + 8) = 0f;
		*(float*)((byte*)(nint)a + 12) = 0f;
		*(float*)((byte*)(nint)a + 16) = 0f;
		*(float*)((byte*)(nint)a + 20) = 1f;
		*(float*)((byte*)(nint)a + 24) = 0f;
		*(float*)((byte*)(nint)a + 28) = 0f;
		*(float*)((byte*)(nint)a + 32) = 0f;
		*(float*)((byte*)(nint)a + 36) = 0f;
		*(float*)((byte*)(nint)a + 40) = 1f;
		*(float*)((byte*)(nint)a + 44) = 0f;
	}

	/// <summary>
	/// Fills the upper 3x3 block by Rodrigues' rotation formula and clears the fourth column of the
	/// first three rows. The result is a pure rotation only when Axis has unit length. Example:
	/// Theta 0 gives cos 1, 1-cos 0 and sin 0, so every term but the diagonal cos vanishes and the
	/// block is the identity.
	/// </summary>
	internal static unsafe void SetRotation(ArMatrix* a, ArVec3* Axis, float Theta)
	{
		// cos and sin run in double through the C runtime and are then narrowed to float.
		float cosTheta = (float)cos((double)Theta);
		float oneMinusCos = (float)(1.0 - cosTheta);
		float sinTheta = (float)sin((double)Theta);
		*(float*)a = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 0)) * *VecAt(Axis, 0) + cosTheta);
		*(float*)((byte*)(nint)a + 4) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 0)) * *VecAt(Axis, 1) - (double)sinTheta * (double)(*VecAt(Axis, 2)));
		*(float*)((byte*)(nint)a + 8) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 0)) * *VecAt(Axis, 2) + (double)sinTheta * (double)(*VecAt(Axis, 1)));
		*(float*)((byte*)(nint)a + 16) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 0)) * *VecAt(Axis, 1) + (double)sinTheta * (double)(*VecAt(Axis, 2)));
		*(float*)((byte*)(nint)a + 20) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 1)) * *VecAt(Axis, 1) + cosTheta);
		*(float*)((byte*)(nint)a + 24) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 1)) * *VecAt(Axis, 2) - (double)sinTheta * (double)(*VecAt(Axis, 0)));
		*(float*)((byte*)(nint)a + 32) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 0)) * *VecAt(Axis, 2) - (double)sinTheta * (double)(*VecAt(Axis, 1)));
		*(float*)((byte*)(nint)a + 36) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 1)) * *VecAt(Axis, 2) + (double)sinTheta * (double)(*VecAt(Axis, 0)));
		*(float*)((byte*)(nint)a + 40) = (float)((double)oneMinusCos * (double)(*VecAt(Axis, 2)) * *VecAt(Axis, 2) + cosTheta);
		*(float*)((byte*)(nint)a + 12) = 0f;
		*(float*)((byte*)(nint)a + 28) = 0f;
		*(float*)((byte*)(nint)a + 44) = 0f;
	}

	/// <summary>
	/// The translation goes to offsets 12, 28 and 44, the fourth column of a row-major matrix,
	/// which matches column vectors multiplied on the right.
	/// </summary>
	internal static unsafe void SetTranslation(ArMatrix* a, ArVec3* T)
	{
		*(float*)a = 1f;
		*(float*)((byte*)(nint)a + 4) = 0f;
		*(float*)((byte*)(nint)a + 8) = 0f;
		*(float*)((byte*)(nint)a + 16) = 0f;
		*(float*)((byte*)(nint)a + 20) = 1f;
		*(float*)((byte*)(nint)a + 24) = 0f;
		*(float*)((byte*)(nint)a + 32) = 0f;
		*(float*)((byte*)(nint)a + 36) = 0f;
		*(float*)((byte*)(nint)a + 40) = 1f;
		*(float*)((byte*)(nint)a + 12) = *VecAt(T, 0);
		*(float*)((byte*)(nint)a + 28) = *VecAt(T, 1);
		*(float*)((byte*)(nint)a + 44) = *VecAt(T, 2);
	}

	/// <summary>
	/// Example: S of (2, 3, 4) puts 2, 3 and 4 at offsets 0, 20 and 40, and every other float
	/// written here is 0.
	/// </summary>
	internal static unsafe void SetScale(ArMatrix* a, ArVec3* S)
	{
		*(float*)a = *VecAt(S, 0);
		*(float*)((byte*)(nint)a + 4) = 0f;
		*(float*)((byte*)(nint)a + 8) = 0f;
		*(float*)((byte*)(nint)a + 16) = 0f;
		*(float*)((byte*)(nint)a + 20) = *VecAt(S, 1);
		*(float*)((byte*)(nint)a + 24) = 0f;
		*(float*)((byte*)(nint)a + 32) = 0f;
		*(float*)((byte*)(nint)a + 36) = 0f;
		*(float*)((byte*)(nint)a + 40) = *VecAt(S, 2);
		*(float*)((byte*)(nint)a + 12) = 0f;
		*(float*)((byte*)(nint)a + 28) = 0f;
		*(float*)((byte*)(nint)a + 44) = 0f;
	}

	internal static unsafe AcRx.AppRetCode OnInitApp(CArAcTexturedMeshApp* a, void* pkt)
	{
		// Passes the same pointer, viewed as the base app record, to the base init routine and
		// returns its code unchanged.
		return OnInitArxApp((AcRxArxApp*)a, pkt);
	}

	/// <summary>
	/// The host's entry point: the init message creates the app record once and goes to OnInitApp;
	/// any other message is answered OK.
	/// </summary>
	internal static unsafe AcRx.AppRetCode acrxEntryPoint(AcRx.AppMsgCode msg, void* pkt)
	{
		// Every message other than init is acknowledged without touching app.
		if (msg != AcRx.AppMsgCode.kInitAppMsg)
		{
			return AcRx.AppRetCode.kRetOK;
		}
		if (app == null)
		{
			// malloc does not clear memory, so the record starts with arbitrary contents; later
			// init messages reuse this record instead of allocating again.
			app = (CArAcTexturedMeshApp*)malloc((uint)sizeof(CArAcTexturedMeshApp));
		}
		return OnInitApp(app, pkt);
	}
}
