/*
 * Collects P/Invoke bindings to Win32, the C runtime, the Direct3D 9 helper library, DirectSound
 * and the multimedia file API, plus static helpers that read and write native game structs through
 * raw pointers at fixed byte offsets. Each collection object (enemies, shots, effects, items,
 * things, point sprites) keeps a list whose head is at offset 0 and whose cursor is at offset 8.
 * Most forwarders act on whatever element that cursor holds, so callers must first position it
 * with ListBegin/ListNext, ListAdd or a search such as nm. Scene Release methods hand their
 * textures, meshes and sounds to ajb, ajg and agx. The Delete* helpers destroy an object and free
 * its block only when bit 1 of flags is set.
 */
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module
{
    /// <summary>
    /// Callers test bit 32768 of the result, which the API sets while the key is held down at the
    /// moment of the call.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern short GetAsyncKeyState(int p0);

    /// <summary>
    /// Double-precision C runtime math; the float wrappers atan2f, sqrtf, fabsf and acosf further
    /// down cast their arguments and results through these.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern double atan2(double p0, double p1);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern double sqrt(double p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int rand();

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixMultiply(D3DXMATRIX* p0, D3DXMATRIX* p1, D3DXMATRIX* p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXVECTOR3* D3DXVec3Normalize(D3DXVECTOR3* p0, D3DXVECTOR3* p1);

    /// <summary>
    /// Native allocation paired with delete below; blocks freed by the Delete* helpers and by air
    /// must have come from this allocator.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "??2@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void* @new(uint p0);

    [DllImport("msvcrt.dll", EntryPoint = "??3@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void delete(void* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void* memset(void* p0, int p1, uint p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXIntersectTri(D3DXVECTOR3* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, D3DXVECTOR3* p3, D3DXVECTOR3* p4, float* p5, float* p6, float* p7);

    [DllImport("kernel32.dll")]
    public static extern void Sleep(uint p0);

    [DllImport("user32.dll")]
    public static extern unsafe int DispatchMessageA(tagMSG* p0);

    [DllImport("user32.dll")]
    public static extern unsafe int TranslateMessage(tagMSG* p0);

    [DllImport("user32.dll")]
    public static extern unsafe int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    [DllImport("user32.dll")]
    public static extern unsafe int PeekMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4);

    [DllImport("kernel32.dll")]
    public static extern unsafe uint GetPrivateProfileIntA(sbyte* p0, sbyte* p1, int p2, sbyte* p3);

    [DllImport("kernel32.dll")]
    public static extern unsafe int WritePrivateProfileStringA(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe sbyte* strcat(sbyte* p0, sbyte* p1);

    [DllImport("kernel32.dll")]
    public static extern unsafe uint GetCurrentDirectoryA(uint p0, sbyte* p1);

    [DllImport("kernel32.dll")]
    public static extern unsafe uint GetFileAttributesA(sbyte* p0);

    [DllImport("user32.dll")]
    public static extern unsafe int DefWindowProcA(HWND__* p0, uint p1, uint p2, int p3);

    [DllImport("winmm.dll")]
    public static extern uint timeBeginPeriod(uint p0);

    [DllImport("user32.dll")]
    public static extern unsafe int UpdateWindow(HWND__* p0);

    [DllImport("user32.dll")]
    public static extern unsafe int MoveWindow(HWND__* p0, int p1, int p2, int p3, int p4, int p5);

    [DllImport("user32.dll")]
    public static extern unsafe int GetClientRect(HWND__* p0, tagRECT* p1);

    [DllImport("user32.dll")]
    public static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

    [DllImport("user32.dll")]
    public static extern unsafe HWND__* CreateWindowExA(uint p0, sbyte* p1, sbyte* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

    [DllImport("user32.dll")]
    public static extern unsafe ushort RegisterClassExA(tagWNDCLASSEXA* p0);

    [DllImport("gdi32.dll")]
    public static extern unsafe void* GetStockObject(int p0);

    [DllImport("user32.dll")]
    public static extern unsafe HICON__* LoadCursorA(HINSTANCE__* p0, sbyte* p1);

    [DllImport("user32.dll")]
    public static extern unsafe HICON__* LoadIconA(HINSTANCE__* p0, sbyte* p1);

    [DllImport("user32.dll")]
    public static extern unsafe int SetForegroundWindow(HWND__* p0);

    [DllImport("user32.dll")]
    public static extern unsafe int ShowWindow(HWND__* p0, int p1);

    [DllImport("user32.dll")]
    public static extern unsafe int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);

    [DllImport("user32.dll")]
    public static extern unsafe HWND__* FindWindowA(sbyte* p0, sbyte* p1);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int fclose(_iobuf* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe uint fread(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixPerspectiveFovLH(D3DXMATRIX* p0, float p1, float p2, float p3, float p4);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe uint fwrite(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXCreateFontA(IDirect3DDevice9* p0, int p1, uint p2, uint p3, uint p4, int p5, uint p6, uint p7, uint p8, uint p9, sbyte* p10, ID3DXFont** p11);

    [DllImport("user32.dll")]
    public static extern unsafe int ScreenToClient(HWND__* p0, tagPOINT* p1);

    [DllImport("user32.dll")]
    public static extern unsafe int GetCursorPos(tagPOINT* p0);

    [DllImport("kernel32.dll")]
    public static extern unsafe int SetCurrentDirectoryA(sbyte* p0);

    [DllImport("comdlg32.dll")]
    public static extern unsafe int GetOpenFileNameA(tagOFNA* p0);

    /// <summary>
    /// Used by acf and acg so that the second byte of a double-byte character is never mistaken for
    /// a path separator while scanning ANSI file names.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32", SetLastError = true)]
    public static extern unsafe int IsDBCSLeadByte(byte TestChar);

    /// <summary>
    /// Advances one whole character in an ANSI string, stepping over both bytes of a double-byte
    /// character; acg uses it as its loop step.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    public static extern unsafe sbyte *CharNextA(sbyte *lpsz);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int atoi(sbyte* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int getc(_iobuf* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe uint strlen(sbyte* p0);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXVECTOR3* D3DXVec3TransformCoord(D3DXVECTOR3* p0, D3DXVECTOR3* p1, D3DXMATRIX* p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixRotationY(D3DXMATRIX* p0, float p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixRotationZ(D3DXMATRIX* p0, float p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixInverse(D3DXMATRIX* p0, float* p1, D3DXMATRIX* p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixLookAtLH(D3DXMATRIX* p0, D3DXVECTOR3* p1, D3DXVECTOR3* p2, D3DXVECTOR3* p3);

    [DllImport("winmm.dll")]
    public static extern uint timeGetTime();

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void srand(uint p0);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXCreateSprite(IDirect3DDevice9* p0, ID3DXSprite** p1);

    [DllImport("d3d9.dll")]
    public static extern unsafe IDirect3D9* Direct3DCreate9(uint p0);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXVECTOR3* D3DXVec3Project(D3DXVECTOR3* p0, D3DXVECTOR3* p1, _D3DVIEWPORT9* p2, D3DXMATRIX* p3, D3DXMATRIX* p4, D3DXMATRIX* p5);

    [DllImport("dsound.dll")]
    public static extern unsafe int DirectSoundCreate8(_GUID* p0, IDirectSound8** p1, IUnknown* p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixRotationYawPitchRoll(D3DXMATRIX* p0, float p1, float p2, float p3);

    /// <summary>
    /// The mmio functions are used together: mmioOpenA opens, WaveOpenFile and WaveStartDataRead
    /// seek and descend into chunks, and ahe closes the handle.
    /// </summary>
    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioAscend(HMMIO__* p0, _MMCKINFO* p1, uint p2);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe void* memcpy(void* p0, void* p1, uint p2);

    [DllImport("winmm.dll")]
    public static extern unsafe int mmioRead(HMMIO__* p0, sbyte* p1, int p2);

    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioDescend(HMMIO__* p0, _MMCKINFO* p1, _MMCKINFO* p2, uint p3);

    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioClose(HMMIO__* p0, uint p1);

    [DllImport("winmm.dll")]
    public static extern unsafe HMMIO__* mmioOpenA(sbyte* p0, _MMIOINFO* p1, uint p2);

    [DllImport("winmm.dll")]
    public static extern unsafe int mmioSeek(HMMIO__* p0, int p1, int p2);

    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioSetInfo(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioAdvance(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [DllImport("winmm.dll")]
    public static extern unsafe uint mmioGetInfo(HMMIO__* p0, _MMIOINFO* p1, uint p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixTranslation(D3DXMATRIX* p0, float p1, float p2, float p3);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixRotationX(D3DXMATRIX* p0, float p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe D3DXMATRIX* D3DXMatrixScaling(D3DXMATRIX* p0, float p1, float p2, float p3);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXCreateBox(IDirect3DDevice9* p0, float p1, float p2, float p3, ID3DXMesh** p4, ID3DXBuffer** p5);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern double fabs(double p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe sbyte* strcpy(sbyte* p0, sbyte* p1);

    [DllImport("kernel32.dll")]
    public static extern unsafe int lstrlenA(sbyte* p0);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXCreateTextureFromFileA(IDirect3DDevice9* p0, sbyte* p1, IDirect3DTexture9** p2);

    [DllImport("d3dx9.dll")]
    public static extern unsafe _D3DXFRAME* D3DXFrameFind(_D3DXFRAME* p0, sbyte* p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXLoadMeshHierarchyFromXA(sbyte* p0, uint p1, IDirect3DDevice9* p2, ID3DXAllocateHierarchy* p3, ID3DXLoadUserData* p4, _D3DXFRAME** p5, ID3DXAnimationController** p6);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int strcmp(sbyte* p0, sbyte* p1);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXCreateTextureFromFileExA(IDirect3DDevice9* p0, sbyte* p1, uint p2, uint p3, uint p4, uint p5, int p6, int p7, uint p8, uint p9, uint p10, _D3DXIMAGE_INFO* p11, tagPALETTEENTRY* p12, IDirect3DTexture9** p13);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXSaveTextureToFileA(sbyte* p0, int p1, IDirect3DBaseTexture9* p2, tagPALETTEENTRY* p3);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXLoadMeshFromXA(sbyte* p0, uint p1, IDirect3DDevice9* p2, ID3DXBuffer** p3, ID3DXBuffer** p4, ID3DXBuffer** p5, uint* p6, ID3DXMesh** p7);

    [DllImport("d3dx9.dll")]
    public static extern uint D3DXGetFVFVertexSize(uint p0);

    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXComputeBoundingBox(D3DXVECTOR3* p0, uint p1, uint p2, D3DXVECTOR3* p3, D3DXVECTOR3* p4);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern double acos(double p0);

    /// <summary>
    /// Keeps the C argument order, Y first then X, and returns radians in the range from -pi to pi.
    /// </summary>
    public static float atan2f(float _Y, float _X)
    {
        return ((float)(atan2((double)_Y, (double)_X)));
    }

    public static float sqrtf(float _X)
    {
        // The float is widened to double for the native call and the result is narrowed back, so
        // precision is that of float.
        return ((float )(sqrt(_X)));
    }

    /// <summary>
    /// With two float arguments C# overload resolution picks this exact match over the double
    /// extern, so float callers get a float result.
    /// </summary>
    public static float atan2(float _Y, float _X)
    {
        return (atan2f(_Y, _X));
    }

    /// <summary>
    /// Copies the raw 16-bit pattern of a half-precision value; no conversion to or from float
    /// takes place.
    /// </summary>
    public static unsafe D3DXFLOAT16 *mv(D3DXFLOAT16 *self, D3DXFLOAT16 *other)
    {
        *(ushort*)self = *(ushort*)other;
        return (self);
    }

    /// <summary>
    /// Writes x, y and z at offsets 0, 4 and 8 and returns self so the call can be nested inside
    /// another expression.
    /// </summary>
    public static unsafe D3DXVECTOR3 *mw(D3DXVECTOR3 *self, float x, float y, float z)
    {
        *(float*)self = x;
        *(float*)((byte*)self + 4) = y;
        *(float*)((byte*)self + 8) = z;
        return (self);
    }

    /// <summary>
    /// In-place addition: self becomes self plus other, component by component; other is left
    /// unchanged.
    /// </summary>
    public static unsafe D3DXVECTOR3 *mx(D3DXVECTOR3 *self, D3DXVECTOR3 *other)
    {
        *(float*)self += *(float*)other;
        *(float*)((byte*)self + 4) += *(float*)((byte*)other + 4);
        *(float*)((byte*)self + 8) += *(float*)((byte*)other + 8);
        return (self);
    }

    public static unsafe D3DXVECTOR3 *my(D3DXVECTOR3 *self, D3DXVECTOR3 *result, D3DXVECTOR3 *other)
    {
        // All three differences are evaluated before mw writes, so result may be the same vector
        // as self or other. Example: (5,2,1) minus (1,1,1) gives (4,1,0).
        mw(result, *(float*)self - *(float*)other, *(float*)((byte*)self + 4) - *(float*)((byte*)other + 4), *(float*)((byte*)self + 8) - *(float*)((byte*)other + 8));
        return (result);
    }

    public static unsafe float D3DXVec3Length(D3DXVECTOR3 *pV)
    {
        // Euclidean length; for (3,4,0) the sum of squares is 25 and the result is 5.
        return (sqrtf(*(float*)pV * *(float*)pV + *(float*)((byte*)pV + 4) * *(float*)((byte*)pV + 4) + *(float*)((byte*)pV + 8) * *(float*)((byte*)pV + 8)));
    }

    /// <summary>
    /// For Max greater than Min the result is Min plus rand() modulo the span, so it lies from Min
    /// up to Max minus 1; RAND(10, 13) yields 10, 11 or 12.
    /// </summary>
    public static int RAND(int Min, int Max)
    {
        // Equal bounds return 0 without calling rand(), so the random sequence does not advance on
        // that path.
        if (Min == Max)
        {
            return (0);
        }

        return (rand() % (Max - Min) + Min);
    }

    public static unsafe ID3DXAllocateHierarchy *nb(ID3DXAllocateHierarchy *self, ID3DXAllocateHierarchy *other)
    {
        return (self);
    }

    /// <summary>
    /// One step of vertical motion: the velocity at 428 is added to the height at 80 (the y of the
    /// position vector at 76), then reduced by 0.03. Example: height 1.0, velocity 0.2 gives height
    /// 1.2 and velocity 0.17 after one call.
    /// </summary>
    public static unsafe bool nd(CObject *self)
    {
        *(float*)((byte*)self + 80) += *(float*)((byte*)self + 428);
        *(float*)((byte*)self + 428) -= 0.03f;
        // Offset 92 is the floor height written by tq; dropping below it snaps the object onto the
        // floor, zeroes the velocity and reports true, otherwise false.
        if (*(float*)((byte*)self + 80) < *(float*)((byte*)self + 92))
        {
            *(float*)((byte*)self + 428) = 0f;
            *(float*)((byte*)self + 80) = *(float*)((byte*)self + 92);
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// The requested animation id at 792 is compared with the one last applied at 796, so aiz runs
    /// once per change rather than every frame.
    /// </summary>
    public static unsafe void nf(CChara *self)
    {
        if (*(int*)((byte*)self + 792) != *(int*)((byte*)self + 796))
        {
            // Passes the skin object embedded at 460 in the character and the requested id; the
            // stored copy is updated only after this call.
            aiz((CSkinObject*)((byte*)self + 460), (uint)(*(int*)((byte*)self + 792)), 0f, 0.08f);
            *(int*)((byte*)self + 796) = *(int*)((byte*)self + 792);
        }
    }

    /// <summary>
    /// Calls agw on every voice slot except the one at 676: two groups of six (492 and 540), two of
    /// three (588 and 636), two of two (620 and 660) and the single slot at 612, 23 slots in all,
    /// each CSound being 8 bytes.
    /// </summary>
    public static unsafe void ng(CChara *self)
    {
        int i;
        for (i = 0; i < 6; ++i)
        {
            agw((CSound*)((byte*)self + 492 + i * 8));
            agw((CSound*)((byte*)self + 540 + i * 8));
        }

        for (i = 0; i < 3; ++i)
        {
            agw((CSound*)((byte*)self + 588 + i * 8));
            agw((CSound*)((byte*)self + 636 + i * 8));
        }

        for (i = 0; i < 2; ++i)
        {
            agw((CSound*)((byte*)self + 620 + i * 8));
            agw((CSound*)((byte*)self + 660 + i * 8));
        }

        agw((CSound*)((byte*)self + 612));
    }

    /// <summary>
    /// Sets the sword state at 520 to 3 and zeroes the fields at 544 and 524; aew also uses state
    /// 3.
    /// </summary>
    public static unsafe void nh(CSword *self)
    {
        *(int*)((byte*)self + 544) = 0;
        *(int*)((byte*)self + 520) = 3;
        *(int*)((byte*)self + 524) = 0;
    }

    public static unsafe bool ni(CSwords *self)
    {
        return (*(byte*)((byte*)self + 8274) != 0);
    }

    /// <summary>
    /// Swords are 1652 bytes each, laid out from offset 4, so sword i lives at 4 + i * 1652 and the
    /// fifth ends at 8264, where the container's own fields begin.
    /// </summary>
    public static unsafe void nj(CSwords *self)
    {
        int i;
        for (i = 0; i < 5; ++i)
        {
            nh((CSword*)((byte*)self + 4 + i * 1652));
        }
    }

    /// <summary>
    /// The number read here is what nm compares against when searching for a specific enemy.
    /// </summary>
    public static unsafe int nl(CEnemy *self)
    {
        return (*(int*)((byte*)self + 468));
    }

    /// <summary>
    /// Linear search from the head. On a match the cursor is left on that enemy, which no and yc
    /// depend on; on a miss the cursor ends past the last element.
    /// </summary>
    public static unsafe bool nm(CEnemys *self, int Num)
    {
        ListBegin((EnemyList*)self);
        while (ListCurrent((EnemyList*)self) != null)
        {
            if (Num == nl(*(CEnemy**)((byte*)self + 8)))
            {
                return (true);
            }

            ListNext((EnemyList*)self);
        }

        return (false);
    }

    /// <summary>
    /// Acts on the enemy under the cursor, so a valid cursor is required.
    /// </summary>
    public static unsafe float nn(CEnemys *self, D3DXVECTOR3 Position)
    {
        return (nk(*(CEnemy**)((byte*)self + 8), Position));
    }

    public static unsafe D3DXVECTOR3 *no(CEnemys *self, D3DXVECTOR3 *result)
    {
        ne(*(CObject**)((byte*)self + 8), result);
        return (result);
    }

    /// <summary>
    /// Returns the zero vector when no enemy has the number, so callers never read through a cursor
    /// that ran off the list.
    /// </summary>
    public static unsafe D3DXVECTOR3 *no(CEnemys *self, D3DXVECTOR3 *result, int Num)
    {
        if (nm(self, Num))
        {
            ne(*(CObject**)((byte*)self + 8), result);
            return (result);
        }

        mw(result, 0f, 0f, 0f);
        return (result);
    }

    public static unsafe int np(CEnemys *self)
    {
        return (nl(*(CEnemy**)((byte*)self + 8)));
    }

    /// <summary>
    /// Turns the angle at 88 toward the target at 724 by at most 20 degrees per call, along the
    /// shorter way around the circle; the remaining difference is kept at 728.
    /// </summary>
    public static unsafe bool nu(CChara *self)
    {
        int i;
        int* angle = (int*)((byte*)self + 88);
        int* target = (int*)((byte*)self + 724);
        int* diff = (int*)((byte*)self + 728);
        // Only a call that starts already aligned returns true; the call that completes a turn
        // still returns false.
        if (*angle == *target)
        {
            return (true);
        }
        else
        {
            // Example: angle 350, target 10 takes the else branch, so diff is 360 - 350 + 10 = 20
            // and the angle moves 20 degrees forward to 370, wrapped below to 10.
            if (*angle < *target)
            {
                *diff = *target - *angle;
            }
            else
            {
                *diff = 360 - *angle + *target;
            }

            // A turn of more than half a circle is replaced by the opposite turn: angle 10, target
            // 350 gives diff 340, which becomes -20, so the angle steps down to -10 and wraps to
            // 350.
            if (*diff > 180)
            {
                *diff = (360 - *diff) * -1;
            }

            // Steps one degree at a time so that a difference smaller than 20 stops exactly on the
            // target.
            for (i = 0; i < 20; ++i)
            {
                if (*diff != 0)
                {
                    if (*diff > 0)
                    {
                        *angle += 1;
                        *diff -= 1;
                    }
                    else
                    {
                        *angle -= 1;
                        *diff += 1;
                    }
                }
                else
                {
                    break;
                }
            }

            // Wrapping keeps the angle within 0 to 360; exactly 360 is left as is.
            if (*angle > 360)
            {
                *angle -= 360;
            }

            if (*angle < 0)
            {
                *angle += 360;
            }

            return (false);
        }
    }

    /// <summary>
    /// Sets a one-shot request flag at 801 that nx consumes.
    /// </summary>
    public static unsafe void nv(CChara *self)
    {
        *(sbyte*)((byte*)self + 801) = 1;
    }

    /// <summary>
    /// When the flag from nv is set, gives the velocity at 428 an upward value of 0.2, which nd
    /// then reduces by 0.03 per call; the flag is cleared either way so one request yields one
    /// impulse.
    /// </summary>
    public static unsafe void nx(CChara *self)
    {
        if (*(byte*)((byte*)self + 801) != 0)
        {
            *(float*)((byte*)self + 428) = 0.2f;
        }

        *(sbyte*)((byte*)self + 801) = 0;
    }

    /// <summary>
    /// Sets the requested animation id at 792 to 8 and the counter at 820 to 30, the counter that
    /// vz, wb and wm compare.
    /// </summary>
    public static unsafe void oa(CChara *self)
    {
        *(int*)((byte*)self + 792) = 8;
        *(int*)((byte*)self + 820) = 30;
    }

    /// <summary>
    /// List layout: head pointer at 0, a second pointer at 4 and the iteration cursor at 8;
    /// starting an iteration copies the head into the cursor.
    /// </summary>
    public static unsafe void ListBegin(EnemyList *self)
    {
        *(CEnemy**)((byte*)self + 8) = *(CEnemy**)self;
    }

    /// <summary>
    /// Null once the list is empty or the cursor has passed the last element; every while loop over
    /// the list stops on that.
    /// </summary>
    public static unsafe CEnemy *ListCurrent(EnemyList *self)
    {
        return (*(CEnemy**)((byte*)self + 8));
    }

    public static unsafe D3DXVECTOR2 *of(D3DXVECTOR2 *self, float x, float y)
    {
        *(float*)self = x;
        *(float*)((byte*)self + 4) = y;
        return (self);
    }

    /// <summary>
    /// Multiplies in place with self on the left; the D3DX multiply allows the output to alias an
    /// input, so self can be both.
    /// </summary>
    public static unsafe D3DXMATRIX *og(D3DXMATRIX *self, D3DXMATRIX *other)
    {
        D3DXMatrixMultiply(self, self, other);
        return (self);
    }

    /// <summary>
    /// Writes all sixteen floats, with 1 at indices 0, 5, 10 and 15 and 0 elsewhere, so previous
    /// contents do not matter.
    /// </summary>
    public static unsafe D3DXMATRIX *D3DXMatrixIdentity(D3DXMATRIX *pOut)
    {
        float* m = (float*)pOut;
        m[14] = 0f;
        m[13] = 0f;
        m[12] = 0f;
        m[11] = 0f;
        m[9] = 0f;
        m[8] = 0f;
        m[7] = 0f;
        m[6] = 0f;
        m[4] = 0f;
        m[3] = 0f;
        m[2] = 0f;
        m[1] = 0f;
        m[15] = 1f;
        m[10] = 1f;
        m[5] = 1f;
        m[0] = 1f;
        return (pOut);
    }

    /// <summary>
    /// The device pointer is the first field of the graphics object; InitDirectGraphics zeroes it
    /// and CreateFont passes it to the D3DX font factory.
    /// </summary>
    public static unsafe IDirect3DDevice9 *GetDevice(CDirectGraphics *self)
    {
        return (*(IDirect3DDevice9**)self);
    }

    public static unsafe IDirect3DTexture9 *GetTexture(CTexture *self)
    {
        return (*(IDirect3DTexture9**)self);
    }

    /// <summary>
    /// Advances the counter at 96 by one per call until it reaches the limit at 92. Example: limit
    /// 3, counter 0 returns false three times, leaving counter 3, and true from then on.
    /// </summary>
    public static unsafe bool om(CEfect *self)
    {
        if (*(int*)((byte*)self + 92) > *(int*)((byte*)self + 96))
        {
            *(int*)((byte*)self + 96) += 1;
            return (false);
        }

        return (true);
    }

    /// <summary>
    /// Subtracts the speed at 120 from the alpha at 116 each call. Example: alpha 255, speed 100
    /// gives 155, then 55, then -45, which is clamped to 0 and reported as true.
    /// </summary>
    public static unsafe bool op(CEfect *self)
    {
        *(int*)((byte*)self + 116) -= *(int*)((byte*)self + 120);
        if (*(int*)((byte*)self + 116) < 0)
        {
            *(int*)((byte*)self + 116) = 0;
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Stores the five stat values at 552 to 568; the item getters read them back from the same
    /// offsets.
    /// </summary>
    public static unsafe void SetStatus(CItem *self, int Hp, int Atk, int Def, float Spd, int Time)
    {
        *(int*)((byte*)self + 552) = Hp;
        *(int*)((byte*)self + 556) = Atk;
        *(int*)((byte*)self + 560) = Def;
        *(float*)((byte*)self + 564) = Spd;
        *(int*)((byte*)self + 568) = Time;
    }

    /// <summary>
    /// Leaves the contents untouched and only returns the pointer; the Init helpers use this and
    /// the matching mw and ou overloads as field initializers that write nothing.
    /// </summary>
    public static unsafe D3DXVECTOR2 *of(D3DXVECTOR2 *self)
    {
        return (self);
    }

    public static unsafe D3DXVECTOR3 *mw(D3DXVECTOR3 *self)
    {
        return (self);
    }

    public static unsafe D3DXMATRIX *ou(D3DXMATRIX *self)
    {
        return (self);
    }

    /// <summary>
    /// Multiplies each component in place by the same factor; 0 collapses the vector, a negative
    /// factor reverses it.
    /// </summary>
    public static unsafe D3DXVECTOR3 *ov(D3DXVECTOR3 *self, float scale)
    {
        *(float*)self *= scale;
        *(float*)((byte*)self + 4) *= scale;
        *(float*)((byte*)self + 8) *= scale;
        return (self);
    }

    /// <summary>
    /// A CMatrix starts with three floats at 0 to 8 followed by a 64-byte matrix at 12; this zeroes
    /// the floats and sets the matrix to identity through ahf.
    /// </summary>
    public static unsafe CMatrix *ow(CMatrix *self)
    {
        ou((D3DXMATRIX*)((byte*)self + 12));
        *(float*)((byte*)self + 8) = 0f;
        *(float*)((byte*)self + 4) = 0f;
        *(float*)self = 0f;
        ahf(self);
        return (self);
    }

    /// <summary>
    /// A BBOX is 232 bytes; memset clears all of it afterwards, including the matrix at 12, so it
    /// starts as all zeros rather than identity.
    /// </summary>
    public static unsafe BBOX *ox(BBOX *self)
    {
        mw((D3DXVECTOR3*)self);
        ou((D3DXMATRIX*)((byte*)self + 12));
        mw((D3DXVECTOR3*)((byte*)self + 76));
        mw((D3DXVECTOR3*)((byte*)self + 88));
        mw((D3DXVECTOR3*)((byte*)self + 100));
        mw((D3DXVECTOR3*)((byte*)self + 112));
        mw((D3DXVECTOR3*)((byte*)self + 124));
        mw((D3DXVECTOR3*)((byte*)self + 136));
        mw((D3DXVECTOR3*)((byte*)self + 148));
        memset(self, 0, 232u);
        return (self);
    }

    public static unsafe void DestroyOBB(COBB *self)
    {
        ahx(self);
    }

    /// <summary>
    /// The position vector is at 0 and a 2D vector at 16; both are left as found.
    /// </summary>
    public static unsafe TLVERTEX *pd(TLVERTEX *self)
    {
        mw((D3DXVECTOR3*)self);
        of((D3DXVECTOR2*)((byte*)self + 16));
        return (self);
    }

    /// <summary>
    /// Appends a new effect and initializes the element under the cursor, forwarding every argument
    /// to oj with true as the final value.
    /// </summary>
    public static unsafe void pe(CEfects *self, CTexture *Tex, int MaxW, int MaxH, int W, int H, int WAni, int HAni, D3DXVECTOR3 Pos, int Type)
    {
        ListAdd((EfectList*)self);
        oj(*(CEfect**)((byte*)self + 8), Tex, MaxW, MaxH, W, H, WAni, HAni, Pos, Type, true);
    }

    public static unsafe void DestroyObject(CObject *self)
    {
        // Every CObject carries its OBB at offset 108; DestroyShot, DestroyThing and DestroyItem
        // all route through here.
        DestroyOBB((COBB*)((byte*)self + 108));
    }

    /// <summary>
    /// Moves the shot by its velocity at 548 and returns true once it should stop. pm acts on a
    /// true result.
    /// </summary>
    public static unsafe bool pk(CShot *self, CStage *stage)
    {
        mx((D3DXVECTOR3*)((byte*)self + 76), (D3DXVECTOR3*)((byte*)self + 548));
        // Offsets 76 and 84 are the x and z of the position; leaving the range of roughly 0.5 to
        // 239.3 on either axis ends the shot.
        if (*(float*)((byte*)self + 76) < 0.7)
        {
            return (true);
        }
        else if (*(float*)((byte*)self + 76) > 239.3)
        {
            return (true);
        }
        else if (*(float*)((byte*)self + 84) < 0.5)
        {
            return (true);
        }
        else if (*(float*)((byte*)self + 84) > 239.3)
        {
            return (true);
        }
        else if (*(int*)((byte*)self + 544) >= 500)
        {
            return (true);
        }
        else if (py(stage, *(D3DXVECTOR3*)((byte*)self + 76)) >= *(float*)((byte*)self + 80))
        {
            return (true);
        }

        *(int*)((byte*)self + 544) += 1;
        return (false);
    }

    /// <summary>
    /// Appends a shot using the shared mesh embedded at offset 16, with a speed factor of RAND(10,
    /// 13) / 10, which is 1.0, 1.1 or 1.2.
    /// </summary>
    public static unsafe void pl(CShots *self, int Type, D3DXVECTOR3 Pos, D3DXVECTOR3 EndPos, int ShotType, int Atk, float Size)
    {
        ListAdd((ShotList*)self);
        pi(*(CShot**)((byte*)self + 8), (CXFile*)((byte*)self + 16), Atk, RAND(10, 13) / 10f, Pos, EndPos, ShotType);
    }

    /// <summary>
    /// Runs pk on each shot in turn; pk moves the shot as a side effect, so this is the per-frame
    /// step for every shot.
    /// </summary>
    public static unsafe void pm(CShots *self, CStage *stage)
    {
        ListBegin((ShotList*)self);
        while (ListCurrent((ShotList*)self) != null)
        {
            if (pk(*(CShot**)((byte*)self + 8), stage))
            {
                ph(self);
            }

            ListNext((ShotList*)self);
        }
    }

    public static unsafe void pn(CShots *self)
    {
        pj(*(CShot**)((byte*)self + 8));
    }

    public static unsafe void ListBegin(ShotList *self)
    {
        *(CShot**)((byte*)self + 8) = *(CShot**)self;
    }

    public static unsafe CShot *ListCurrent(ShotList *self)
    {
        return (*(CShot**)((byte*)self + 8));
    }

    /// <summary>
    /// The object's owned parts are always destroyed; only when bit 1 of flags is set is its own
    /// block also freed with delete, so with 0 the caller keeps the storage.
    /// </summary>
    public static unsafe void *DeleteShot(CShot *self, uint flags)
    {
        DestroyShot(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    public static unsafe void DestroyShot(CShot *self)
    {
        DestroyObject((CObject*)self);
    }

    /// <summary>
    /// The rotation at 5304 goes down 1 per call while virtual key 65 is held and up 1 while key 83
    /// is held; both together cancel out.
    /// </summary>
    public static unsafe void pz(CStage *self)
    {
        float* rotate = (float*)((byte*)self + 5304);
        if ((GetAsyncKeyState(65) & 32768) != 0)
        {
            *rotate -= 1f;
        }

        if ((GetAsyncKeyState(83) & 32768) != 0)
        {
            *rotate += 1f;
        }

        // Wraps the result back into 0 to 360, the range uo reports.
        if (*rotate > 360f)
        {
            *rotate -= 360f;
        }

        if (*rotate < 0f)
        {
            *rotate += 360f;
        }
    }

    /// <summary>
    /// Sets the two matrices at 80 and 144 to identity and zeroes the device pointer and the
    /// integer fields at 60, 64 and 68.
    /// </summary>
    public static unsafe CDirectGraphics *InitDirectGraphics(CDirectGraphics *self)
    {
        ou((D3DXMATRIX*)((byte*)self + 80));
        ou((D3DXMATRIX*)((byte*)self + 144));
        D3DXMatrixIdentity((D3DXMATRIX*)((byte*)self + 80));
        D3DXMatrixIdentity((D3DXMATRIX*)((byte*)self + 144));
        *(int*)self = 0;
        *(int*)((byte*)self + 60) = 0;
        *(int*)((byte*)self + 68) = 0;
        *(int*)((byte*)self + 64) = 0;
        return (self);
    }

    public static unsafe ID3DXSprite *GetSprite(CDirectGraphics *self)
    {
        return (*(ID3DXSprite**)((byte*)self + 72));
    }

    /// <summary>
    /// Zeroes the three pointer-sized fields; GetSoundDevice reads the first one.
    /// </summary>
    public static unsafe CDirectSound *InitDirectSound(CDirectSound *self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        return (self);
    }

    public static unsafe void DestroyDirectSound(CDirectSound *self)
    {
        ReleaseDirectSound(self);
    }

    /// <summary>
    /// A CSound is 8 bytes, two zeroed integers; that size is why callers index sound arrays with a
    /// stride of 8.
    /// </summary>
    public static unsafe CSound *InitSound(CSound *self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    /// <summary>
    /// Zeroes the texture pointer at 0, which GetTexture returns, and the field at 4, leaving the
    /// 2D vector at 8 as found; textures are 44 bytes in arrays.
    /// </summary>
    public static unsafe CTexture *InitTexture(CTexture *self)
    {
        of((D3DXVECTOR2*)((byte*)self + 8));
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    /// <summary>
    /// The four CSound slots at 0, 8, 16 and 24 are the ones PlayEnterSound, PlayCancelSound,
    /// PlayItemSound and PlayDefeatSound play.
    /// </summary>
    public static unsafe CApp *InitApp(CApp *self)
    {
        InitSound((CSound*)self);
        InitSound((CSound*)((byte*)self + 8));
        InitSound((CSound*)((byte*)self + 16));
        InitSound((CSound*)((byte*)self + 24));
        // The current directory is stored in a 512-byte buffer at 36, which is why the next fields
        // start at 548.
        GetCurrentDirectoryA(512u, (sbyte*)((byte*)self + 36));
        *(int*)((byte*)self + 32) = 0;
        *(int*)((byte*)self + 548) = 0;
        *(sbyte*)((byte*)self + 552) = 0;
        *(sbyte*)((byte*)self + 553) = 0;
        return (self);
    }

    public static unsafe void ReleaseApp(CApp *self)
    {
        agx((CSound*)self);
        agx((CSound*)((byte*)self + 8));
        agx((CSound*)((byte*)self + 16));
        agx((CSound*)((byte*)self + 24));
    }

    /// <summary>
    /// Writes self minus other into result; both sources are read before the write, so result may
    /// alias either.
    /// </summary>
    public static unsafe D3DXVECTOR2 *qz(D3DXVECTOR2 *self, D3DXVECTOR2 *result, D3DXVECTOR2 *other)
    {
        of(result, *(float*)self - *(float*)other, *(float*)((byte*)self + 4) - *(float*)((byte*)other + 4));
        return (result);
    }

    public static unsafe D3DXVECTOR3 *ra(D3DXVECTOR3 *self, D3DXVECTOR3 *other)
    {
        *(float*)self -= *(float*)other;
        *(float*)((byte*)self + 4) -= *(float*)((byte*)other + 4);
        *(float*)((byte*)self + 8) -= *(float*)((byte*)other + 8);
        return (self);
    }

    /// <summary>
    /// Divides by multiplying with the reciprocal; a divisor of 0 gives infinities or NaN under
    /// IEEE float rules, with no exception.
    /// </summary>
    public static unsafe D3DXVECTOR3 *rb(D3DXVECTOR3 *self, float divisor)
    {
        float f = 1f / divisor;
        *(float*)self *= f;
        *(float*)((byte*)self + 4) *= f;
        *(float*)((byte*)self + 8) *= f;
        return (self);
    }

    public static unsafe float D3DXVec2Length(D3DXVECTOR2 *pV)
    {
        return (sqrtf(*(float*)pV * *(float*)pV + *(float*)((byte*)pV + 4) * *(float*)((byte*)pV + 4)));
    }

    /// <summary>
    /// Starts aix at the root frame pointer stored at offset 8, covering the whole frame hierarchy.
    /// </summary>
    public static unsafe void re(CSkinXFile *self)
    {
        aix(self, *(_D3DXFRAME**)((byte*)self + 8));
    }

    /// <summary>
    /// A CSkinObject's first field is its CSkinXFile pointer; rg and rh forward through it.
    /// </summary>
    public static unsafe void rg(CSkinObject *self, D3DXMATRIX Matrix)
    {
        rd(*(CSkinXFile**)self, Matrix);
    }

    public static unsafe void rh(CSkinObject *self)
    {
        re(*(CSkinXFile**)self);
    }

    /// <summary>
    /// Returns the largest of the three floats at 96, 100 and 104. Example: (2,5,3) fails both
    /// comparisons that favour x or z and returns y, 5.
    /// </summary>
    public static unsafe float rj(CObject *self)
    {
        float Rote;
        float x = *(float*)((byte*)self + 96);
        float y = *(float*)((byte*)self + 100);
        float z = *(float*)((byte*)self + 104);
        if (x > z)
        {
            if (x > y)
            {
                Rote = x;
            }
            else
            {
                Rote = y;
            }
        }
        else if (z > y)
        {
            Rote = z;
        }
        else
        {
            Rote = y;
        }

        return (Rote);
    }

    /// <summary>
    /// True while the counter at 1172 + 4i is strictly after the start at 524 + 4i and before start
    /// plus the length at 516 + 4i. Example: start 10, length 5 gives true for 11 to 14.
    /// </summary>
    public static unsafe bool rk(CEnemy *self, int i)
    {
        int current = *(int*)((byte*)self + 1172 + i * 4);
        if (current < *(int*)((byte*)self + 516 + i * 4) + *(int*)((byte*)self + 524 + i * 4) && current > *(int*)((byte*)self + 524 + i * 4))
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Rebuilds the world matrix each frame: identity, then ahj with the angle at 88, then ahg with
    /// the position at 76, then ahq.
    /// </summary>
    public static unsafe void rn(CEnemy *self, bool bPauseFlg)
    {
        ahf((CMatrix*)self);
        ahj((CMatrix*)self, *(int*)((byte*)self + 88));
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        // While paused the animation clock is not advanced, but the model is still posed and
        // processed with the current matrix.
        if (!bPauseFlg)
        {
            rf((CSkinObject*)((byte*)self + 444), 0.01);
        }

        rg((CSkinObject*)((byte*)self + 444), *(D3DXMATRIX*)((byte*)self + 12));
        rh((CSkinObject*)((byte*)self + 444));
        // Both OBBs, at 108 and 532, are moved with the same world matrix so collision follows the
        // drawn model.
        ahw((COBB*)((byte*)self + 108), *(D3DXMATRIX*)((byte*)self + 12));
        ahw((COBB*)((byte*)self + 532), *(D3DXMATRIX*)((byte*)self + 12));
    }

    /// <summary>
    /// Zeroes the pointer fields and sets the field at 12 to 1.
    /// </summary>
    public static unsafe CSkinObject *ry(CSkinObject *self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 1;
        *(int*)((byte*)self + 20) = 0;
        *(int*)((byte*)self + 16) = 0;
        return (self);
    }

    public static unsafe void rz(CSkinObject *self)
    {
        sa(self);
    }

    /// <summary>
    /// sc, sd and se only store pointers to shared objects; the enemy does not own the character,
    /// shot list or effect list.
    /// </summary>
    public static unsafe void sc(CEnemy *self, CChara *Chara)
    {
        *(CChara**)((byte*)self + 432) = Chara;
    }

    public static unsafe void sd(CEnemy *self, CShots *cs)
    {
        *(CShots**)((byte*)self + 436) = cs;
    }

    public static unsafe void se(CEnemy *self, CEfects *ef)
    {
        *(CEfects**)((byte*)self + 440) = ef;
    }

    /// <summary>
    /// Appends an enemy and initializes it with the mesh for its type, slot 12 + EnemyType * 28;
    /// there are 30 slots, so EnemyType must be 0 to 29.
    /// </summary>
    public static unsafe void sg(CEnemys *self, int EnemyType, int Number, D3DXVECTOR3 Pos)
    {
        ListAdd((EnemyList*)self);
        rl(*(CEnemy**)((byte*)self + 8), (CSkinXFile*)((byte*)self + 12 + EnemyType * 28), EnemyType, Number, Pos);
        // Copies the shared character, shot list and effect list pointers held at 860, 852 and 856
        // into the new enemy; they must be set beforehand with xs, xt and the field at 856.
        sc(*(CEnemy**)((byte*)self + 8), *(CChara**)((byte*)self + 860));
        sd(*(CEnemy**)((byte*)self + 8), *(CShots**)((byte*)self + 852));
        se(*(CEnemy**)((byte*)self + 8), *(CEfects**)((byte*)self + 856));
    }

    /// <summary>
    /// Calls rm for every enemy, passing the pause flag through.
    /// </summary>
    public static unsafe void sh(CEnemys *self, bool bPause)
    {
        ListBegin((EnemyList*)self);
        while (ListCurrent((EnemyList*)self) != null)
        {
            rm(*(CEnemy**)((byte*)self + 8), bPause);
            ListNext((EnemyList*)self);
        }
    }

    public static unsafe void si(CEnemys *self, bool bPauseFlg)
    {
        rn(*(CEnemy**)((byte*)self + 8), bPauseFlg);
    }

    /// <summary>
    /// Releases all 30 per-type meshes and then clears the list.
    /// </summary>
    public static unsafe void sj(CEnemys *self)
    {
        ListBegin((EnemyList*)self);
        while (ListCurrent((EnemyList*)self) != null)
        {
            ListNext((EnemyList*)self);
        }

        int i;
        for (i = 0; i < 30; ++i)
        {
            rx((CSkinXFile*)((byte*)self + 12 + i * 28));
        }

        ListClear((EnemyList*)self);
    }

    public static unsafe void *DeleteEnemy(CEnemy *self, uint flags)
    {
        DestroyEnemy(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// The 32-bit colour is stored bit for bit as an int.
    /// </summary>
    public static unsafe void so(CSprite *self, uint Color)
    {
        *(int*)((byte*)self + 88) = (int)Color;
    }

    public static unsafe void *DeleteEndingScene(CEndingScene *self, uint flags)
    {
        DestroyEndingScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// The counter at 136 rises by one every call.
    /// </summary>
    public static unsafe void su(CEndingScene *self)
    {
        *(int*)((byte*)self + 136) += 1;
        // endingAnimFrames is a static counter shared by every ending scene; every 10 calls it
        // advances the frame index at 140, which cycles 0, 1, 2, 3 and back to 0.
        endingAnimFrames += 1;
        if (endingAnimFrames >= 10)
        {
            endingAnimFrames = 0;
            *(int*)((byte*)self + 140) += 1;
            if (*(int*)((byte*)self + 140) >= 4)
            {
                *(int*)((byte*)self + 140) = 0;
            }
        }

        // From the 5500th call on, the float at 144 grows by 0.5 per call.
        if (*(int*)((byte*)self + 136) <= -250 || *(int*)((byte*)self + 136) >= 5500)
        {
            *(float*)((byte*)self + 144) = (float)(*(float*)((byte*)self + 144) + 0.5);
        }
    }

    public static unsafe void ReleaseEndingScene(CEndingScene *self)
    {
        ajb((CTexture*)((byte*)self + 4));
        ajb((CTexture*)((byte*)self + 92));
        agx((CSound*)((byte*)self + 152));
    }

    /// <summary>
    /// Writes self plus other into result; both are read first, so result may alias either.
    /// </summary>
    public static unsafe D3DXVECTOR3 *sy(D3DXVECTOR3 *self, D3DXVECTOR3 *result, D3DXVECTOR3 *other)
    {
        mw(result, *(float*)self + *(float*)other, *(float*)((byte*)self + 4) + *(float*)((byte*)other + 4), *(float*)((byte*)self + 8) + *(float*)((byte*)other + 8));
        return (result);
    }

    public static unsafe void tf(CXFile *self)
    {
        ajg(self);
    }

    public static unsafe void th(CSkinXFile *self)
    {
        rx(self);
    }

    public static unsafe D3DXMATRIX *tj(CSkinObject *self, D3DXMATRIX *result, sbyte *Name)
    {
        ti(*(CSkinXFile**)self, result, Name);
        return (result);
    }

    /// <summary>
    /// Integer division truncates toward zero. Example: Atk 50, Def 30 gives 25 - 7 = 18.
    /// </summary>
    public static int DamageCalculation(int Atk, int Def)
    {
        int Dam = Atk / 2 - Def / 4;
        // Any zero or negative result is replaced by RAND(0, 1).
        if (Dam <= 0)
        {
            Dam = RAND(0, 1);
        }

        return (Dam);
    }

    public static unsafe void PlayEnterSound(CApp *self)
    {
        agt((CSound*)self, 0, false);
    }

    public static unsafe void PlayCancelSound(CApp *self)
    {
        agt((CSound*)((byte*)self + 8), 0, false);
    }

    public static unsafe void tp(CObject *self)
    {
        ahx((COBB*)((byte*)self + 108));
    }

    /// <summary>
    /// Sets the floor height that nd compares against.
    /// </summary>
    public static unsafe void tq(CObject *self, float Height)
    {
        *(float*)((byte*)self + 92) = Height;
    }

    /// <summary>
    /// The angle stored at 88; vb and yb return it converted to float.
    /// </summary>
    public static unsafe int tr(CObject *self)
    {
        return (*(int*)((byte*)self + 88));
    }

    /// <summary>
    /// tc fills result from the object's OBB at 108.
    /// </summary>
    public static unsafe BBOX *ts(CObject *self, BBOX *result)
    {
        tc((COBB*)((byte*)self + 108), result);
        return (result);
    }

    /// <summary>
    /// Sets the alpha and per-call decrement that op uses for fading.
    /// </summary>
    public static unsafe void tv(CEfect *self, int Alpha, int Spd)
    {
        *(int*)((byte*)self + 116) = Alpha;
        *(int*)((byte*)self + 120) = Spd;
    }

    public static unsafe void tw(CEfect *self, int r, int g, int b)
    {
        *(int*)((byte*)self + 124) = r;
        *(int*)((byte*)self + 128) = g;
        *(int*)((byte*)self + 132) = b;
    }

    public static unsafe int ty(CEfect *self)
    {
        return (*(int*)((byte*)self + 200));
    }

    /// <summary>
    /// Appends an effect and initializes it with ok instead of oj, forwarding all arguments and
    /// true.
    /// </summary>
    public static unsafe void ua(CEfects *self, CTexture *Tex, int MaxW, int MaxH, int W1, int H1, int W2, int H2, D3DXVECTOR3 Pos, int Type)
    {
        ListAdd((EfectList*)self);
        ok(*(CEfect**)((byte*)self + 8), Tex, MaxW, MaxH, W1, H1, W2, H2, Pos, Type, true);
    }

    public static unsafe void ub(CEfects *self)
    {
        ol(*(CEfect**)((byte*)self + 8));
    }

    public static unsafe void ud(CEfects *self)
    {
        ListClear((EfectList*)self);
    }

    public static unsafe void ue(CEfects *self, D3DXMATRIX Mat)
    {
        tt(*(CEfect**)((byte*)self + 8), Mat);
    }

    public static unsafe void uf(CEfects *self, int Spd, D3DXVECTOR3 MaxScale)
    {
        tu(*(CEfect**)((byte*)self + 8), Spd, MaxScale);
    }

    public static unsafe void ug(CEfects *self, int Alpha, int Spd)
    {
        tv(*(CEfect**)((byte*)self + 8), Alpha, Spd);
    }

    public static unsafe void uh(CEfects *self, int r, int g, int b)
    {
        tw(*(CEfect**)((byte*)self + 8), r, g, b);
    }

    public static unsafe void ui(CEfects *self, D3DXVECTOR3 Rotate)
    {
        tx(*(CEfect**)((byte*)self + 8), Rotate);
    }

    /// <summary>
    /// Releases the two stage textures at 120 and 164 and the mesh at 80.
    /// </summary>
    public static unsafe void uk(CStage *self)
    {
        ajb((CTexture*)((byte*)self + 120));
        ajb((CTexture*)((byte*)self + 164));
        ajg((CXFile*)((byte*)self + 80));
    }

    /// <summary>
    /// Height grid: 32 floats per row from offset 304 up to 4400. Wall grid: 30 bytes per row from
    /// 4400 up to 5300, just before the integer read by uq.
    /// </summary>
    public static unsafe void um(CStage *self, int *Chip)
    {
        float* height = (float*)((byte*)self + 304);
        sbyte* wall = (sbyte*)((byte*)self + 4400);
        for (int i = 0; i < 30; ++i)
        {
            for (int j = 0; j < 30; ++j)
            {
                // Cells whose stored height is already 28 or 29 keep their height; the others copy
                // four corner values from Chip, which is indexed with 30 per row.
                if (height[i * 32 + j] != 28f && height[i * 32 + j] != 29f)
                {
                    height[i * 32 + j] = Chip[i * 30 + j];
                    height[i * 32 + j + 1] = Chip[i * 30 + j + 1];
                    height[(i + 1) * 32 + j + 1] = Chip[(i + 1) * 30 + j + 1];
                    height[(i + 1) * 32 + j] = Chip[(i + 1) * 30 + j];
                }

                // Every wall flag is cleared in the first pass so the second pass rebuilds walls
                // from Chip alone.
                wall[i * 30 + j] = 0;
            }
        }

        for (int i = 0; i < 30; ++i)
        {
            for (int j = 0; j < 30; ++j)
            {
                // A chip value of 28 marks the cell as a wall for up, and 29 forces the cell's
                // corner height to 0.
                if (Chip[i * 30 + j] == 28)
                {
                    wall[i * 30 + j] = 1;
                }

                if (Chip[i * 30 + j] == 29)
                {
                    height[i * 32 + j] = 0f;
                }
            }
        }
    }

    public static unsafe void un(CStage *self, CEfects *cEf)
    {
        *(CEfects**)((byte*)self + 76) = cEf;
    }

    public static unsafe float uo(CStage *self)
    {
        return (*(float*)((byte*)self + 5304));
    }

    /// <summary>
    /// Reads the wall byte of row i, column j from the 30 by 30 grid; both indices must be 0 to 29.
    /// </summary>
    public static unsafe bool up(CStage *self, int i, int j)
    {
        return (*(byte*)((byte*)self + 4400 + i * 30 + j) != 0);
    }

    public static unsafe int uq(CStage *self)
    {
        return (*(int*)((byte*)self + 5300));
    }

    public static unsafe void ur(CShot *self)
    {
        tp((CObject*)self);
    }

    public static unsafe int us(CShot *self)
    {
        return (*(int*)((byte*)self + 540));
    }

    /// <summary>
    /// Releases the shared mesh at 16 and the textures at 56 and 100, then each shot's OBB through
    /// ur, then clears the list.
    /// </summary>
    public static unsafe void uv(CShots *self)
    {
        ajg((CXFile*)((byte*)self + 16));
        ajb((CTexture*)((byte*)self + 56));
        ajb((CTexture*)((byte*)self + 100));
        ListBegin((ShotList*)self);
        while (ListCurrent((ShotList*)self) != null)
        {
            ur(*(CShot**)((byte*)self + 8));
            ListNext((ShotList*)self);
        }

        ListClear((ShotList*)self);
    }

    /// <summary>
    /// Stores the shared effect list pointer at 12; the list is not owned.
    /// </summary>
    public static unsafe void uw(CShots *self, CEfects *ef)
    {
        *(CEfects**)((byte*)self + 12) = ef;
    }

    public static unsafe int ux(CShots *self)
    {
        return (us(*(CShot**)((byte*)self + 8)));
    }

    public static unsafe BBOX *uy(CShots *self, BBOX *result)
    {
        ts(*(CObject**)((byte*)self + 8), result);
        return (result);
    }

    public static unsafe D3DXVECTOR3 *uz(CShots *self, D3DXVECTOR3 *result)
    {
        ne(*(CObject**)((byte*)self + 8), result);
        return (result);
    }

    public static unsafe float va(CShots *self)
    {
        return (rj(*(CObject**)((byte*)self + 8)));
    }

    public static unsafe float vb(CShots *self)
    {
        return (tr(*(CObject**)((byte*)self + 8)));
    }

    /// <summary>
    /// Same order as rn, with two more calls using the fields at 804 and 808 after the angle at 88
    /// and before the translation.
    /// </summary>
    public static unsafe void vd(CChara *self, bool PauseFlg)
    {
        ahf((CMatrix*)self);
        ahj((CMatrix*)self, *(int*)((byte*)self + 88));
        ahl((CMatrix*)self, *(int*)((byte*)self + 804));
        ahn((CMatrix*)self, *(int*)((byte*)self + 808));
        ahg((CMatrix*)self, *(D3DXVECTOR3*)((byte*)self + 76));
        ahq((CMatrix*)self);
        if (!PauseFlg)
        {
            rf((CSkinObject*)((byte*)self + 460), 0.01);
        }

        rg((CSkinObject*)((byte*)self + 460), *(D3DXMATRIX*)((byte*)self + 12));
        // The model is processed only when the counter at 708 is even, so a counter that changes
        // each frame shows it on alternate frames; vi resets the counter to 0.
        if ((*(int*)((byte*)self + 708) % 2) == 0)
        {
            rh((CSkinObject*)((byte*)self + 460));
        }

        ahw((COBB*)((byte*)self + 108), *(D3DXMATRIX*)((byte*)self + 12));
    }

    /// <summary>
    /// Releases the skin object, the mesh at 432 and every voice slot, including the one at 676
    /// that ng does not touch.
    /// </summary>
    public static unsafe void ve(CChara *self)
    {
        sa((CSkinObject*)((byte*)self + 460));
        rx((CSkinXFile*)((byte*)self + 432));
        for (int i = 0; i < 6; ++i)
        {
            agx((CSound*)((byte*)self + 492 + i * 8));
            agx((CSound*)((byte*)self + 540 + i * 8));
        }

        for (int i = 0; i < 3; ++i)
        {
            agx((CSound*)((byte*)self + 588 + i * 8));
            agx((CSound*)((byte*)self + 636 + i * 8));
        }

        for (int i = 0; i < 2; ++i)
        {
            agx((CSound*)((byte*)self + 620 + i * 8));
            agx((CSound*)((byte*)self + 660 + i * 8));
        }

        agx((CSound*)((byte*)self + 612));
        agx((CSound*)((byte*)self + 676));
    }

    /// <summary>
    /// Requests animation 14 and applies it at once through nf; ng then covers every slot before a
    /// voice from the pair at 620 is played.
    /// </summary>
    public static unsafe void vf(CChara *self)
    {
        *(int*)((byte*)self + 792) = 14;
        nf(self);
        ng(self);
        agt((CSound*)((byte*)self + 620 + RAND(0, 1) * 8), 0, false);
    }

    public static unsafe void vg(CChara *self)
    {
        *(int*)((byte*)self + 792) = 16;
        nf(self);
        ng(self);
        agt((CSound*)((byte*)self + 636 + RAND(0, 2) * 8), 0, false);
    }

    /// <summary>
    /// Requests animation 17; ng runs before nf here and no voice is played.
    /// </summary>
    public static unsafe void vh(CChara *self)
    {
        *(int*)((byte*)self + 792) = 17;
        ng(self);
        nf(self);
    }

    /// <summary>
    /// Zeroes the hit points at 684, requests animation 15, plays a voice from the pair at 660 and
    /// resets the counter at 708.
    /// </summary>
    public static unsafe void vi(CChara *self)
    {
        *(int*)((byte*)self + 684) = 0;
        *(int*)((byte*)self + 792) = 15;
        nf(self);
        ng(self);
        agt((CSound*)((byte*)self + 660 + RAND(0, 1) * 8), 0, false);
        *(int*)((byte*)self + 708) = 0;
    }

    /// <summary>
    /// The value goes to 860 with no range check.
    /// </summary>
    public static unsafe void vk(CChara *self, int Sr)
    {
        *(int*)((byte*)self + 860) = Sr;
    }

    public static unsafe void vl(CChara *self, CEnemys *Enemys)
    {
        *(CEnemys**)((byte*)self + 484) = Enemys;
    }

    public static unsafe void vm(CChara *self, CSwords *Swords)
    {
        *(CSwords**)((byte*)self + 488) = Swords;
    }

    public static unsafe void vo(CChara *self, bool type)
    {
        *(bool*)((byte*)self + 829) = type;
    }

    /// <summary>
    /// Raises hit points and caps them at 1000, e.g. 950 + 100 gives 1000; there is no lower bound,
    /// so a negative Plus can drive them below zero.
    /// </summary>
    public static unsafe void AddHp(CChara *self, int Plus)
    {
        *(int*)((byte*)self + 684) += Plus;
        if (*(int*)((byte*)self + 684) > 1000)
        {
            *(int*)((byte*)self + 684) = 1000;
        }
    }

    /// <summary>
    /// SetAtkPlus, SetDefPlus and SetSpdPlus each store a bonus with its duration; GetAtkTime,
    /// GetDefTime and GetSpdTime read the durations back.
    /// </summary>
    public static unsafe void SetAtkPlus(CChara *self, int Plus, int Time)
    {
        *(int*)((byte*)self + 696) = Plus;
        *(int*)((byte*)self + 712) = Time;
    }

    public static unsafe void SetDefPlus(CChara *self, int Plus, int Time)
    {
        *(int*)((byte*)self + 700) = Plus;
        *(int*)((byte*)self + 716) = Time;
    }

    public static unsafe void SetSpdPlus(CChara *self, float Plus, int Time)
    {
        *(float*)((byte*)self + 704) = Plus;
        *(int*)((byte*)self + 720) = Time;
    }

    /// <summary>
    /// This flag at 828 takes priority over all others in wc.
    /// </summary>
    public static unsafe void vt(CChara *self, bool type)
    {
        *(bool*)((byte*)self + 828) = type;
    }

    public static unsafe int vu(CChara *self)
    {
        return (*(int*)((byte*)self + 852));
    }

    public static unsafe bool vv(CChara *self)
    {
        return (*(byte*)((byte*)self + 800) != 0);
    }

    public static unsafe bool vw(CChara *self)
    {
        return (*(byte*)((byte*)self + 817) != 0);
    }

    public static unsafe bool vx(CChara *self)
    {
        return (*(byte*)((byte*)self + 818) != 0);
    }

    public static unsafe D3DXMATRIX *vy(CChara *self, D3DXMATRIX *Matrix, sbyte *name)
    {
        tj((CSkinObject*)((byte*)self + 460), Matrix, name);
        return (Matrix);
    }

    /// <summary>
    /// True while the counter at 820 is 1 to 39 for kinds 1 to 4 at 824, or 21 to 39 for kind 5;
    /// any other kind gives false.
    /// </summary>
    public static unsafe bool vz(CChara *self)
    {
        int count = *(int*)((byte*)self + 820);
        switch (*(int*)((byte*)self + 824))
        {
        case 1:
            if (count > 0 && count < 40)
            {
                return (true);
            }

            break;
        case 2:
            if (count > 0 && count < 40)
            {
                return (true);
            }

            break;
        case 3:
            if (count > 0 && count < 40)
            {
                return (true);
            }

            break;
        case 4:
            if (count > 0 && count < 40)
            {
                return (true);
            }

            break;
        case 5:
            if (count > 20 && count < 40)
            {
                return (true);
            }

            break;
        }

        return (false);
    }

    /// <summary>
    /// True when virtual key 90 is held or any of the flags checked by vx, vz, vv and vw or the
    /// byte at 830 is set; since every branch returns true, their order only decides which check
    /// runs first.
    /// </summary>
    public static unsafe bool wa(CChara *self)
    {
        if ((GetAsyncKeyState(90) & 32768) != 0)
        {
            return (true);
        }
        else if (vx(self))
        {
            return (true);
        }
        else if (vz(self))
        {
            return (true);
        }
        else if (vv(self))
        {
            return (true);
        }
        else if (vw(self))
        {
            return (true);
        }
        else if (*(byte*)((byte*)self + 830) != 0)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// True for kinds of 5 or more while the counter at 820 is 10 to 20 inclusive.
    /// </summary>
    public static unsafe bool wb(CChara *self)
    {
        if (*(int*)((byte*)self + 824) >= 5 && *(int*)((byte*)self + 820) <= 20 && *(int*)((byte*)self + 820) >= 10)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Priority order: flag 828 gives 3, then vv gives 0, then vx gives 4, then flag 829 clear
    /// gives 1 and set gives 2.
    /// </summary>
    public static unsafe int wc(CChara *self)
    {
        if (*(byte*)((byte*)self + 828) != 0)
        {
            return (3);
        }
        else if (vv(self))
        {
            return (0);
        }
        else if (vx(self))
        {
            return (4);
        }
        else if (*(byte*)((byte*)self + 829) == 0)
        {
            return (1);
        }

        return (2);
    }

    public static unsafe int GetHp(CChara *self)
    {
        return (*(int*)((byte*)self + 684));
    }

    public static unsafe int GetAtk(CChara *self)
    {
        return (*(int*)((byte*)self + 688));
    }

    public static unsafe int GetDef(CChara *self)
    {
        return (*(int*)((byte*)self + 692));
    }

    public static unsafe int wg(CChara *self)
    {
        return (*(int*)((byte*)self + 832));
    }

    public static unsafe int GetAtkPlus(CChara *self)
    {
        return (*(int*)((byte*)self + 696));
    }

    public static unsafe int GetDefPlus(CChara *self)
    {
        return (*(int*)((byte*)self + 700));
    }

    public static unsafe int GetAtkTime(CChara *self)
    {
        return (*(int*)((byte*)self + 712));
    }

    public static unsafe int GetDefTime(CChara *self)
    {
        return (*(int*)((byte*)self + 716));
    }

    public static unsafe int GetSpdTime(CChara *self)
    {
        return (*(int*)((byte*)self + 720));
    }

    /// <summary>
    /// True when the counter at 820 is 10 or more, hit points are 0 or below, or the byte at 748 is
    /// set.
    /// </summary>
    public static unsafe bool wm(CChara *self)
    {
        if (*(int*)((byte*)self + 820) >= 10)
        {
            return (true);
        }
        else if (*(int*)((byte*)self + 684) <= 0)
        {
            return (true);
        }
        else if (*(byte*)((byte*)self + 748) != 0)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Attack power of one sword at 528, read back by wp and wy.
    /// </summary>
    public static unsafe void wo(CSword *self, int Atk)
    {
        *(int*)((byte*)self + 528) = Atk;
    }

    public static unsafe int wp(CSword *self)
    {
        return (*(int*)((byte*)self + 528));
    }

    /// <summary>
    /// The sword state at 520 that nh, aew, aez, xb and afx inspect or set.
    /// </summary>
    public static unsafe int wq(CSword *self)
    {
        return (*(int*)((byte*)self + 520));
    }

    /// <summary>
    /// Releases the two textures at 8288 and 8332, which are 44 bytes apart.
    /// </summary>
    public static unsafe void wr(CSwords *self)
    {
        ajb((CTexture*)((byte*)self + 8288));
        ajb((CTexture*)((byte*)self + 8332));
    }

    /// <summary>
    /// The indexed sword helpers all address sword i at 4 + i * 1652, so i must be 0 to 4.
    /// </summary>
    public static unsafe void ws(CSwords *self, int i, float Height)
    {
        tq((CObject*)((byte*)self + 4 + i * 1652), Height);
    }

    public static unsafe void wt(CSwords *self, int i, CXFile *XFile, CTexture *CTex)
    {
        wn((CSword*)((byte*)self + 4 + i * 1652), XFile, CTex);
    }

    public static unsafe void wu(CSwords *self, int i, int Atk)
    {
        wo((CSword*)((byte*)self + 4 + i * 1652), Atk);
    }

    public static unsafe D3DXVECTOR3 *wv(CSwords *self, D3DXVECTOR3 *result, int i)
    {
        ne((CObject*)((byte*)self + 4 + i * 1652), result);
        return (result);
    }

    public static unsafe BBOX *ww(CSwords *self, BBOX *result, int i)
    {
        ts((CObject*)((byte*)self + 4 + i * 1652), result);
        return (result);
    }

    public static unsafe float wx(CSwords *self, int i)
    {
        return (rj((CObject*)((byte*)self + 4 + i * 1652)));
    }

    public static unsafe int wy(CSwords *self, int i)
    {
        return (wp((CSword*)((byte*)self + 4 + i * 1652)));
    }

    public static unsafe int wz(CSwords *self)
    {
        return (*(int*)((byte*)self + 8264));
    }

    public static unsafe int xa(CSwords *self)
    {
        return (*(int*)((byte*)self + 8284));
    }

    /// <summary>
    /// True when the sword's state is 1, 2 or 4.
    /// </summary>
    public static unsafe bool xb(CSwords *self, int i)
    {
        CSword* sword = (CSword*)((byte*)self + 4 + i * 1652);
        if (wq(sword) == 1 || wq(sword) == 2 || wq(sword) == 4)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Reads the flag that agb sets and agd clears.
    /// </summary>
    public static unsafe bool xc(CSwords *self)
    {
        return (*(byte*)((byte*)self + 8273) != 0);
    }

    /// <summary>
    /// OBB i of the enemy sits at 532 + i * 320; rn moves only the one at 532.
    /// </summary>
    public static unsafe BBOX *xe(CEnemy *self, BBOX *result, int i)
    {
        tc((COBB*)((byte*)self + 532 + i * 320), result);
        return (result);
    }

    public static unsafe int xf(CEnemy *self)
    {
        return (*(int*)((byte*)self + 472));
    }

    public static unsafe int GetHp(CEnemy *self)
    {
        return (*(int*)((byte*)self + 476));
    }

    public static unsafe int GetAtk(CEnemy *self)
    {
        return (*(int*)((byte*)self + 480));
    }

    public static unsafe int GetDef(CEnemy *self)
    {
        return (*(int*)((byte*)self + 484));
    }

    /// <summary>
    /// True while the value at 1236 is 45 or less.
    /// </summary>
    public static unsafe bool xj(CEnemy *self)
    {
        if (*(int*)((byte*)self + 1236) <= 45)
        {
            return (true);
        }

        return (false);
    }

    public static unsafe int xk(CEnemy *self)
    {
        return (*(int*)((byte*)self + 492));
    }

    public static unsafe int xl(CEnemy *self)
    {
        return (*(int*)((byte*)self + 496));
    }

    public static unsafe void xn(CEnemys *self, D3DXVECTOR3 Position)
    {
        to(*(CObject**)((byte*)self + 8), Position);
    }

    public static unsafe void xo(CEnemys *self, D3DXVECTOR3 Power)
    {
        ro(*(CEnemy**)((byte*)self + 8), Power);
    }

    public static unsafe void xp(CEnemys *self, int Dam)
    {
        xd(*(CEnemy**)((byte*)self + 8), Dam);
    }

    /// <summary>
    /// Removes the enemy under the cursor.
    /// </summary>
    public static unsafe void xq(CEnemys *self)
    {
        ListRemove((EnemyList*)self, *(CEnemy**)((byte*)self + 8));
    }

    public static unsafe void xr(CEnemys *self, float Height)
    {
        tq(*(CObject**)((byte*)self + 8), Height);
    }

    /// <summary>
    /// xs and xt store the pointers that sg copies into each new enemy; enemies already in the list
    /// keep the old values.
    /// </summary>
    public static unsafe void xs(CEnemys *self, CChara *Chara)
    {
        *(CChara**)((byte*)self + 860) = Chara;
    }

    public static unsafe void xt(CEnemys *self, CShots *lpcss)
    {
        *(CShots**)((byte*)self + 852) = lpcss;
    }

    public static unsafe BBOX *xu(CEnemys *self, BBOX *result)
    {
        ts(*(CObject**)((byte*)self + 8), result);
        return (result);
    }

    public static unsafe BBOX *xv(CEnemys *self, BBOX *result, int i)
    {
        xe(*(CEnemy**)((byte*)self + 8), result, i);
        return (result);
    }

    public static unsafe int GetAtk(CEnemys *self)
    {
        return (GetAtk(*(CEnemy**)((byte*)self + 8)));
    }

    public static unsafe int GetDef(CEnemys *self)
    {
        return (GetDef(*(CEnemy**)((byte*)self + 8)));
    }

    public static unsafe bool xy(CEnemys *self, int i)
    {
        return (rk(*(CEnemy**)((byte*)self + 8), i));
    }

    public static unsafe bool xz(CEnemys *self)
    {
        return (xj(*(CEnemy**)((byte*)self + 8)));
    }

    /// <summary>
    /// Reports the enemy under the cursor as defeated once its hit points are 0 or below.
    /// </summary>
    public static unsafe bool ya(CEnemys *self)
    {
        if (GetHp(*(CEnemy**)((byte*)self + 8)) <= 0)
        {
            return (true);
        }

        return (false);
    }

    public static unsafe float yb(CEnemys *self)
    {
        return (tr(*(CObject**)((byte*)self + 8)));
    }

    public static unsafe D3DXVECTOR3 *yc(CEnemys *self, D3DXVECTOR3 *result)
    {
        ri(*(CEnemy**)((byte*)self + 8), result);
        return (result);
    }

    /// <summary>
    /// Like the numbered no overload: returns zero when nm finds no enemy with that number,
    /// otherwise the value from ri for the match.
    /// </summary>
    public static unsafe D3DXVECTOR3 *yc(CEnemys *self, D3DXVECTOR3 *result, int Num)
    {
        if (nm(self, Num))
        {
            ri(*(CEnemy**)((byte*)self + 8), result);
            return (result);
        }

        mw(result, 0f, 0f, 0f);
        return (result);
    }

    public static unsafe float yd(CEnemys *self)
    {
        return (rj(*(CObject**)((byte*)self + 8)));
    }

    /// <summary>
    /// True as soon as any enemy has 20 or more in the field at 472; the cursor is left on that
    /// enemy.
    /// </summary>
    public static unsafe bool ye(CEnemys *self)
    {
        ListBegin((EnemyList*)self);
        while (ListCurrent((EnemyList*)self) != null)
        {
            if (xf(*(CEnemy**)((byte*)self + 8)) >= 20)
            {
                return (true);
            }

            ListNext((EnemyList*)self);
        }

        return (false);
    }

    public static unsafe int yf(CEnemys *self)
    {
        return (xk(*(CEnemy**)((byte*)self + 8)));
    }

    /// <summary>
    /// Appends a thing and places it at Pos through qb.
    /// </summary>
    public static unsafe void yg(CThings *self, D3DXVECTOR3 Pos)
    {
        ListAdd((ThingList*)self);
        qb(*(CThing**)((byte*)self + 8), Pos);
    }

    /// <summary>
    /// Calls qc for every thing with the same matrix.
    /// </summary>
    public static unsafe void yh(CThings *self, D3DXMATRIX Bill)
    {
        ListBegin((ThingList*)self);
        while (ListCurrent((ThingList*)self) != null)
        {
            qc(*(CThing**)((byte*)self + 8), Bill);
            ListNext((ThingList*)self);
        }
    }

    public static unsafe void yi(CThings *self, float Height)
    {
        tq(*(CObject**)((byte*)self + 8), Height);
    }

    public static unsafe void yj(CThings *self)
    {
        ListClear((ThingList*)self);
    }

    public static unsafe D3DXVECTOR3 *yk(CThings *self, D3DXVECTOR3 *result)
    {
        ne(*(CObject**)((byte*)self + 8), result);
        return (result);
    }

    /// <summary>
    /// Counts by walking the list with the cursor, so afterwards the cursor is past the end and
    /// must be reset before a forwarder is used.
    /// </summary>
    public static unsafe int yl(CThings *self)
    {
        int ret = 0;
        ListBegin((ThingList*)self);
        while (ListCurrent((ThingList*)self) != null)
        {
            ret += 1;
            ListNext((ThingList*)self);
        }

        return (ret);
    }

    public static unsafe int GetNum(CItem *self)
    {
        return (*(int*)((byte*)self + 548));
    }

    public static unsafe int GetHp(CItem *self)
    {
        return (*(int*)((byte*)self + 552));
    }

    public static unsafe int GetAtk(CItem *self)
    {
        return (*(int*)((byte*)self + 556));
    }

    public static unsafe int GetDef(CItem *self)
    {
        return (*(int*)((byte*)self + 560));
    }

    public static unsafe float GetSpd(CItem *self)
    {
        return (*(float*)((byte*)self + 564));
    }

    public static unsafe int GetTime(CItem *self)
    {
        return (*(int*)((byte*)self + 568));
    }

    /// <summary>
    /// Texture variant: creates the item and stores all five stats.
    /// </summary>
    public static unsafe void yu(CItems *self, CTexture *Tex, D3DXVECTOR3 Pos, int Hp, int Atk, int Def, float Spd, int Time, int Num)
    {
        ListAdd((ItemList*)self);
        oq(*(CItem**)((byte*)self + 8), Tex, Pos, Num);
        SetStatus(*(CItem**)((byte*)self + 8), Hp, Atk, Def, Spd, Time);
    }

    /// <summary>
    /// Mesh variant: only attack is stored; hit points, defence, speed and time are set to zero.
    /// </summary>
    public static unsafe void yu(CItems *self, CXFile *cx, D3DXVECTOR3 Pos, int Atk, int Num)
    {
        ListAdd((ItemList*)self);
        oq(*(CItem**)((byte*)self + 8), cx, Pos, Num);
        SetStatus(*(CItem**)((byte*)self + 8), 0, Atk, 0, 0f, 0);
    }

    public static unsafe void yv(CItems *self, D3DXMATRIX Bill)
    {
        os(*(CItem**)((byte*)self + 8), Bill);
    }

    public static unsafe void yw(CItems *self)
    {
        ListClear((ItemList*)self);
    }

    public static unsafe void yx(CItems *self)
    {
        // Removes the item under the cursor.
        ListRemove((ItemList*)self, *(CItem**)((byte*)self + 8));
    }

    public static unsafe int GetNum(CItems *self)
    {
        return (GetNum(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe int GetHp(CItems *self)
    {
        return (GetHp(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe int GetAtk(CItems *self)
    {
        return (GetAtk(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe int GetDef(CItems *self)
    {
        return (GetDef(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe float GetSpd(CItems *self)
    {
        return (GetSpd(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe int GetTime(CItems *self)
    {
        return (GetTime(*(CItem**)((byte*)self + 8)));
    }

    public static unsafe D3DXVECTOR3 *zf(CItems *self, D3DXVECTOR3 *result)
    {
        yn(*(CItem**)((byte*)self + 8), result);
        return (result);
    }

    public static unsafe void zl(CStage *self)
    {
        tf((CXFile*)((byte*)self + 80));
    }

    public static unsafe void zm(CItems *self)
    {
        ListDestroy((ItemList*)self);
    }

    public static unsafe void zn(CThings *self)
    {
        ListDestroy((ThingList*)self);
    }

    public static unsafe void *DeleteGameScene(CGameScene *self, uint flags)
    {
        DestroyGameScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// Releases each sub-object at its fixed offset: stage, character, swords, enemies, shots,
    /// effects, things, four sounds, items and five textures.
    /// </summary>
    public static unsafe void ReleaseGameScene(CGameScene *self)
    {
        uk((CStage*)((byte*)self + 9256));
        ve((CChara*)((byte*)self + 4));
        wr((CSwords*)((byte*)self + 880));
        sj((CEnemys*)((byte*)self + 14564));
        uv((CShots*)((byte*)self + 15428));
        ud((CEfects*)((byte*)self + 15572));
        yj((CThings*)((byte*)self + 15608));
        agx((CSound*)((byte*)self + 17220));
        agx((CSound*)((byte*)self + 17228));
        agx((CSound*)((byte*)self + 17204));
        agx((CSound*)((byte*)self + 17212));
        yw((CItems*)((byte*)self + 15584));
        ajb((CTexture*)((byte*)self + 15620));
        ajb((CTexture*)((byte*)self + 15664));
        ajb((CTexture*)((byte*)self + 15708));
        ajb((CTexture*)((byte*)self + 17160));
        ajb((CTexture*)((byte*)self + 15752));
        // Ten sets of resources: textures at 15796 and 16676 with stride 44 and meshes at 16236
        // with stride 40.
        for (int i = 0; i < 10; ++i)
        {
            ajb((CTexture*)((byte*)self + 15796 + i * 44));
            ajg((CXFile*)((byte*)self + 16236 + i * 40));
            ajb((CTexture*)((byte*)self + 16676 + i * 44));
        }
    }

    /// <summary>
    /// Each ListDestroy overload only clears its list.
    /// </summary>
    public static unsafe void ListDestroy(PointSpriteList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListDestroy(EfectList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListBegin(EfectList *self)
    {
        *(CEfect**)((byte*)self + 8) = *(CEfect**)self;
    }

    public static unsafe CEfect *ListCurrent(EfectList *self)
    {
        return (*(CEfect**)((byte*)self + 8));
    }

    public static unsafe void ListDestroy(ShotList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListDestroy(EnemyList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListDestroy(ThingList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListBegin(ThingList *self)
    {
        *(CThing**)((byte*)self + 8) = *(CThing**)self;
    }

    public static unsafe CThing *ListCurrent(ThingList *self)
    {
        return (*(CThing**)((byte*)self + 8));
    }

    public static unsafe void ListDestroy(ItemList *self)
    {
        ListClear(self);
    }

    public static unsafe void ListBegin(ItemList *self)
    {
        *(CItem**)((byte*)self + 8) = *(CItem**)self;
    }

    public static unsafe CItem *ListCurrent(ItemList *self)
    {
        return (*(CItem**)((byte*)self + 8));
    }

    /// <summary>
    /// Counts shots by following each shot's next pointer at 560 from the head; unlike yl it leaves
    /// the cursor untouched.
    /// </summary>
    public static unsafe int ListCount(ShotList *self)
    {
        int ret = 0;
        CShot *lpcTemp = *(CShot**)self;
        while (lpcTemp != null)
        {
            ret += 1;
            lpcTemp = *(CShot**)((byte*)lpcTemp + 560);
        }

        return (ret);
    }

    public static unsafe void *DeleteThing(CThing *self, uint flags)
    {
        DestroyThing(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    public static unsafe void *DeleteItem(CItem *self, uint flags)
    {
        DestroyItem(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    public static unsafe void DestroyThing(CThing *self)
    {
        DestroyObject((CObject*)self);
    }

    public static unsafe void DestroyItem(CItem *self)
    {
        DestroyObject((CObject*)self);
    }

    public static unsafe void DestroyOptionScene(COptionScene *self)
    {
        ReleaseOptionScene(self);
    }

    /// <summary>
    /// Copies the static optionLevel into the field at 4; the return value is always 0.
    /// </summary>
    public static unsafe int abg(COptionScene *self)
    {
        *(int*)((byte*)self + 4) = optionLevel;
        return (0);
    }

    public static unsafe void *DeleteOptionScene(COptionScene *self, uint flags)
    {
        DestroyOptionScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    public static unsafe void ReleaseOptionScene(COptionScene *self)
    {
    }

    public static unsafe ID3DXFont *GetFont(CDirectGraphics *self)
    {
        return (*(ID3DXFont**)((byte*)self + 76));
    }

    /// <summary>
    /// size becomes the font height; the resulting font pointer is stored at 76, where GetFont
    /// reads it.
    /// </summary>
    public static unsafe void CreateFont(CDirectGraphics *self, int size)
    {
        D3DXCreateFontA(*(IDirect3DDevice9**)self, size, 0u, 0u, 1u, 0, 1u, 0u, 0u, 0u, null, (ID3DXFont**)((byte*)self + 76));
    }

    /// <summary>
    /// Zeroes the four pointer fields at 0 to 12 and leaves the vectors at 16 and 28 as found.
    /// </summary>
    public static unsafe CXFile *InitXFile(CXFile *self)
    {
        mw((D3DXVECTOR3*)((byte*)self + 16));
        mw((D3DXVECTOR3*)((byte*)self + 28));
        *(int*)self = 0;
        *(int*)((byte*)self + 12) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe void *DeleteStageEditScene(CStageEditScene *self, uint flags)
    {
        DestroyStageEditScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// Three layers of 30 textures each: layer j, entry i at 29248 + j * 1320 + i * 44, where 1320
    /// is 30 textures of 44 bytes; 30 meshes at 5312 + i * 40.
    /// </summary>
    public static unsafe void ReleaseStageEditScene(CStageEditScene *self)
    {
        ajb((CTexture*)((byte*)self + 29160));
        ajb((CTexture*)((byte*)self + 29204));
        for (int i = 0; i < 30; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                ajb((CTexture*)((byte*)self + 29248 + j * 1320 + i * 44));
            }

            ajg((CXFile*)((byte*)self + 5312 + i * 40));
        }

        uk((CStage*)((byte*)self + 4));
        agx((CSound*)((byte*)self + 6512));
    }

    /// <summary>
    /// Compares the three 30 by 30 chip layers at 6524 with the copy at 17324, which follows
    /// directly since 2700 ints take 10800 bytes. Returns true at the first difference.
    /// </summary>
    public static unsafe bool ace(CStageEditScene *self)
    {
        int layer;
        int* chip = (int*)((byte*)self + 6524);
        int* saved = (int*)((byte*)self + 17324);
        for (int i = 0; i < 30; ++i)
        {
            for (int j = 0; j < 30; ++j)
            {
                for (layer = 0; layer < 3; ++layer)
                {
                    if (chip[layer * 900 + i * 30 + j] != saved[layer * 900 + i * 30 + j])
                    {
                        return (true);
                    }
                }
            }
        }

        return (false);
    }

    /// <summary>
    /// Cuts off the extension of the file name in place by writing 0 over the last byte 46 in the
    /// name part; a name with none is left as is.
    /// </summary>
    public static unsafe void acf(CStageEditScene *self, sbyte *fn)
    {
        sbyte *s = fn;
        sbyte *n = fn;
        // First pass: n ends just after the last separator byte 92, 47 or 58, i.e. at the start of
        // the name part.
        while (*s != 0)
        {
            // A double-byte lead byte makes the loop skip its trail byte so that byte cannot match
            // a separator.
            if (IsDBCSLeadByte((byte)*s) != 0)
            {
                s += 1;
            }
            else if (*s == 92 || *s == 47 || *s == 58)
            {
                n = s + 1;
            }

            s += 1;
        }

        // Second pass scans only the name part; s stays at fn unless a byte 46 is found there.
        s = fn;
        while (*n != 0)
        {
            if (IsDBCSLeadByte((byte)*n) != 0)
            {
                n += 1;
            }
            else if (*n == 46)
            {
                s = n;
            }

            n += 1;
        }

        // When s still equals fn no cut is made, which also covers a byte 46 at the very first
        // position of the buffer.
        if (s == fn)
        {
            return;
        }

        *s = 0;
        return;
    }

    /// <summary>
    /// Returns a pointer into the same buffer just after the last separator byte 92, 47 or 58, or
    /// fn itself when there is none; nothing is copied or changed.
    /// </summary>
    public static unsafe sbyte *acg(CStageEditScene *self, sbyte *fn)
    {
        sbyte *str = fn;
        while (*str != 0)
        {
            if (IsDBCSLeadByte((byte)*str) == 0)
            {
                if (*str == 92 || *str == 47 || *str == 58)
                {
                    fn = str + 1;
                }
            }

            str = CharNextA(str);
        }

        return (fn);
    }

    /// <summary>
    /// Zeroes every cell of one layer whose chip equals DelNum; Layer must be 0 to 2.
    /// </summary>
    public static unsafe void ach(CStageEditScene *self, int Layer, int DelNum)
    {
        int* chip = (int*)((byte*)self + 6524);
        for (int i = 0; i < 30; ++i)
        {
            for (int j = 0; j < 30; ++j)
            {
                if (chip[Layer * 900 + i * 30 + j] == DelNum)
                {
                    chip[Layer * 900 + i * 30 + j] = 0;
                }
            }
        }
    }

    public static unsafe ID3DXAllocateHierarchy *nb(ID3DXAllocateHierarchy *self)
    {
        return (self);
    }

    /// <summary>
    /// Runs na on the hierarchy part and then zeroes the six fields from 4 to 24.
    /// </summary>
    public static unsafe CSkinXFile *acj(CSkinXFile *self)
    {
        na((MY_HIERARCHY*)self);
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 0;
        *(int*)((byte*)self + 24) = 0;
        return (self);
    }

    public static unsafe void PlayItemSound(CApp *self)
    {
        agt((CSound*)((byte*)self + 16), 0, false);
    }

    public static unsafe void PlayDefeatSound(CApp *self)
    {
        agt((CSound*)((byte*)self + 24), 0, false);
    }

    /// <summary>
    /// acr, acs, act and acu each start an empty list through the matching ListInit.
    /// </summary>
    public static unsafe CEfects *acr(CEfects *self)
    {
        ListInit((EfectList*)self);
        return (self);
    }

    public static unsafe CItems *acs(CItems *self)
    {
        ListInit((ItemList*)self);
        return (self);
    }

    public static unsafe CPointSprites *act(CPointSprites *self)
    {
        ListInit((PointSpriteList*)self);
        return (self);
    }

    public static unsafe CThings *acu(CThings *self)
    {
        ListInit((ThingList*)self);
        return (self);
    }

    public static unsafe void *DeleteStageSelectScene(CStageSelectScene *self, uint flags)
    {
        DestroyStageSelectScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// Releases the stage, the texture at 6112, 20 meshes with stride 40 and the sound at 17000.
    /// </summary>
    public static unsafe void ReleaseStageSelectScene(CStageSelectScene *self)
    {
        uk((CStage*)((byte*)self + 4));
        ajb((CTexture*)((byte*)self + 6112));
        for (int i = 0; i < 20; ++i)
        {
            ajg((CXFile*)((byte*)self + 5312 + i * 40));
        }

        agx((CSound*)((byte*)self + 17000));
    }

    /// <summary>
    /// Zeroes head, the field at 4 and the cursor, giving an empty list that ListCurrent reports as
    /// null.
    /// </summary>
    public static unsafe PointSpriteList *ListInit(PointSpriteList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe EfectList *ListInit(EfectList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe ShotList *ListInit(ShotList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe EnemyList *ListInit(EnemyList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe ThingList *ListInit(ThingList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe ItemList *ListInit(ItemList *self)
    {
        *(int*)((byte*)self + 8) = 0;
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        return (self);
    }

    public static unsafe void *DeleteStoryScene(CStoryScene *self, uint flags)
    {
        DestroyStoryScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// Releases textures at 540 and 584, three sounds at 808 with stride 8 and three textures at
    /// 628 with stride 44, then the sounds at 832 and 840.
    /// </summary>
    public static unsafe void ReleaseStoryScene(CStoryScene *self)
    {
        ajb((CTexture*)((byte*)self + 540));
        ajb((CTexture*)((byte*)self + 584));
        for (int i = 0; i < 3; ++i)
        {
            agx((CSound*)((byte*)self + 808 + i * 8));
            ajb((CTexture*)((byte*)self + 628 + i * 44));
        }

        agx((CSound*)((byte*)self + 832));
        agx((CSound*)((byte*)self + 840));
    }

    public static unsafe void *DeleteTitleScene(CTitleScene *self, uint flags)
    {
        DestroyTitleScene(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }

        return (self);
    }

    /// <summary>
    /// Releases every title texture, the pairs at 220 and 44 with stride 44 and the singles at 176,
    /// 132 and 308, then the sound at 352.
    /// </summary>
    public static unsafe void ReleaseTitleScene(CTitleScene *self)
    {
        for (int i = 0; i < 2; ++i)
        {
            ajb((CTexture*)((byte*)self + 220 + i * 44));
        }

        ajb((CTexture*)((byte*)self + 176));
        ajb((CTexture*)((byte*)self + 132));
        for (int i = 0; i < 2; ++i)
        {
            ajb((CTexture*)((byte*)self + 44 + i * 44));
        }

        ajb((CTexture*)((byte*)self + 308));
        agx((CSound*)((byte*)self + 352));
    }

    /// <summary>
    /// Writes self scaled by the factor into result and leaves self unchanged.
    /// </summary>
    public static unsafe D3DXVECTOR3 *aed(D3DXVECTOR3 *self, D3DXVECTOR3 *result, float scale)
    {
        mw(result, *(float*)self * scale, *(float*)((byte*)self + 4) * scale, *(float*)((byte*)self + 8) * scale);
        return (result);
    }

    public static unsafe float aee(CChara *self)
    {
        return (*(float*)((byte*)self + 768));
    }

    public static unsafe float GetSpdPlus(CChara *self)
    {
        return (*(float*)((byte*)self + 704));
    }

    /// <summary>
    /// True while the value at 752 is above zero.
    /// </summary>
    public static unsafe bool aeg(CChara *self)
    {
        if (*(int*)((byte*)self + 752) > 0)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// The texture at 1636 is only referenced here; the mesh at 432 is released and its pointer
    /// nulled, so a second call skips the mesh.
    /// </summary>
    public static unsafe void aeh(CSword *self)
    {
        ajb(*(CTexture**)((byte*)self + 1636));
        if (*(CXFile**)((byte*)self + 432) != null)
        {
            ajg(*(CXFile**)((byte*)self + 432));
            *(CXFile**)((byte*)self + 432) = null;
        }
    }

    public static unsafe int aej(CSword *self)
    {
        return (*(int*)((byte*)self + 480));
    }

    public static unsafe float aek(CSword *self)
    {
        return (*(float*)((byte*)self + 548));
    }

    public static unsafe int aem(CSwords *self)
    {
        return (*(int*)((byte*)self + 8280));
    }

    /// <summary>
    /// Sets the field at 544 to 100 and raises the flag at 1641 that afr tests.
    /// </summary>
    public static unsafe void aeu(CSword *self)
    {
        *(int*)((byte*)self + 544) = 100;
        *(sbyte*)((byte*)self + 1641) = 1;
    }

    /// <summary>
    /// Puts the sword back in state 3, recomputes its return angles and lowers the flag raised by
    /// aeu.
    /// </summary>
    public static unsafe void aew(CSword *self)
    {
        *(int*)((byte*)self + 520) = 3;
        afd(self);
        *(sbyte*)((byte*)self + 1641) = 0;
    }

    /// <summary>
    /// Swords in state 5 or 6 drop to state 0; every sword then in state 0 gets fresh return angles
    /// from afd, others are left alone.
    /// </summary>
    public static unsafe void aez(CSword *self)
    {
        int* state = (int*)((byte*)self + 520);
        if (*state == 6 || *state == 5)
        {
            *state = 0;
        }

        if (*state == 0 || *state == 6 || *state == 5)
        {
            afd(self);
        }
    }

    /// <summary>
    /// For the three angles at 480, 484 and 488, computes how far each must turn to reach 270, 0
    /// and 0 degrees, storing the amounts at 456 to 464.
    /// </summary>
    public static unsafe void afd(CSword *self)
    {
        *(int*)((byte*)self + 468) = 2;
        *(int*)((byte*)self + 472) = 2;
        *(int*)((byte*)self + 476) = 2;
        *(int*)((byte*)self + 456) = aff(self, *(int*)((byte*)self + 480), 270, (int*)((byte*)self + 468));
        *(int*)((byte*)self + 460) = aff(self, *(int*)((byte*)self + 484), 0, (int*)((byte*)self + 472));
        *(int*)((byte*)self + 464) = aff(self, *(int*)((byte*)self + 488), 0, (int*)((byte*)self + 476));
        *(sbyte*)((byte*)self + 1642) = 0;
    }

    /// <summary>
    /// Returns how many degrees to turn from Roll to End in the direction given by RotType, where 1
    /// means increasing and 0 decreasing; equal angles return 0 and leave RotType unchanged.
    /// </summary>
    public static unsafe int aff(CSword *self, int Roll, int End, int *RotType)
    {
        if (Roll == End)
        {
            return (0);
        }

        int angle = 0;
        // The raw forward distance: Roll 90, End 270 gives 180, and Roll 300, End 270 gives 360 -
        // 300 + 270 = 330.
        if (Roll < End)
        {
            angle = End - Roll;
        }
        else
        {
            angle = 360 - Roll + End;
        }

        // With RotType 2 the direction is chosen here: 330 is over 180, so RotType becomes 0,
        // while 180 picks 1.
        if (*RotType == 2)
        {
            if (angle > 180)
            {
                *RotType = 0;
            }
            else
            {
                *RotType = 1;
            }
        }

        // Turning backwards covers the rest of the circle, so 330 becomes 30 degrees for Roll 300.
        if (*RotType == 0)
        {
            angle = 360 - angle;
        }

        if (angle > 360)
        {
            angle -= 360;
        }

        if (angle < 0)
        {
            angle += 360;
        }

        return (angle);
    }

    /// <summary>
    /// Moves Roll toward its target one degree per step, up to the float step count at 1644 per
    /// call, and subtracts each step from PlusAng.
    /// </summary>
    public static unsafe void afg(CSword *self, int *PlusAng, int *Roll, int RotType)
    {
        // i is compared with a float, so a step count of 2.5 allows three steps, i = 0, 1 and 2.
        for (int i = 0; i < *(float*)((byte*)self + 1644); ++i)
        {
            if (*PlusAng > 0)
            {
                if (RotType == 1)
                {
                    *Roll += 1;
                }
                else
                {
                    *Roll -= 1;
                }

                *PlusAng -= 1;
            }
            else
            {
                break;
            }
        }

        // Wraps Roll into 0 to 360 after the steps.
        if (*Roll > 360)
        {
            *Roll -= 360;
        }

        if (*Roll < 0)
        {
            *Roll += 360;
        }
    }

    /// <summary>
    /// Calls ng on every slot, then plays one of the six voices at 492 chosen by RAND(0, 5).
    /// </summary>
    public static unsafe void afh(CChara *self)
    {
        ng(self);
        agt((CSound*)((byte*)self + 492 + RAND(0, 5) * 8), 0, false);
    }

    /// <summary>
    /// Plays voice i from the group of three at 588, so i must be 0 to 2.
    /// </summary>
    public static unsafe void afi(CChara *self, int i)
    {
        ng(self);
        agt((CSound*)((byte*)self + 588 + i * 8), 0, false);
    }

    public static unsafe int afj(CChara *self)
    {
        return (*(int*)((byte*)self + 824));
    }

    public static unsafe int afk(CChara *self)
    {
        return (*(int*)((byte*)self + 708));
    }

    /// <summary>
    /// afl, afm, afn and afo store back-references to objects the sword uses but does not own.
    /// </summary>
    public static unsafe void afl(CSword *self, CChara *Chara)
    {
        *(CChara**)((byte*)self + 440) = Chara;
    }

    public static unsafe void afm(CSword *self, CSword *Sword)
    {
        *(CSword**)((byte*)self + 444) = Sword;
    }

    public static unsafe void afn(CSword *self, CSwords *Swords)
    {
        *(CSwords**)((byte*)self + 448) = Swords;
    }

    public static unsafe void afo(CSword *self, CEnemys *Enemys)
    {
        *(CEnemys**)((byte*)self + 452) = Enemys;
    }

    public static unsafe void afp(CSword *self, CTexture *Tex)
    {
        *(CTexture**)((byte*)self + 1636) = Tex;
    }

    public static unsafe bool afq(CSword *self)
    {
        return (*(byte*)((byte*)self + 1642) != 0);
    }

    public static unsafe bool afr(CSword *self)
    {
        return (*(byte*)((byte*)self + 1641) != 0);
    }

    public static unsafe int afs(CSword *self)
    {
        return (*(int*)((byte*)self + 524));
    }

    /// <summary>
    /// The character pointer is the first field of the sword container.
    /// </summary>
    public static unsafe void afx(CSwords *self)
    {
        for (int i = 0; i < 5; ++i)
        {
            CSword* sword = (CSword*)((byte*)self + 4 + i * 1652);
            // Reads as (vx and ni and index == i) or not vx: with the character's flag at 818
            // clear every active sword is processed; with it set only the sword whose index is
            // stored at 8284, and only while the flag at 8274 is set.
            if (vx(*(CChara**)self) && ni(self) && *(int*)((byte*)self + 8284) == i || !vx(*(CChara**)self))
            {
                if (wq(sword) != 0)
                {
                    aet(sword);
                }
            }
        }
    }

    /// <summary>
    /// Only the first sword with the flag at 1641 raised gets aev.
    /// </summary>
    public static unsafe void afz(CSwords *self)
    {
        for (int i = 0; i < 5; ++i)
        {
            CSword* sword = (CSword*)((byte*)self + 4 + i * 1652);
            if (afr(sword))
            {
                aev(sword);
                break;
            }
        }
    }

    /// <summary>
    /// Resets the first flagged sword through aew and clears the container's byte at 8272.
    /// </summary>
    public static unsafe void aga(CSwords *self)
    {
        for (int i = 0; i < 5; ++i)
        {
            CSword* sword = (CSword*)((byte*)self + 4 + i * 1652);
            if (afr(sword))
            {
                aew(sword);
                *(sbyte*)((byte*)self + 8272) = 0;
                break;
            }
        }
    }

    /// <summary>
    /// aex runs on all five swords even after one returns true, because the loop does not stop
    /// early; the flag at 8273 is raised if any did.
    /// </summary>
    public static unsafe bool agb(CSwords *self)
    {
        bool a = false;
        for (int i = 0; i < 5; ++i)
        {
            if (aex((CSword*)((byte*)self + 4 + i * 1652)))
            {
                a = true;
                *(sbyte*)((byte*)self + 8273) = 1;
            }
        }

        if (a)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// All five swords get the same shared angle, which then advances 10 degrees per call: 355
    /// becomes 365 and wraps to 5.
    /// </summary>
    public static unsafe void agc(CSwords *self)
    {
        int* angle = (int*)((byte*)self + 8276);
        for (int i = 0; i < 5; ++i)
        {
            aey((CSword*)((byte*)self + 4 + i * 1652), *angle);
        }

        *angle += 10;
        if (*angle > 360)
        {
            *angle -= 360;
        }
    }

    /// <summary>
    /// Runs aez on every sword and clears the flag that agb may have set.
    /// </summary>
    public static unsafe void agd(CSwords *self)
    {
        for (int i = 0; i < 5; ++i)
        {
            aez((CSword*)((byte*)self + 4 + i * 1652));
        }

        *(sbyte*)((byte*)self + 8273) = 0;
    }

    public static unsafe IDirectSound8 *GetSoundDevice(CDirectSound *self)
    {
        return (*(IDirectSound8**)self);
    }

    /// <summary>
    /// Opens the file with mmioOpenA; a null handle returns a negative failure code before anything
    /// else runs.
    /// </summary>
    public static unsafe int WaveOpenFile(sbyte *strFileName, HMMIO__ **phmmioIn, tWAVEFORMATEX **ppwfxInfo, _MMCKINFO *pckInRIFF)
    {
        HMMIO__ *hmmioIn = mmioOpenA(strFileName, null, 65536u);
        if (hmmioIn == null)
        {
            return (-2147467259);
        }

        // ReadMMIO fills the RIFF chunk information and the format pointer; on failure the handle
        // is closed here so it does not remain open.
        int r = ReadMMIO(hmmioIn, pckInRIFF, ppwfxInfo);
        if (r < 0)
        {
            mmioClose(hmmioIn, 0u);
            return (r);
        }

        *phmmioIn = hmmioIn;
        return (0);
    }

    /// <summary>
    /// Seeks to the RIFF chunk's data offset, at 12 within the chunk info, plus 4 to skip the form
    /// type, so the descent starts at the first sub-chunk.
    /// </summary>
    public static unsafe int WaveStartDataRead(HMMIO__ **phmmioIn, _MMCKINFO *pckIn, _MMCKINFO *pckInRIFF)
    {
        if (-1 == mmioSeek(*phmmioIn, *(int*)((byte*)pckInRIFF + 12) + 4, 0))
        {
            return (-2147467259);
        }

        *(int*)pckIn = 1635017060;
        if (0u != mmioDescend(*phmmioIn, pckIn, pckInRIFF, 16u))
        {
            return (-2147467259);
        }

        return (0);
    }

    public static unsafe CWaveSoundRead *agz(CWaveSoundRead *self)
    {
        *(tWAVEFORMATEX**)self = null;
        return (self);
    }

    /// <summary>
    /// Closes the file first, then frees the format block and nulls the pointer so a second call
    /// cannot free it again.
    /// </summary>
    public static unsafe void aha(CWaveSoundRead *self)
    {
        ahe(self);
        if (*(tWAVEFORMATEX**)self != null)
        {
            delete(*(tWAVEFORMATEX**)self);
            *(tWAVEFORMATEX**)self = null;
        }
    }

    /// <summary>
    /// Frees any format from an earlier open so reopening does not keep the old block, then opens
    /// the file and positions at the data chunk.
    /// </summary>
    public static unsafe int ahb(CWaveSoundRead *self, sbyte *strFilename)
    {
        if (*(tWAVEFORMATEX**)self != null)
        {
            delete(*(tWAVEFORMATEX**)self);
            *(tWAVEFORMATEX**)self = null;
        }

        int r = WaveOpenFile(strFilename, (HMMIO__**)((byte*)self + 4), (tWAVEFORMATEX**)self, (_MMCKINFO*)((byte*)self + 28));
        if (r < 0)
        {
            return (r);
        }

        return (ahc(self));
    }

    /// <summary>
    /// Can be called again after reading to return to the start of the sample data.
    /// </summary>
    public static unsafe int ahc(CWaveSoundRead *self)
    {
        return (WaveStartDataRead((HMMIO__**)((byte*)self + 4), (_MMCKINFO*)((byte*)self + 8), (_MMCKINFO*)((byte*)self + 28)));
    }

    /// <summary>
    /// Reads from the data chunk found by ahc, using the chunk info at 8.
    /// </summary>
    public static unsafe int ahd(CWaveSoundRead *self, uint nSizeToRead, byte *pbData, uint *pnSizeRead)
    {
        return (WaveReadFile(*(HMMIO__**)((byte*)self + 4), nSizeToRead, pbData, (_MMCKINFO*)((byte*)self + 8), pnSizeRead));
    }

    /// <summary>
    /// Always reports 0, whatever mmioClose returns.
    /// </summary>
    public static unsafe int ahe(CWaveSoundRead *self)
    {
        mmioClose(*(HMMIO__**)((byte*)self + 4), 0u);
        return (0);
    }

    public static unsafe void ahf(CMatrix *self)
    {
        D3DXMatrixIdentity((D3DXMATRIX*)((byte*)self + 12));
    }

    public static float fabsf(float _X)
    {
        return ((float )(fabs(_X)));
    }

    /// <summary>
    /// Writes self divided by divisor into result through one reciprocal; self is unchanged, and 0
    /// gives infinities or NaN.
    /// </summary>
    public static unsafe D3DXVECTOR3 *aht(D3DXVECTOR3 *self, D3DXVECTOR3 *result, float divisor)
    {
        float f = 1f / divisor;
        mw(result, *(float*)self * f, *(float*)((byte*)self + 4) * f, *(float*)((byte*)self + 8) * f);
        return (result);
    }

    public static unsafe float D3DXVec3Dot(D3DXVECTOR3 *pV1, D3DXVECTOR3 *pV2)
    {
        return (*(float*)pV1 * *(float*)pV2 + *(float*)((byte*)pV1 + 4) * *(float*)((byte*)pV2 + 4) + *(float*)((byte*)pV1 + 8) * *(float*)((byte*)pV2 + 8));
    }

    /// <summary>
    /// One axis of a separating-axis test between two oriented boxes: false means this axis
    /// separates them; true only means it does not, so all candidate axes must pass before treating
    /// the boxes as touching.
    /// </summary>
    public static unsafe bool CompareLength(BBOX *BBoxA, BBOX *BBoxB, D3DXVECTOR3 *Separate, D3DXVECTOR3 *Distance)
    {
        float LengthDistance;
        float LengthBBoxB;
        float LengthBBoxA;
        // Projects the distance between the box centres onto the axis.
        LengthDistance = fabsf(D3DXVec3Dot(Distance, Separate));
        // Each box's projected radius sums its three unit axes at 112, 124 and 136 dotted with the
        // axis and scaled by the half-lengths at 148, 152 and 156.
        LengthBBoxA = fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxA + 112), Separate) * *(float*)((byte*)BBoxA + 148)) + fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxA + 124), Separate) * *(float*)((byte*)BBoxA + 152)) + fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxA + 136), Separate) * *(float*)((byte*)BBoxA + 156));
        LengthBBoxB = fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxB + 112), Separate) * *(float*)((byte*)BBoxB + 148)) + fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxB + 124), Separate) * *(float*)((byte*)BBoxB + 152)) + fabsf(D3DXVec3Dot((D3DXVECTOR3*)((byte*)BBoxB + 136), Separate) * *(float*)((byte*)BBoxB + 156));
        // Example: axis (1,0,0), distance (5,0,0), both boxes aligned with half-length 2 on x: 5 >
        // 2 + 2, so the axis separates. Scaling the axis scales both sides alike, so it need not
        // be normalized; a zero axis gives 0 and returns true.
        if (LengthDistance > LengthBBoxA + LengthBBoxB)
        {
            return (false);
        }

        return (true);
    }

    /// <summary>
    /// Zeroes all 16 bytes, then sets the integer at 12 to -1.
    /// </summary>
    public static unsafe Point *ahz(Point *self)
    {
        mw((D3DXVECTOR3*)self);
        memset(self, 0, 16u);
        *(int*)((byte*)self + 12) = -1;
        return (self);
    }

    /// <summary>
    /// Initializes the matrix part, the Point at 76 and the integers at 116 and 120; the vector at
    /// 96 is left as found.
    /// </summary>
    public static unsafe CPointSprite *aia(CPointSprite *self)
    {
        ow((CMatrix*)self);
        ahz((Point*)((byte*)self + 76));
        mw((D3DXVECTOR3*)((byte*)self + 96));
        *(int*)((byte*)self + 116) = 0;
        *(int*)((byte*)self + 120) = 0;
        return (self);
    }

    /// <summary>
    /// Appends a point sprite and initializes it through aib with the given texture, endpoints,
    /// size and speed.
    /// </summary>
    public static unsafe void aie(CPointSprites *self, CTexture *lpTex, D3DXVECTOR3 Position, D3DXVECTOR3 EndPos, float Size, float Speed)
    {
        ListAdd((PointSpriteList*)self);
        aib(*(CPointSprite**)((byte*)self + 8), lpTex, Position, EndPos, Size, Speed);
    }

    /// <summary>
    /// Calls aic on every point sprite.
    /// </summary>
    public static unsafe void aif(CPointSprites *self)
    {
        ListBegin((PointSpriteList*)self);
        while (ListCurrent((PointSpriteList*)self) != null)
        {
            aic(*(CPointSprite**)((byte*)self + 8));
            ListNext((PointSpriteList*)self);
        }
    }

    /// <summary>
    /// Removes each sprite for which aid returns true; ListNext is skipped after a removal, so the
    /// loop relies on ListRemove to move the cursor on.
    /// </summary>
    public static unsafe void aig(CPointSprites *self)
    {
        ListBegin((PointSpriteList*)self);
        while (ListCurrent((PointSpriteList*)self) != null)
        {
            if (aid(*(CPointSprite**)((byte*)self + 8)))
            {
                ListRemove((PointSpriteList*)self, *(CPointSprite**)((byte*)self + 8));
            }
            else
            {
                ListNext((PointSpriteList*)self);
            }
        }
    }

    public static unsafe void aih(CPointSprites *self)
    {
        ListClear((PointSpriteList*)self);
    }

    public static unsafe void ListBegin(PointSpriteList *self)
    {
        *(CPointSprite**)((byte*)self + 8) = *(CPointSprite**)self;
    }

    public static unsafe CPointSprite *ListCurrent(PointSpriteList *self)
    {
        return (*(CPointSprite**)((byte*)self + 8));
    }

    /// <summary>
    /// A MYFRAME is a D3DX frame extended with another 64-byte matrix at offset 80.
    /// </summary>
    public static unsafe MYFRAME *aio(MYFRAME *self)
    {
        aip((_D3DXFRAME*)self);
        ou((D3DXMATRIX*)((byte*)self + 80));
        return (self);
    }

    public static unsafe _D3DXFRAME *aip(_D3DXFRAME *self)
    {
        ou((D3DXMATRIX*)((byte*)self + 4));
        return (self);
    }

    /// <summary>
    /// Frees the frame's name at offset 0 and then the frame block, both with delete; the return
    /// value is always 0.
    /// </summary>
    public static unsafe int air(MY_HIERARCHY *self, _D3DXFRAME *Frame)
    {
        if (*(sbyte**)Frame != null)
        {
            delete(*(sbyte**)Frame);
            *(sbyte**)Frame = null;
        }

        if (Frame != null)
        {
            delete(Frame);
            Frame = null;
        }

        return (0);
    }

    /// <summary>
    /// Depth-first over the frame tree: the mesh container at 68, then the sibling at 72, then the
    /// first child at 76; the first failure stops the walk and returns a negative code.
    /// </summary>
    public static unsafe int aiu(CSkinXFile *self, CSkinXFile *a_pCSkinMesh, _D3DXFRAME *frame)
    {
        if (*(_D3DXMESHCONTAINER**)((byte*)frame + 68) != null && ait(self, a_pCSkinMesh, *(_D3DXMESHCONTAINER**)((byte*)frame + 68)) < 0)
        {
            return (-2147467259);
        }

        if (*(_D3DXFRAME**)((byte*)frame + 72) != null && aiu(self, a_pCSkinMesh, *(_D3DXFRAME**)((byte*)frame + 72)) < 0)
        {
            return (-2147467259);
        }

        if (*(_D3DXFRAME**)((byte*)frame + 76) != null && aiu(self, a_pCSkinMesh, *(_D3DXFRAME**)((byte*)frame + 76)) < 0)
        {
            return (-2147467259);
        }

        return (0);
    }

    /// <summary>
    /// Calls aiw for every mesh container chained from this frame through the next pointer at 32,
    /// then recurses into the sibling and the child, so recursion depth grows with both the sibling
    /// count and the tree depth.
    /// </summary>
    public static unsafe void aix(CSkinXFile *self, _D3DXFRAME *frame)
    {
        MYFRAME *myFrame = (MYFRAME *)(frame);
        MYMESHCONTAINER *container = *(MYMESHCONTAINER**)((byte*)myFrame + 68);
        while (container != null)
        {
            aiw(self, container, myFrame);
            container = *(MYMESHCONTAINER**)((byte*)container + 32);
        }

        if (*(_D3DXFRAME**)((byte*)myFrame + 72) != null)
        {
            aix(self, *(_D3DXFRAME**)((byte*)myFrame + 72));
        }

        if (*(_D3DXFRAME**)((byte*)myFrame + 76) != null)
        {
            aix(self, *(_D3DXFRAME**)((byte*)myFrame + 76));
        }
    }

    /// <summary>
    /// Writes the texture at offset 0 to a file in the given format; no palette is passed.
    /// </summary>
    public static unsafe void ajc(CTexture *self, sbyte *lpFileName, int DestFormat)
    {
        D3DXSaveTextureToFileA(lpFileName, DestFormat, *(IDirect3DBaseTexture9**)self, null);
    }

    /// <summary>
    /// Inputs outside -1 to 1 are outside acos's domain and give NaN from the C runtime.
    /// </summary>
    public static float acosf(float _X)
    {
        return ((float)(acos((double)_X)));
    }

    public static float acos(float _X)
    {
        return (acosf(_X));
    }
}
