using System.IO;
using System.Runtime.InteropServices;
using NUnit.Framework;

[TestFixture]
public unsafe class GraphicsTests
{
    /// <summary>
    /// Returns an ANSI copy of the string in unmanaged memory, because the native routines take
    /// sbyte* names.
    /// </summary>
    static sbyte* S(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

    /// <summary>
    /// Elements 12, 13 and 14 of a row-major D3DX matrix are its translation x, y and z.
    /// </summary>
    static float[] Pos(D3DXMATRIX* m) => new[] { ((float*)m)[12], ((float*)m)[13], ((float*)m)[14] };

    static CSkinXFile* Load()
    {
        var skin = Module.acj((CSkinXFile*)Module.@new(28));
        // The path is relative to the working directory, so the tests have to run beside the data
        // folder.
        Assert.IsTrue(Module.LoadSkinMesh(skin, null, S("../data/model/chara.x")));
        return skin;
    }

    // chara.x loads through MY_HIERARCHY; the Hand bone's matrix follows the world matrix that rg gives.
    [Test]
    public void SkinnedModelPlacesItsBones()
    {
        var skin = Load();
        var obj = Module.ry((CSkinObject*)Module.@new(24));
        Module.SetSkinMesh(obj, skin);
        D3DXMATRIX world, hand;
        Module.rg(obj, *Module.D3DXMatrixTranslation(&world, 1f, 2f, 3f));
        Module.tj(obj, &hand, S("Hand"));
        // The world moves the hero to (1, 2, 3), and Hand lands at (1, 3, 3), so the bone itself
        // adds 1 in y.
        Assert.AreEqual(new[] { 1f, 3f, 3f }, Pos(&hand));
        // the container's bone 1 is Hand: its combined matrix, and the offset that undoes its bind pose
        var mc = *(byte**)(*(byte**)((byte*)skin + 8) + 68);
        // The combined y is 3, which is the world's 2 plus the bone's 1; the offset's y of -1
        // cancels that 1.
        Assert.AreEqual(3f, ((float*)(*(D3DXMATRIX***)(mc + 40))[1])[13]);
        Assert.AreEqual(-1f, ((float*)(*(D3DXMATRIX**)(mc + 36)))[16 + 13]);
        Module.sa(obj);
        Module.rx(skin);
        // After rx, the fields at +8 and +12 are both null.
        Assert.IsTrue(*(void**)((byte*)skin + 8) == null && *(void**)((byte*)skin + 12) == null);
    }

    // a BMP loads with its size, saves to a file; CreateDevice makes the font (CreateFont) that GetFont hands out.
    [Test]
    public void TextureLoadsAndSavesAndFontIsMade()
    {
        var g = Module.InitDirectGraphics((CDirectGraphics*)Module.@new(208));
        Assert.IsTrue(Module.CreateDevice(g, null));
        Assert.IsTrue(Module.GetFont(g) != null);
        var bmp = new byte[60];
        bmp[0] = (byte)'B';
        bmp[1] = (byte)'M';
        // These are BITMAPINFOHEADER fields: width 2 at offset 18, height 1 at 22, and 24 bits per
        // pixel at 28; every other byte stays zero.
        bmp[18] = 2;
        bmp[22] = 1;
        bmp[28] = 24;
        File.WriteAllBytes("g.bmp", bmp);
        // The old copy is removed first, so the comparison below can only pass on a freshly
        // written file.
        File.Delete("g2.bmp");
        var t = Module.InitTexture((CTexture*)Module.@new(44));
        Assert.IsTrue(Module.LoadTexture(t, Module.GetDevice(g), S("g.bmp")));
        Assert.AreEqual(new[] { 2, 1 }, new[] { *(int*)((byte*)t + 16), *(int*)((byte*)t + 20) });
        Module.ajc(t, S("g2.bmp"), 0);
        // The saved file has to match the written bytes exactly.
        Assert.AreEqual(bmp, File.ReadAllBytes("g2.bmp"));
        Module.ajb(t);
        // A file that doesn't exist makes LoadTexture return false.
        Assert.IsFalse(Module.LoadTexture(t, Module.GetDevice(g), S("missing.bmp")));
        Module.ReleaseGraphics(g);
    }

    // rd: a child's combined matrix is its own matrix times its parent's (a turn of the parent carries the child round);
    // a sibling takes the parent's matrix, not its brother's.
    [Test]
    public void FrameMatricesRunParentToChild()
    {
        var skin = Module.acj((CSkinXFile*)Module.@new(28));
        byte* root = (byte*)Module.@new(144), child = (byte*)Module.@new(144), sibling = (byte*)Module.@new(144);
        *(byte**)((byte*)skin + 8) = root;
        *(byte**)(root + 76) = child;
        *(byte**)(child + 72) = sibling;
        // 1.5707964 is a quarter turn, so the child's (1, 0, 0) turns to (0, 0, -1), and the
        // world's z 5 then puts it at (0, 0, 4).
        Module.D3DXMatrixRotationY((D3DXMATRIX*)(root + 4), 1.5707964f);
        Module.D3DXMatrixTranslation((D3DXMATRIX*)(child + 4), 1f, 0f, 0f);
        Module.D3DXMatrixTranslation((D3DXMATRIX*)(sibling + 4), 0f, 2f, 0f);
        D3DXMATRIX world;
        // The world matrix is applied after the frame chain.
        Module.rd(skin, *Module.D3DXMatrixTranslation(&world, 0f, 0f, 5f));
        var c = Pos((D3DXMATRIX*)(child + 80));
        Assert.AreEqual(0f, c[0], 1e-5);
        Assert.AreEqual(4f, c[2], 1e-5);
        // The sibling's (0, 2, 0) lies on the turn's axis, so only the world's z 5 moves it.
        Assert.AreEqual(new[] { 0f, 2f, 5f }, Pos((D3DXMATRIX*)(sibling + 80)));
    }

    // ti: a name that no frame has gives identity.
    [Test]
    public void MissingFrameGivesIdentity()
    {
        var skin = Load();
        D3DXMATRIX m;
        // m starts as a scaling, so an identity result can't be a leftover value.
        Module.D3DXMatrixScaling(&m, 2f, 2f, 2f);
        Module.ti(skin, &m, S("Nobody"));
        var a = new float[16];
        Marshal.Copy((System.IntPtr)(&m), a, 0, 16);
        Assert.AreEqual(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }, a);
        Module.rx(skin);
    }

