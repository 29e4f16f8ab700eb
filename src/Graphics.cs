// Graphics: the device and its frame, textures, meshes, font, and the skinned model (MY_HIERARCHY, bones, animation).
using System.Runtime.InteropServices;

internal unsafe partial class Module
{
    // ID3DXAllocateHierarchy methods as the loader calls them (slots 0-3)
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int CreateFrameProc(MY_HIERARCHY *self, sbyte *Name, _D3DXFRAME **NewFrame);
    /// <summary>
    /// The loader passes MeshData as a type word followed by the mesh pointer. CreateMeshContainer
    /// reads both as ints, which holds only in a 32-bit process, like every 4-byte pointer field in
    /// these layouts.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int CreateMeshContainerProc(MY_HIERARCHY *self, sbyte *Name, int *MeshData, void *Materials, void *Effects, uint NumMaterials, uint *Adjacency, void *SkinInfo, _D3DXMESHCONTAINER **NewContainer);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int DestroyFrameProc(MY_HIERARCHY *self, _D3DXFRAME *Frame);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int DestroyMeshContainerProc(MY_HIERARCHY *self, _D3DXMESHCONTAINER *Container);

    /// <summary>
    /// CreateDevice sets this and ReleaseGraphics clears it. DrawQuad, DrawMesh and aiw draw
    /// through it rather than through a passed device, so they work only between those two calls.
    /// </summary>
    public static IDirect3DDevice9* dev;
    /// <summary>
    /// The four delegates are kept in static fields so the garbage collector keeps them alive while
    /// native code calls them through the pointers in hierarchyMethods. Frame destruction is routed
    /// to air.
    /// </summary>
    static CreateFrameProc createFrameProc = CreateFrame;
    static CreateMeshContainerProc createMeshContainerProc = CreateMeshContainer;
    static DestroyFrameProc destroyFrameProc = air;
    static DestroyMeshContainerProc destroyMeshContainerProc = DestroyMeshContainer;
    /// <summary>
    /// The first na call fills this four-slot table, which then serves as the vtable of every
    /// MY_HIERARCHY that na sets up.
    /// </summary>
    static void **hierarchyMethods;

    /// <summary>
    /// rx passes the root frame and the CSkinXFile, as its allocator, to this call. It calls back
    /// into the hierarchy's destroy slots for each frame and mesh container.
    /// </summary>
    [DllImport("d3dx9.dll")]
    public static extern unsafe int D3DXFrameDestroy(_D3DXFRAME* p0, ID3DXAllocateHierarchy* p1);

    // releases the COM object that *p holds and clears *p
    public static unsafe void Release(void **p)
    {
        // The slot is nulled after the release, so a second call on the same slot does nothing.
        if (*p != null)
        {
            ((delegate* unmanaged[Cdecl]<void*, uint>)com(*p, 2))(*p);
            *p = null;
        }
    }

