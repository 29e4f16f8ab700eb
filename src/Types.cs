// The program's types: every field is reached by a 32-bit offset, so a type is its size.
// Handles and COM interfaces are opaque; the Windows and DirectX structs keep their 32-bit header sizes.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CSound { }
/// <summary>
/// The tests read the loaded width at offset 16 and height at 20: a 2 by 1 BMP gives 2 and 1.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct CTexture { }
/// <summary>
/// Min corner at offset 16 and max at 28, twelve bytes each, end exactly at the 40-byte size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CXFile { }
/// <summary>
/// Offset 8 holds the root frame pointer and 12 a second pointer; rx leaves both null.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CSkinXFile { }
[StructLayout(LayoutKind.Sequential, Size = 320)] internal struct COBB { }
/// <summary>
/// Five of these sit in CSwords at a 1652-byte stride; the float at 1644 sets the turn step that
/// aff and afg use.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1652)] internal struct CSword { }
/// <summary>
/// ts fills it as floats: indices 0 to 2 the centre, 28 to 30 an axis, 37 to 39 the half lengths.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 232)] internal struct BBOX { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct Point { }
/// <summary>
/// Each 12-byte list keeps its head node pointer at offset 0; CEfects, CThings and CPointSprites
/// are the same size and are cast straight to their lists.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct PointSpriteList { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct EfectList { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ShotList { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct EnemyList { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ThingList { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ItemList { }
/// <summary>
/// Cast to CObject by the tests; its skin file at 432 runs 28 bytes up to the skin object at 460,
/// and the int at 724 is the heading nu turns toward.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 876)] internal struct CChara { }
/// <summary>
/// The hero pointer at 0 plus five swords of 1652 bytes use 4 + 5 × 1652 = 8264 of the 8376 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8376)] internal struct CSwords { }
[StructLayout(LayoutKind.Sequential, Size = 5308)] internal struct CStage { }
/// <summary>
/// Starts with its enemy list header; the skin file follows at offset 12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 864)] internal struct CEnemys { }
/// <summary>
/// Starts with its shot list; the box model is copied at offset 16, ending at 56.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 144)] internal struct CShots { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CEfects { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CItems { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CThings { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CPointSprites { }
[StructLayout(LayoutKind.Sequential, Size = 17236)] internal struct CGameScene { }
/// <summary>
/// Step vector at 548 and next pointer at 560: 548 + 12 = 560, and 560 + 4 = 564.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 564)] internal struct CShot { }
/// <summary>
/// Begins with its CMatrix, whose matrix lies at 12; the oriented box sits at 108 and ends at 428.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 432)] internal struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 1244)] internal struct CEnemy { }
[StructLayout(LayoutKind.Sequential, Size = 576)] internal struct CItem { }
[StructLayout(LayoutKind.Sequential, Size = 236)] internal struct CEfect { }
/// <summary>
/// The next pointer is the last four bytes, at 124.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CPointSprite { }
[StructLayout(LayoutKind.Sequential, Size = 440)] internal struct CThing { }
[StructLayout(LayoutKind.Sequential, Size = 92)] internal struct CSprite { }
[StructLayout(LayoutKind.Sequential, Size = 556)] internal struct CApp { }
[StructLayout(LayoutKind.Sequential, Size = 208)] internal struct CDirectGraphics { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CDirectSound { }
/// <summary>
/// The ints at 8 and 12 hold the track numbers that aiz swaps.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CSkinObject { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct CWaveSoundRead { }
/// <summary>
/// Twelve bytes then a 64-byte matrix from offset 12 make the 76.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 76)] internal struct CMatrix { }
/// <summary>
/// The 80-byte frame with a 64-byte combined matrix appended at offset 80.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 144)] internal struct MYFRAME { }
[StructLayout(LayoutKind.Sequential, Size = 80)] internal struct _D3DXFRAME { }
[StructLayout(LayoutKind.Sequential, Size = 360)] internal struct CTitleScene { }
[StructLayout(LayoutKind.Sequential, Size = 848)] internal struct CStoryScene { }
[StructLayout(LayoutKind.Sequential, Size = 17008)] internal struct CStageSelectScene { }
[StructLayout(LayoutKind.Sequential, Size = 33208)] internal struct CStageEditScene { }
[StructLayout(LayoutKind.Sequential, Size = 160)] internal struct CEndingScene { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct COptionScene { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MY_HIERARCHY { }
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct _D3DXMESHCONTAINER { }
/// <summary>
/// The 36-byte container plus a pointer to offset matrices at 36 and an array of combined matrix
/// pointers at 40.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 44)] internal struct MYMESHCONTAINER { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct D3DXVECTOR2 { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct D3DXVECTOR3 { }
/// <summary>
/// Sixteen floats; translation sits in elements 12 to 14, which the tests read as a position.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)] internal struct D3DXMATRIX { }
[StructLayout(LayoutKind.Sequential, Size = 2)] internal struct D3DXFLOAT16 { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct TLVERTEX { }
/// <summary>
/// Size fixed at 18 so no padding follows the last two-byte field, as the Windows struct has.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 18)] internal struct tWAVEFORMATEX { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct _MMCKINFO { }
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct _MMIOINFO { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct tagMSG { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagRECT { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tagPOINT { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagWNDCLASSEXA { }
[StructLayout(LayoutKind.Sequential, Size = 88)] internal struct tagOFNA { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _D3DVIEWPORT9 { }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct _D3DXIMAGE_INFO { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct tagPALETTEENTRY { }

/// <summary>
/// With no Size these serve only as pointer targets and are never allocated or read here.
/// </summary>
internal struct HWND__ { }
internal struct HMMIO__ { }
internal struct HINSTANCE__ { }
internal struct HICON__ { }
internal struct HMENU__ { }
internal struct _iobuf { }
internal struct IUnknown { }
internal struct IDirect3D9 { }
internal struct IDirect3DDevice9 { }
internal struct IDirect3DTexture9 { }
internal struct IDirect3DBaseTexture9 { }
internal struct ID3DXFont { }
internal struct ID3DXBuffer { }
internal struct ID3DXMesh { }
internal struct ID3DXSprite { }
internal struct ID3DXLoadUserData { }
internal struct ID3DXAnimationController { }
internal struct ID3DXAllocateHierarchy { }
internal struct IDirectSound8 { }