    // aiz: the new set plays on the other track; the old one stops once the shift has passed.
    [Test]
    public void AnimationChangeMovesToTheNewSet()
    {
        var skin = Load();
        var obj = Module.ry((CSkinObject*)Module.@new(24));
        Module.SetSkinMesh(obj, skin);
        D3DXMATRIX world, hand;
        Module.D3DXMatrixIdentity(&world);
        Module.rf(obj, 0.5);
        Module.rg(obj, world);
        Assert.AreEqual(new[] { 0f, 1.5f, 0f }, Pos(Module.tj(obj, &hand, S("Hand"))));
        // The shift of 0.08 is shorter than the 0.5 advanced next, so the old set has finished
        // before the check.
        Module.aiz(obj, 1u, 0f, 0.08f);
        Module.rf(obj, 0.5);
        Module.rg(obj, world);
        Assert.AreEqual(new[] { 2f, 1f, 0f }, Pos(Module.tj(obj, &hand, S("Hand"))));
        // Once the shift has run, the fields at +8 and +12 read 1 and 0.
        Assert.AreEqual(new[] { 1, 0 }, new[] { *(int*)((byte*)obj + 8), *(int*)((byte*)obj + 12) });
        Module.sa(obj);
        Module.rx(skin);
    }

    // air: DestroyFrame frees a frame with its name, and one without.
    [Test]
    public void DestroyFrameFreesNamedAndUnnamed()
    {
        var skin = Module.acj((CSkinXFile*)Module.@new(28));
        var f = (_D3DXFRAME*)Module.@new(144);
        *(void**)f = Module.@new(2);
        // The second call passes a frame whose name field was never set.
        Assert.AreEqual(0, Module.air((MY_HIERARCHY*)skin, f));
        Assert.AreEqual(0, Module.air((MY_HIERARCHY*)skin, (_D3DXFRAME*)Module.@new(144)));
    }
}