    /// <summary>
    /// Fills a CDirectGraphics in place: the device at +0, present parameters at +4, the Direct3D
    /// object at +60, a sprite at +72, the view matrix at +80 and the projection at +144. The
    /// Direct3D object is stored before its null check, so after a failed device creation it still
    /// sits at +60 for ReleaseGraphics.
    /// </summary>
    public static unsafe bool CreateDevice(CDirectGraphics *self, HWND__ *hWnd)
    {
        IDirect3D9 *d3d = Direct3DCreate9(32u);
        *(IDirect3D9**)((byte*)self + 60) = d3d;
        if (d3d == null)
        {
            return (false);
        }

        // present parameters: 640x480, swap effect discard, windowed, 16-bit depth buffer
        int *pp = (int*)((byte*)self + 4);
        // The 56 bytes are the fourteen ints of the present parameters. Zeroing them first leaves
        // every field not set below at 0.
        memset(pp, 0, 56u);
        pp[0] = 640;
        pp[1] = 480;
        pp[6] = 1;
        pp[8] = 1;
        pp[9] = 1;
        pp[10] = 80;
        // The new device is written straight to +0 of self, which is why dev is read back from
        // there afterwards. On a negative result the method returns false and dev keeps its old
        // value.
        if (((delegate* unmanaged[Cdecl]<void*, uint, int, HWND__*, uint, int*, IDirect3DDevice9**, int>)com(d3d, 16))(d3d, 0u, 1, hWnd, 64u, pp, (IDirect3DDevice9**)self) < 0)
        {
            return (false);
        }

        dev = *(IDirect3DDevice9**)self;
        // The results of the sprite creation and of CreateFont are not checked, so true means only
        // that the device exists.
        D3DXCreateSprite(dev, (ID3DXSprite**)((byte*)self + 72));
        CreateFont(self, 16);
        D3DXVECTOR3 eye, at, up;
        // The camera sits at (0, 10, -20), looks at the origin and has y up. The projection uses a
        // field of view of 0.785398 radians (a quarter of pi), aspect 4/3 to match the 640x480
        // back buffer, and depth from 1 to 1000. Both matrices are handed to the device before
        // returning.
        mw(&eye, 0f, 10f, -20f);
        mw(&at, 0f, 0f, 0f);
        mw(&up, 0f, 1f, 0f);
        D3DXMatrixLookAtLH((D3DXMATRIX*)((byte*)self + 80), &eye, &at, &up);
        D3DXMatrixPerspectiveFovLH((D3DXMATRIX*)((byte*)self + 144), 0.785398f, 4f / 3f, 1f, 1000f);
        ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 2u, (D3DXMATRIX*)((byte*)self + 80));
        ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 3u, (D3DXMATRIX*)((byte*)self + 144));
        return (true);
    }

    public static unsafe void BeginFrame(CDirectGraphics *self)
    {
        // Clears with colour 0xff000000, opaque black in ARGB, and depth 1, then starts the scene.
        // Every draw of the frame must come between this call and EndFrame.
        IDirect3DDevice9 *device = GetDevice(self);
        ((delegate* unmanaged[Cdecl]<void*, uint, void*, uint, uint, float, uint, int>)com(device, 43))(device, 0u, null, 3u, 0xff000000u, 1f, 0u);
        ((delegate* unmanaged[Cdecl]<void*, int>)com(device, 41))(device);
    }

    public static unsafe void EndFrame(CDirectGraphics *self)
    {
        // Ends the scene before presenting. The four null arguments present the whole back buffer.
        IDirect3DDevice9 *device = GetDevice(self);
        ((delegate* unmanaged[Cdecl]<void*, int>)com(device, 42))(device);
        ((delegate* unmanaged[Cdecl]<void*, void*, void*, void*, void*, int>)com(device, 17))(device, null, null, null, null);
    }

    public static unsafe void ReleaseGraphics(CDirectGraphics *self)
    {
        // The sprite and the object at +76 are released first, then the device, and only then the
        // Direct3D object that created the device. dev is cleared to match the released device.
        Release((void**)((byte*)self + 72));
        Release((void**)((byte*)self + 76));
        Release((void**)self);
        Release((void**)((byte*)self + 60));
        dev = null;
    }

    // the texture @0 with its image info @16, and a sprite @4 that draws it
    public static unsafe bool LoadTexture(CTexture *self, IDirect3DDevice9 *Device, sbyte *FileName)
    {
        // The texture is loaded with one mip level and colour key 0xff000000, so opaque black
        // pixels load as transparent. The image info lands at +16 and the texture at +0.
        if (D3DXCreateTextureFromFileExA(Device, FileName, 0xffffffffu, 0xffffffffu, 1u, 0u, 0, 1, 0xffffffffu, 0xffffffffu, 0xff000000u, (_D3DXIMAGE_INFO*)((byte*)self + 16), null, (IDirect3DTexture9**)self) < 0)
        {
            return (false);
        }

        // The sprite is made only after the texture has loaded, and its own result is not checked.
        D3DXCreateSprite(Device, (ID3DXSprite**)((byte*)self + 4));
        return (true);
    }

    public static unsafe void DrawSprite(CTexture *self, float x, float y)
    {
        // Begin, draw and end run on the texture's own sprite. The whole texture (null source
        // rectangle, null centre) goes at (x, y, 0) with colour 0xffffffff, which leaves it
        // untinted.
        void *sprite = *(void**)((byte*)self + 4);
        D3DXVECTOR3 pos;
        mw(&pos, x, y, 0f);
        ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(sprite, 8))(sprite, 16u);
        ((delegate* unmanaged[Cdecl]<void*, void*, void*, void*, D3DXVECTOR3*, uint, int>)com(sprite, 9))(sprite, *(void**)self, null, null, &pos, 0xffffffffu);
        ((delegate* unmanaged[Cdecl]<void*, int>)com(sprite, 11))(sprite);
    }

    // a 1x1 quad in the xy plane (TLVERTEX: position, colour (ARGB), uv), drawn as a strip
    public static unsafe void DrawQuad(CTexture *self, D3DXMATRIX *World, uint Color)
    {
        // Vertex i takes x from bit 0 of i and y from bit 1: 0 is (-0.5, 0.5) with uv (0, 0), 1 is
        // (0.5, 0.5) with uv (1, 0), 2 is (-0.5, -0.5) with uv (0, 1), and 3 is (0.5, -0.5) with
        // uv (1, 1). A strip of two triangles takes vertices 0-1-2 then 1-2-3, covering the
        // square. Each vertex is 24 bytes, with colour at +12 and uv at +16.
        TLVERTEX *v = stackalloc TLVERTEX[4];
        for (int i = 0; i < 4; ++i)
        {
            mw((D3DXVECTOR3*)pd(v + i), (i & 1) - 0.5f, 0.5f - (i >> 1), 0f);
            *(uint*)((byte*)(v + i) + 12) = Color;
            of((D3DXVECTOR2*)((byte*)(v + i) + 16), i & 1, i >> 1);
        }

        ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 256u, World);
        ((delegate* unmanaged[Cdecl]<void*, uint, void*, int>)com(dev, 65))(dev, 0u, *(void**)self);
        ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(dev, 89))(dev, 0x142u);
        ((delegate* unmanaged[Cdecl]<void*, int, uint, TLVERTEX*, uint, int>)com(dev, 83))(dev, 5, 2u, v, 24u);
    }

    // CXFile: mesh @0, its materials @4 (D3DXMATERIAL, 72 bytes) in the buffer @8, count @12, box @16/@28
    public static unsafe bool LoadMesh(CXFile *self, IDirect3DDevice9 *Device, sbyte *FileName)
    {
        // The mesh goes to +0, the materials buffer to +8 and the material count to +12. On
        // failure nothing else is touched.
        if (D3DXLoadMeshFromXA(FileName, 0x220u, Device, null, (ID3DXBuffer**)((byte*)self + 8), null, (uint*)((byte*)self + 12), (ID3DXMesh**)self) < 0)
        {
            return (false);
        }

        // The material pointer stored at +4 points into the buffer at +8, so it is valid only
        // while that buffer is held. ajg clears both together.
        void *buffer = *(void**)((byte*)self + 8);
        *(void**)((byte*)self + 4) = ((delegate* unmanaged[Cdecl]<void*, void*>)com(buffer, 3))(buffer);
        void *mesh = *(void**)self;
        // The vertex buffer is locked while the box is computed and unlocked afterwards. The box
        // reads the first three floats of each vertex, stepping by the size of the mesh's vertex
        // format, and its corners land at +16 and +28. SetObjectBox later takes these corners as
        // the model's extent.
        void *vertices;
        ((delegate* unmanaged[Cdecl]<void*, uint, void**, int>)com(mesh, 15))(mesh, 0u, &vertices);
        uint n = ((delegate* unmanaged[Cdecl]<void*, uint>)com(mesh, 5))(mesh);
        uint fvf = ((delegate* unmanaged[Cdecl]<void*, uint>)com(mesh, 6))(mesh);
        D3DXComputeBoundingBox((D3DXVECTOR3*)vertices, n, D3DXGetFVFVertexSize(fvf), (D3DXVECTOR3*)((byte*)self + 16), (D3DXVECTOR3*)((byte*)self + 28));
        ((delegate* unmanaged[Cdecl]<void*, int>)com(mesh, 16))(mesh);
        return (true);
    }

    /// <summary>
    /// The world matrix is set once, then each material gets one draw: entry i of the 72-byte
    /// materials at +4 goes to the device, then subset i of the mesh is drawn. A count of 0 draws
    /// nothing.
    /// </summary>
    public static unsafe void DrawMesh(CXFile *self, D3DXMATRIX *World)
    {
        void *mesh = *(void**)self;
        ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 256u, World);
        for (uint i = 0; i < *(uint*)((byte*)self + 12); ++i)
        {
            ((delegate* unmanaged[Cdecl]<void*, byte*, int>)com(dev, 49))(dev, *(byte**)((byte*)self + 4) + i * 72);
            ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(mesh, 3))(mesh, i);
        }
    }

    public static unsafe void DrawText(ID3DXFont *self, sbyte *Text, int x, int y)
    {
        // The rectangle has zero size at (x, y), so the text starts from that corner. A length of
        // -1 makes the call read up to the string's terminator.
        int *rect = stackalloc int[4];
        rect[0] = x;
        rect[1] = y;
        rect[2] = x;
        rect[3] = y;
        ((delegate* unmanaged[Cdecl]<void*, void*, sbyte*, int, int*, uint, uint, int>)com(self, 14))(self, null, Text, -1, rect, 256u, 0xffffffffu);
    }

    public static unsafe void ajb(CTexture *self)
    {
        // The sprite is released first, then the texture. Both slots end null, so a second call
        // does nothing.
        Release((void**)((byte*)self + 4));
        Release((void**)self);
    }

    public static unsafe void ajg(CXFile *self)
    {
        // The materials buffer is released before the mesh. +4 is cleared because it pointed into
        // that buffer, and the count goes back to 0 so DrawMesh has no materials to walk.
        Release((void**)((byte*)self + 8));
        Release((void**)self);
        *(void**)((byte*)self + 4) = null;
        *(uint*)((byte*)self + 12) = 0u;
    }

    // CSkinXFile: MY_HIERARCHY @0, root frame @8, animation controller @12
    public static unsafe bool LoadSkinMesh(CSkinXFile *self, IDirect3DDevice9 *Device, sbyte *FileName)
    {
        // The CSkinXFile is passed as the allocator because its MY_HIERARCHY sits at +0, so the
        // loader builds frames and containers through CreateFrame and CreateMeshContainer. The
        // root frame lands at +8 and the shared controller at +12.
        if (D3DXLoadMeshHierarchyFromXA(FileName, 0x220u, Device, (ID3DXAllocateHierarchy*)self, null, (_D3DXFRAME**)((byte*)self + 8), (ID3DXAnimationController**)((byte*)self + 12)) < 0)
        {
            return (false);
        }

        // The load counts as a success only if aiu, given the finished root frame, returns a
        // non-negative result.
        return (aiu(self, self, *(_D3DXFRAME**)((byte*)self + 8)) >= 0);
    }

    // CSkinObject: model @0, its own animation controller @4, current track @8, free track @12
    public static unsafe void SetSkinMesh(CSkinObject *self, CSkinXFile *Mesh)
    {
        // The model's controller at +12 is shared by everything using the model. The four values
        // read from its slots 3 to 6 are passed to its slot 41, which writes this object's own
        // controller to +4, so each object keeps its own tracks and time.
        void *ac = *(void**)((byte*)Mesh + 12);
        uint *max = stackalloc uint[4];
        for (int i = 0; i < 4; ++i)
        {
            max[i] = ((delegate* unmanaged[Cdecl]<void*, uint>)com(ac, 3 + i))(ac);
        }

        *(CSkinXFile**)self = Mesh;
        ((delegate* unmanaged[Cdecl]<void*, uint, uint, uint, uint, void**, int>)com(ac, 41))(ac, max[0], max[1], max[2], max[3], (void**)((byte*)self + 4));
    }

    public static unsafe MY_HIERARCHY *na(MY_HIERARCHY *self)
    {
        // nb runs first on the same memory. The table pointer written at +0 afterwards is what
        // lets the loader call into the struct.
        nb((ID3DXAllocateHierarchy*)self);
        if (hierarchyMethods == null)
        {
            // The 16 bytes hold four 4-byte function pointers.
            hierarchyMethods = (void**)@new(16u);
            hierarchyMethods[0] = (void*)Marshal.GetFunctionPointerForDelegate(createFrameProc);
            hierarchyMethods[1] = (void*)Marshal.GetFunctionPointerForDelegate(createMeshContainerProc);
            hierarchyMethods[2] = (void*)Marshal.GetFunctionPointerForDelegate(destroyFrameProc);
            hierarchyMethods[3] = (void*)Marshal.GetFunctionPointerForDelegate(destroyMeshContainerProc);
        }

        *(void***)self = hierarchyMethods;
        return (self);
    }

    // a MYFRAME with its own copy of the name, both matrices identity
    public static unsafe int CreateFrame(MY_HIERARCHY *self, sbyte *Name, _D3DXFRAME **NewFrame)
    {
        // The frame is 144 bytes and is prepared by aio. The name copy needs strlen + 1 bytes for
        // its terminator. The matrix at +4 is the frame's own transform and the one at +80 its
        // combined transform, which UpdateFrameMatrices fills.
        MYFRAME *frame = aio((MYFRAME*)@new(144u));
        *(sbyte**)frame = strcpy((sbyte*)@new(strlen(Name) + 1u), Name);
        D3DXMatrixIdentity((D3DXMATRIX*)((byte*)frame + 4));
        D3DXMatrixIdentity((D3DXMATRIX*)((byte*)frame + 80));
        *NewFrame = (_D3DXFRAME*)frame;
        return (0);
    }

    // MYMESHCONTAINER keeps copies of name and materials, and a reference to mesh and skin info;
    // ait adds the bone offsets @36 and the bones' combined matrices @40
    public static unsafe int CreateMeshContainer(MY_HIERARCHY *self, sbyte *Name, int *MeshData, void *Materials, void *Effects, uint NumMaterials, uint *Adjacency, void *SkinInfo, _D3DXMESHCONTAINER **NewContainer)
    {
        // The 44-byte container holds the name at +0, the mesh data type at +4, the mesh at +8,
        // the material copies at +12, the material count at +20, the skin info at +28, and +36 and
        // +40 for ait. The mesh and the skin info each get an extra reference through slot 1 of
        // IUnknown, which DestroyMeshContainer gives back. Effects and Adjacency are not kept.
        byte *container = (byte*)@new(44u);
        *(sbyte**)container = strcpy((sbyte*)@new(strlen(Name) + 1u), Name);
        *(int*)(container + 4) = MeshData[0];
        *(void**)(container + 8) = (void*)MeshData[1];
        ((delegate* unmanaged[Cdecl]<void*, uint>)com((void*)MeshData[1], 1))((void*)MeshData[1]);
        *(void**)(container + 12) = memcpy(@new(NumMaterials * 72u), Materials, NumMaterials * 72u);
        *(uint*)(container + 20) = NumMaterials;
        // ait and aiw treat the container as skinned whenever +28 is not null.
        if (SkinInfo != null)
        {
            ((delegate* unmanaged[Cdecl]<void*, uint>)com(SkinInfo, 1))(SkinInfo);
            *(void**)(container + 28) = SkinInfo;
        }

        *NewContainer = (_D3DXMESHCONTAINER*)container;
        return (0);
    }

    public static unsafe int DestroyMeshContainer(MY_HIERARCHY *self, _D3DXMESHCONTAINER *Container)
    {
        // Frees the name, the material copies, the bone offsets and the bone pointer array, then
        // gives back the mesh and skin references taken in CreateMeshContainer. The array at +40
        // holds pointers into frames, so only the array itself is deleted here.
        delete(*(void**)Container);
        delete(*(void**)((byte*)Container + 12));
        delete(*(void**)((byte*)Container + 36));
        delete(*(void**)((byte*)Container + 40));
        Release((void**)((byte*)Container + 8));
        Release((void**)((byte*)Container + 28));
        delete(Container);
        return (0);
    }

    /// <summary>
    /// Links a skinned container's bones to frames. Offset i is copied from the skin info, and bone
    /// i points at the combined matrix of the frame with bone i's name. A container without skin
    /// info is left as it is and succeeds.
    /// </summary>
    public static unsafe int ait(CSkinXFile *self, CSkinXFile *a_pCSkinMesh, _D3DXMESHCONTAINER *container)
    {
        void *skin = *(void**)((byte*)container + 28);
        if (skin == null)
        {
            return (0);
        }

        // n bones need 64 bytes per offset matrix and 4 per pointer. Both arrays are attached to
        // the container before the loop, so a failure part way through still leaves them for
        // DestroyMeshContainer to free.
        uint n = ((delegate* unmanaged[Cdecl]<void*, uint>)com(skin, 9))(skin);
        D3DXMATRIX *offsets = (D3DXMATRIX*)@new(n * 64u);
        D3DXMATRIX **bones = (D3DXMATRIX**)@new(n * 4u);
        *(D3DXMATRIX**)((byte*)container + 36) = offsets;
        *(D3DXMATRIX***)((byte*)container + 40) = bones;
        for (uint i = 0; i < n; ++i)
        {
            offsets[i] = *((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*>)com(skin, 17))(skin, i);
            _D3DXFRAME *frame = D3DXFrameFind(*(_D3DXFRAME**)((byte*)a_pCSkinMesh + 8), ((delegate* unmanaged[Cdecl]<void*, uint, sbyte*>)com(skin, 15))(skin, i));
            // A bone whose name matches no frame under the root at +8 makes the result negative,
            // and the bones before it stay linked.
            if (frame == null)
            {
                return (-2147467259);
            }

            // This is a pointer, not a copy, so the bone follows every later UpdateFrameMatrices
            // on that frame.
            bones[i] = (D3DXMATRIX*)((byte*)frame + 80);
        }

        return (0);
    }

    // world matrices: per bone offset x bone's combined matrix, or the frame's combined matrix; then each material
    public static unsafe void aiw(CSkinXFile *self, MYMESHCONTAINER *container, MYFRAME *frame)
    {
        // For n bones, matrices 256 to 256 + n - 1 each get offset i times the bone's current
        // combined matrix. A mesh without skin info gets only the frame's combined matrix at 256.
        // Both arrays must have been built by ait before this runs.
        void *skin = *(void**)((byte*)container + 28);
        void *mesh = *(void**)((byte*)container + 8);
        D3DXMATRIX m;
        if (skin != null)
        {
            uint n = ((delegate* unmanaged[Cdecl]<void*, uint>)com(skin, 9))(skin);
            for (uint i = 0; i < n; ++i)
            {
                D3DXMatrixMultiply(&m, *(D3DXMATRIX**)((byte*)container + 36) + i, (*(D3DXMATRIX***)((byte*)container + 40))[i]);
                ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 256u + i, &m);
            }
        }
        else
        {
            ((delegate* unmanaged[Cdecl]<void*, uint, D3DXMATRIX*, int>)com(dev, 44))(dev, 256u, (D3DXMATRIX*)((byte*)frame + 80));
        }

        // This is the same material-and-subset loop as DrawMesh, run on the container's own
        // material copies.
        for (uint i = 0; i < *(uint*)((byte*)container + 20); ++i)
        {
            ((delegate* unmanaged[Cdecl]<void*, byte*, int>)com(dev, 49))(dev, *(byte**)((byte*)container + 12) + i * 72);
            ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(mesh, 3))(mesh, i);
        }
    }

    public static unsafe void rd(CSkinXFile *self, D3DXMATRIX Matrix)
    {
        // Matrix arrives by value, and the address of that copy becomes the parent of the root and
        // of the root's siblings.
        UpdateFrameMatrices(*(_D3DXFRAME**)((byte*)self + 8), &Matrix);
    }

    // combined matrix = own matrix x parent's combined; siblings share the parent, children take this frame's
    public static unsafe void UpdateFrameMatrices(_D3DXFRAME *frame, D3DXMATRIX *parent)
    {
        // Combined = own (+4) times parent, so a row vector is moved by the frame's own transform
        // first and then by its parent's. For root R with child C, R.combined = R.local x Matrix
        // and C.combined = C.local x R.combined. The sibling at +72 is handed the same parent, and
        // the first child at +76 is handed this frame's combined matrix.
        D3DXMatrixMultiply((D3DXMATRIX*)((byte*)frame + 80), (D3DXMATRIX*)((byte*)frame + 4), parent);
        if (*(_D3DXFRAME**)((byte*)frame + 72) != null)
        {
            UpdateFrameMatrices(*(_D3DXFRAME**)((byte*)frame + 72), parent);
        }

        if (*(_D3DXFRAME**)((byte*)frame + 76) != null)
        {
            UpdateFrameMatrices(*(_D3DXFRAME**)((byte*)frame + 76), (D3DXMATRIX*)((byte*)frame + 80));
        }
    }

    // a missing name gives identity, so that what hangs on it stays where its own matrix puts it
    public static unsafe D3DXMATRIX *ti(CSkinXFile *self, D3DXMATRIX *result, sbyte *Name)
    {
        // Searches the whole tree from the root at +8. The result copies the combined matrix as
        // the last UpdateFrameMatrices left it.
        _D3DXFRAME *frame = D3DXFrameFind(*(_D3DXFRAME**)((byte*)self + 8), Name);
        if (frame == null)
        {
            return (D3DXMatrixIdentity(result));
        }

        *result = *(D3DXMATRIX*)((byte*)frame + 80);
        return (result);
    }

    public static unsafe void rf(CSkinObject *self, double Time)
    {
        // Only this object's own controller at +4 moves. Time is passed through with a null
        // callback handler.
        void *ac = *(void**)((byte*)self + 4);
        ((delegate* unmanaged[Cdecl]<void*, double, void*, int>)com(ac, 13))(ac, Time, null);
    }

    // the set goes on the free track from Time on; the current track ends Shift seconds later; the tracks swap
    public static unsafe void aiz(CSkinObject *self, uint Anim, float Time, float Shift)
    {
        // Example with current track 0 and free track 1. The set numbered Anim is put on track 1
        // and the set's slot 2 gives back the lookup's reference. Slot 33 runs on both tracks,
        // track 1 gets position Time and flag 1, and slot 30 schedules track 0 at the controller's
        // present time plus Shift. Current then becomes 1 and free becomes 0, so the next call
        // goes back onto track 0.
        void *ac = *(void**)((byte*)self + 4);
        uint current = *(uint*)((byte*)self + 8);
        uint next = *(uint*)((byte*)self + 12);
        void *set;
        ((delegate* unmanaged[Cdecl]<void*, uint, void**, int>)com(ac, 11))(ac, Anim, &set);
        ((delegate* unmanaged[Cdecl]<void*, uint, void*, int>)com(ac, 16))(ac, next, set);
        ((delegate* unmanaged[Cdecl]<void*, uint>)com(set, 2))(set);
        ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(ac, 33))(ac, current);
        ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(ac, 33))(ac, next);
        ((delegate* unmanaged[Cdecl]<void*, uint, double, int>)com(ac, 21))(ac, next, Time);
        ((delegate* unmanaged[Cdecl]<void*, uint, int, int>)com(ac, 22))(ac, next, 1);
        double now = ((delegate* unmanaged[Cdecl]<void*, double>)com(ac, 15))(ac);
        ((delegate* unmanaged[Cdecl]<void*, uint, int, double, uint>)com(ac, 30))(ac, current, 0, now + Shift);
        *(uint*)((byte*)self + 8) = next;
        *(uint*)((byte*)self + 12) = current;
    }

    public static unsafe void sa(CSkinObject *self)
    {
        // Only the object's own controller is released; the model and its frames stay with the
        // CSkinXFile.
        Release((void**)((byte*)self + 4));
    }

    // frames and containers go back through MY_HIERARCHY (air, DestroyMeshContainer)
    public static unsafe void rx(CSkinXFile *self)
    {
        // The root is nulled after the tree is destroyed, so a second rx skips it. The controller
        // at +12 is released either way.
        if (*(_D3DXFRAME**)((byte*)self + 8) != null)
        {
            D3DXFrameDestroy(*(_D3DXFRAME**)((byte*)self + 8), (ID3DXAllocateHierarchy*)self);
            *(_D3DXFRAME**)((byte*)self + 8) = null;
        }

        Release((void**)((byte*)self + 12));
    }
}
