// The start: the window, the devices, the app, the frame loop and the scenes.
// Scenes: 0 title, 1 story, 2 stage select, 3 game, 4 ending, 5 option, 6 stage edit.
// Stage file: 3 layers of 30 x 30 ints; layer 0 the chips (heights, 28 wall, 29 hole), layer 1 an
// enemy of type n - 1, layer 2 a thing (1), a status item (2) or a sword item (3); chip (i, j) lies at
// x = j * 8 + 4, z = i * 8 + 4.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int WNDPROC(HWND__ *hWnd, uint Msg, uint wParam, int lParam);

    public static WNDPROC pw;
    public static HWND__ *hw;
    public static CDirectGraphics *gr;
    public static CDirectSound *ds;
    public static CApp *ap;
    public static int ks = -1;
    public static bool[] kh = new bool[256];
    public static void *cs;
    public static sbyte *ft = bz("tex.bmp");
    public static sbyte *fw = bz("se.wav");
    public static sbyte *fs = bz("stage/1.stg");
    public static sbyte *fc = bz("model/chara.x");
    public static sbyte *fe = bz("model/enemy.x");
    public static sbyte *fx = bz("model/sword.x");
    public static sbyte *fh = bz("model/shot.x");
    public static sbyte *fg = bz("model/stage.x");
    public static sbyte *fi = bz("model/item.x");
    public static sbyte *fr = bz("rb");
    public static sbyte *fb = bz("wb");
    public static sbyte *fq = bz("Save the stage?");

    public static int Main()
    {
        byte *wc = stackalloc byte[48];
        byte *msg = stackalloc byte[28];
        sbyte *name = bz("Program");
        uint t;
        int k;
        pw = bx;
        *(int*)wc = 48;
        *(void**)(wc + 8) = (void*)Marshal.GetFunctionPointerForDelegate(pw);
        *(void**)(wc + 32) = GetStockObject(4);
        *(sbyte**)(wc + 40) = name;
        RegisterClassExA((tagWNDCLASSEXA*)wc);
        hw = CreateWindowExA(0u, name, name, 0xCF0000u, 0, 0, 640, 480, null, null, null, null);
        ShowWindow(hw, 1);
        UpdateWindow(hw);
        gr = qd((CDirectGraphics*)@new(208u));
        qj(gr, hw);
        ds = qf((CDirectSound*)@new(12u));
        ags(ds, hw);
        ap = qn((CApp*)@new(556u));
        bq((CSound*)ap, 4);
        ib = (int)GetPrivateProfileIntA(bz("option"), bz("level"), 0, bz("./option.ini"));
        timeBeginPeriod(1u);
        cb(0);
        t = timeGetTime();
        while (true)
        {
            if (PeekMessageA((tagMSG*)msg, null, 0u, 0u, 1u) != 0)
            {
                if (*(uint*)(msg + 4) == 18u)
                {
                    break;
                }

                TranslateMessage((tagMSG*)msg);
                DispatchMessageA((tagMSG*)msg);
                continue;
            }

            k = (int)(timeGetTime() - t);
            if (k < 16)
            {
                Sleep((uint)(16 - k));
            }

            t = timeGetTime();
            qk(gr);
            k = ca();
            ql(gr);
            if (k != ks)
            {
                cb(k);
            }
        }

        cb(-1);
        qy(ap);
        qg(ds);
        qm(gr);
        delete(ap);
        delete(ds);
        delete(gr);
        return (0);
    }

    // Back to the title, with the app's cancel sound.
    public static unsafe int bo()
    {
        tn(ap);
        return (0);
    }

    [DllImport("user32.dll")]
    public static extern void PostQuitMessage(int p0);

    // WM_DESTROY ends the loop with WM_QUIT; the rest (WM_CLOSE destroys the window) goes to DefWindowProcA.
    public static unsafe int bx(HWND__ *hWnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 2u)
        {
            PostQuitMessage(0);
            return (0);
        }

        return (DefWindowProcA(hWnd, Msg, wParam, lParam));
    }

    public static unsafe sbyte *bz(string s)
    {
        return ((sbyte*)Marshal.StringToHGlobalAnsi(s));
    }

    public static bool bk(int key)
    {
        return ((GetAsyncKeyState(key) & 32768) != 0);
    }

    // A key that goes down: held now and not at the last look (kh), so a key held over frames counts once.
    public static bool bl(int key)
    {
        bool was = kh[key];
        kh[key] = bk(key);
        return (kh[key] && !was);
    }

    // The current scene's frame; returns the scene it asks for.
    public static unsafe int ca()
    {
        switch (ks)
        {
        case 0:
            return (bb((CTitleScene*)cs));
        case 1:
            return (bd((CStoryScene*)cs));
        case 2:
            return (bf((CStageSelectScene*)cs));
        case 3:
            return (bh((CGameScene*)cs));
        case 4:
            return (bj((CEndingScene*)cs));
        case 5:
            return (bl('\r') ? bo() : 5);
        default:
            return (bn((CStageEditScene*)cs));
        }
    }

    // Ends the current scene through its deleting destructor and starts scene k (none when k < 0).
    public static unsafe void cb(int k)
    {
        switch (ks)
        {
        case 0:
            adz((CTitleScene*)cs, 1u);
            break;
        case 1:
            adp((CStoryScene*)cs, 1u);
            break;
        case 2:
            acz((CStageSelectScene*)cs, 1u);
            break;
        case 3:
            aih((CPointSprites*)((byte*)cs + 16636));
            zq((CGameScene*)cs, 1u);
            break;
        case 4:
            st((CEndingScene*)cs, 1u);
            break;
        case 5:
            abi((COptionScene*)cs, 1u);
            break;
        case 6:
            abt((CStageEditScene*)cs, 1u);
            break;
        }

        switch (k)
        {
        case 0:
            cs = ba();
            break;
        case 1:
            cs = bc();
            break;
        case 2:
            cs = be();
            break;
        case 3:
            cs = bg();
            break;
        case 4:
            cs = bi();
            break;
        case 5:
            cs = @new(8u);
            abg((COptionScene*)cs);
            break;
        case 6:
            cs = bm();
            break;
        }

        ks = k;
    }

    // n textures in a row, each loaded from the placeholder.
    public static unsafe void bp(CTexture *tex, int n)
    {
        for (int i = 0; i < n; ++i)
        {
            qi(tex + i);
            aja(tex + i, oh(gr), ft);
        }
    }

    public static unsafe void bq(CSound *snd, int n)
    {
        for (int i = 0; i < n; ++i)
        {
            qh(snd + i);
            agu(snd + i, ds, fw);
        }
    }

    public static unsafe void br(CXFile *x, int n, sbyte *file)
    {
        for (int i = 0; i < n; ++i)
        {
            abm(x + i);
            ajf(x + i, oh(gr), file);
        }
    }

    public static unsafe void bs(CStage *self)
    {
        ow((CMatrix*)self);
        br((CXFile*)((byte*)self + 80), 1, fg);
        bp((CTexture*)((byte*)self + 120), 2);
    }

    // n textures in a row at height y (each scene its own height).
    public static unsafe void bt(CTexture *tex, int n, float y)
    {
        for (int i = 0; i < n; ++i)
        {
            ajd(tex + i, i * 16, y);
        }
    }

    public static unsafe void *ba()
    {
        CTitleScene *self = (CTitleScene*)@new(360u);
        bp((CTexture*)((byte*)self + 44), 7);
        bq((CSound*)((byte*)self + 352), 1);
        agt((CSound*)((byte*)self + 352), 0, true);
        return (self);
    }

    public static unsafe int bb(CTitleScene *self)
    {
        bt((CTexture*)((byte*)self + 44), 7, 0f);
        if (bl('\r'))
        {
            tm(ap);
            return (1);
        }

        return (bk('O') ? 5 : bk('E') ? 6 : 0);
    }

    public static unsafe void *bc()
    {
        CStoryScene *self = (CStoryScene*)@new(848u);
        bp((CTexture*)((byte*)self + 540), 5);
        bq((CSound*)((byte*)self + 808), 5);
        agt((CSound*)((byte*)self + 808), 0, true);
        return (self);
    }

    public static unsafe int bd(CStoryScene *self)
    {
        bt((CTexture*)((byte*)self + 540), 5, 100f);
        return (bl('\r') ? 2 : 1);
    }

    public static unsafe void *be()
    {
        CStageSelectScene *self = (CStageSelectScene*)@new(17008u);
        bs((CStage*)((byte*)self + 4));
        br((CXFile*)((byte*)self + 5312), 20, fg);
        bp((CTexture*)((byte*)self + 6112), 1);
        bq((CSound*)((byte*)self + 17000), 1);
        return (self);
    }

    public static unsafe int bf(CStageSelectScene *self)
    {
        for (int i = 0; i < 20; ++i)
        {
            ajh((CXFile*)((byte*)self + 5312 + i * 40), (D3DXMATRIX*)((byte*)self + 16));
        }

        bt((CTexture*)((byte*)self + 6112), 1, 200f);
        return (bl('\r') ? 3 : 2);
    }

    public static unsafe void *bi()
    {
        CEndingScene *self = (CEndingScene*)@new(160u);
        bp((CTexture*)((byte*)self + 4), 1);
        bp((CTexture*)((byte*)self + 92), 1);
        bq((CSound*)((byte*)self + 152), 1);
        agt((CSound*)((byte*)self + 152), 0, true);
        return (self);
    }

    public static unsafe int bj(CEndingScene *self)
    {
        su(self);
        ajd((CTexture*)((byte*)self + 4), 0f, 480 - *(int*)((byte*)self + 136));
        ajd((CTexture*)((byte*)self + 92), *(int*)((byte*)self + 140) * 16, 400f);
        return (bl('\r') ? 0 : 4);
    }

    // Stage edit: the path at +28124, its name at +28384, the chip number to delete at +28644,
    // the current layer at +6520.
    public static unsafe void *bm()
    {
        byte *self = (byte*)@new(33208u);
        byte *ofn = stackalloc byte[88];
        _iobuf *f;
        bs((CStage*)(self + 4));
        br((CXFile*)(self + 5312), 30, fg);
        bq((CSound*)(self + 6512), 1);
        bp((CTexture*)(self + 29160), 92);
        *(int*)ofn = 88;
        *(HWND__**)(ofn + 4) = hw;
        *(byte**)(ofn + 28) = self + 28124;
        *(int*)(ofn + 32) = 260;
        if (GetOpenFileNameA((tagOFNA*)ofn) != 0)
        {
            SetCurrentDirectoryA((sbyte*)((byte*)ap + 36));
        }

        f = fopen((sbyte*)(self + 28124), fr);
        if (f != null)
        {
            fread(self + 6524, 4u, 2700u, f);
            fclose(f);
        }

        memcpy(self + 17324, self + 6524, 10800u);
        strcpy((sbyte*)(self + 28384), acg((CStageEditScene*)self, (sbyte*)(self + 28124)));
        acf((CStageEditScene*)self, (sbyte*)(self + 28384));
        um((CStage*)(self + 4), (int*)(self + 6524));
        return (self);
    }

    public static unsafe int bn(CStageEditScene *self)
    {
        byte *s = (byte*)self;
        _iobuf *f;
        if (bl('L'))
        {
            *(int*)(s + 6520) = (*(int*)(s + 6520) + 1) % 3;
        }

        *(int*)(s + 28644) += (bl(38) ? 1 : 0) - (bl(40) ? 1 : 0);
        if (bk('D'))
        {
            ach(self, *(int*)(s + 6520), *(int*)(s + 28644));
            um((CStage*)(s + 4), (int*)(s + 6524));
        }

        ajh((CXFile*)(s + 84), (D3DXMATRIX*)(s + 16));
        bt((CTexture*)(s + 29160), 2, 300f);
        bt((CTexture*)(s + 29248 + *(int*)(s + 6520) * 1320), 30, 300f);
        ajk(abk(gr), (sbyte*)(s + 28384), 0, 0);
        if (!bl('\r'))
        {
            return (6);
        }

        if (ace(self) && MessageBoxA(hw, fq, (sbyte*)(s + 28384), 4u) == 6)
        {
            f = fopen((sbyte*)(s + 28124), fb);
            if (f != null)
            {
                fwrite(s + 6524, 4u, 2700u, f);
                fclose(f);
            }
        }

        return (bo());
    }

    // Game: members at the offsets zt releases; the point sprites at +16636.
    public static unsafe void *bg()
    {
        byte *g = (byte*)@new(17236u);
        CChara *ch = (CChara*)(g + 4);
        CSwords *sw = (CSwords*)(g + 880);
        CStage *st = (CStage*)(g + 9256);
        CEnemys *en = (CEnemys*)(g + 14564);
        CShots *ss = (CShots*)(g + 15428);
        CEfects *ef = acr((CEfects*)(g + 15572));
        CItems *it = acs((CItems*)(g + 15584));
        CThings *th = acu((CThings*)(g + 15608));
        int *chip = stackalloc int[2700];
        D3DXVECTOR3 p;
        D3DXVECTOR3 q;
        _iobuf *f;
        int i;
        int k = 0;
        act((CPointSprites*)(g + 16636));
        bp((CTexture*)(g + 15620), 14);
        br((CXFile*)(g + 16236), 1, fx);
        br((CXFile*)(g + 16276), 9, fi);
        bp((CTexture*)(g + 16676), 10);
        bp((CTexture*)(g + 17160), 1);
        bq((CSound*)(g + 17204), 4);
        bs(st);
        un(st, ef);
        ow((CMatrix*)ch);
        acj((CSkinXFile*)((byte*)ch + 432));
        aiv((CSkinXFile*)((byte*)ch + 432), oh(gr), fc);
        ry((CSkinObject*)((byte*)ch + 460));
        rc((CSkinObject*)((byte*)ch + 460), (CSkinXFile*)((byte*)ch + 432));
        bq((CSound*)((byte*)ch + 492), 24);
        ahu((CObject*)ch, mw(&p, -1f, 0f, -1f), mw(&q, 1f, 3f, 1f));
        vl(ch, en);
        vm(ch, sw);
        vp(ch, 1000);
        *(CChara**)sw = ch;
        bp((CTexture*)((byte*)sw + 8288), 2);
        for (i = 0; i < 5; ++i)
        {
            CSword *w = (CSword*)((byte*)sw + 4 + i * 1652);
            afl(w, ch);
            afm(w, (CSword*)((byte*)sw + 4 + (i + 1) % 5 * 1652));
            afn(w, sw);
            afo(w, en);
            wt(sw, i, (CXFile*)(g + 16236), (CTexture*)((byte*)sw + 8288));
        }

        adi((EnemyList*)en);
        for (i = 0; i < 30; ++i)
        {
            acj((CSkinXFile*)((byte*)en + 12 + i * 28));
            aiv((CSkinXFile*)((byte*)en + 12 + i * 28), oh(gr), fe);
        }

        xs(en, ch);
        xt(en, ss);
        *(CEfects**)((byte*)en + 856) = ef;
        adh((ShotList*)ss);
        uw(ss, ef);
        br((CXFile*)((byte*)ss + 16), 1, fh);
        bp((CTexture*)((byte*)ss + 56), 2);
        f = fopen(fs, fr);
        fread(chip, 4u, 2700u, f);
        fclose(f);
        um(st, chip);
        for (i = 0; i < 900; ++i)
        {
            mw(&p, i % 30 * 8 + 4, 0f, i / 30 * 8 + 4);
            *(float*)((byte*)&p + 4) = py(st, p);
            if (i == 465)
            {
                to((CObject*)ch, p);
            }

            if (chip[900 + i] > 0)
            {
                sg(en, chip[900 + i] - 1, k++, p);
            }

            if (chip[1800 + i] == 1)
            {
                yg(th, p);
                *(CTexture**)((byte*)aak((ThingList*)th) + 432) = (CTexture*)(g + 16676);
            }
            else if (chip[1800 + i] == 2)
            {
                yu(it, (CTexture*)(g + 15708), p, 100, 10, 10, 0.1f, 300, 0);
            }
            else if (chip[1800 + i] == 3)
            {
                yu(it, (CXFile*)(g + 16236), p, 200, 1);
            }
        }

        return (g);
    }

    // A frame of the game: arrows turn and walk the hero (cw), space jumps, Z (read by wa) readies the orbiting swords,
    // X throws the first ready one with a shout (afh) and C calls it back; the hero takes each item
    // within 10 with a pose (vg); when his HP is gone he falls (vi) and the title follows.
    public static unsafe int bh(CGameScene *self)
    {
        byte *g = (byte*)self;
        CChara *ch = (CChara*)(g + 4);
        CSwords *sw = (CSwords*)(g + 880);
        CStage *st = (CStage*)(g + 9256);
        CEnemys *en = (CEnemys*)(g + 14564);
        CShots *ss = (CShots*)(g + 15428);
        CEfects *ef = (CEfects*)(g + 15572);
        CItems *it = (CItems*)(g + 15584);
        CPointSprites *ps = (CPointSprites*)(g + 16636);
        BBOX a;
        BBOX b;
        D3DXVECTOR3 p;
        D3DXVECTOR3 q;
        D3DXMATRIX bill;
        int i;
        bool go = false;
        ox(&a);
        ox(&b);
        for (i = 0; i < 4; ++i)
        {
            if (bk(37 + i))
            {
                *(int*)((byte*)ch + 724) = (i + 3) % 4 * 90;
                go = true;
            }
        }

        // the boosts run out: each time counts down, and its plus goes back to 0 with it
        if (wj(ch) > 0)
        {
            vq(ch, wj(ch) > 1 ? wh(ch) : 0, wj(ch) - 1);
        }

        if (wk(ch) > 0)
        {
            vr(ch, wk(ch) > 1 ? wi(ch) : 0, wk(ch) - 1);
        }

        if (wl(ch) > 0)
        {
            vs(ch, wl(ch) > 1 ? aef(ch) : 0f, wl(ch) - 1);
        }

        if (bk(' '))
        {
            nv(ch);
        }

        for (i = 0; i < 5; ++i)
        {
            if (wq((CSword*)((byte*)sw + 4 + i * 1652)) == 0 && wa(ch))
            {
                aeu((CSword*)((byte*)sw + 4 + i * 1652));
            }
        }

        if (bk('X'))
        {
            afz(sw);
            afh(ch);
        }

        if (bk('C'))
        {
            aga(sw);
        }

        pz(st);
        nu(ch);
        if (go)
        {
            cw(ch, st);
        }

        nx(ch);
        ne((CObject*)ch, &p);
        tq((CObject*)ch, py(st, p));
        nd((CObject*)ch);
        nf(ch);
        vd(ch, false);
        agc(sw);
        afx(sw);
        if (!agb(sw))
        {
            agd(sw);
        }

        cv(st, &p, &bill);
        sh(en, false);
        oc((EnemyList*)en);
        while (oe((EnemyList*)en) != null)
        {
            xr(en, py(st, *no(en, &q)));
            si(en, false);
            for (i = 0; i < 5; ++i)
            {
                if (xb(sw, i) && ahy(ww(sw, &a, i), xu(en, &b)))
                {
                    xp(en, DamageCalculation(wy(sw, i) + wh(ch), xx(en)));
                    xo(en, *ov(D3DXVec3Normalize(&q, my(no(en, &q), &q, &p)), 0.5f));
                    pe(ef, (CTexture*)(g + 15664), 1, 1, 1, 1, 1, 1, *no(en, &q), 0);
                    ug(ef, 255, 5);
                }
            }

            for (i = 0; i < 2; ++i)
            {
                if (xy(en, i) && ahy(xv(en, &a, i), ts((CObject*)ch, &b)))
                {
                    vp(ch, -DamageCalculation(xw(en), wf(ch) + wi(ch)));
                    vf(ch);
                }
            }

            if (ya(en))
            {
                aie(ps, (CTexture*)(g + 15752), *no(en, &q), p, 1f, 0.5f);
                acl(ap);
                xq(en);
            }
            else
            {
                od((EnemyList*)en);
            }
        }

        pm(ss, st);
        po((ShotList*)ss);
        while (pq((ShotList*)ss) != null)
        {
            pn(ss);
            if (ahy(uy(ss, &a), ts((CObject*)ch, &b)))
            {
                vp(ch, -DamageCalculation(ux(ss), wf(ch) + wi(ch)));
                ph(ss);
            }

            pp((ShotList*)ss);
        }

        aig(ps);
        aif(ps);
        if (aae((EfectList*)ef) != null)
        {
            if (om(aae((EfectList*)ef)))
            {
                op(aae((EfectList*)ef));
            }

            ub(ef);
        }

        aam((ItemList*)it);
        while (aao((ItemList*)it) != null)
        {
            yv(it, bill);
            if (D3DXVec3Length(my(zf(it, &q), &q, &p)) < 10f)
            {
                if (yy(it) > 0)
                {
                    wu(sw, yy(it) - 1, za(it));
                }
                else
                {
                    vp(ch, yz(it));
                    vq(ch, za(it), zd(it));
                    vr(ch, zb(it), zd(it));
                    vs(ch, zc(it), zd(it));
                }

                yx(it);
                vg(ch);
                ack(ap);
            }
            else
            {
                *(CItem**)((byte*)it + 8) = *(CItem**)((byte*)aao((ItemList*)it) + 572);
            }
        }

        yh((CThings*)(g + 15608), bill);
        for (i = 0; i < 5; ++i)
        {
            ajh(*(CXFile**)((byte*)sw + 436 + i * 1652), (D3DXMATRIX*)((byte*)sw + 16 + i * 1652));
        }

        ajh((CXFile*)((byte*)st + 80), (D3DXMATRIX*)((byte*)st + 12));
        if (wd(ch) <= 0)
        {
            vi(ch);
            return (0);
        }

        return (ye(en) ? 3 : 4);
    }

    // A step along the hero's angle (x by its sine, z by its cosine), 0.5 plus the speed boost; none that
    // would leave the field (0..240) or end on a wall chip.
    public static unsafe void cw(CChara *ch, CStage *st)
    {
        D3DXVECTOR3 p;
        double a = tr((CObject*)ch) * Math.PI / 180;
        float v = 0.5f + aef(ch);
        float x = *(float*)ne((CObject*)ch, &p) + (float)Math.Sin(a) * v;
        float z = *(float*)((byte*)&p + 8) + (float)Math.Cos(a) * v;
        if (x >= 0f && x < 240f && z >= 0f && z < 240f && !up(st, (int)(z / 8f), (int)(x / 8f)))
        {
            to((CObject*)ch, *mw(&p, x, *(float*)((byte*)&p + 4), z));
        }
    }

    // The camera behind the hero, turned by the stage's angle (A, S); bill turns a quad to face it.
    public static unsafe void cv(CStage *st, D3DXVECTOR3 *at, D3DXMATRIX *bill)
    {
        D3DXVECTOR3 eye;
        D3DXVECTOR3 up;
        float *v = (float*)((byte*)gr + 80);
        double r = uo(st) * Math.PI / 180;
        mw(&eye, *(float*)at - (float)Math.Sin(r) * 40f, *(float*)((byte*)at + 4) + 30f, *(float*)((byte*)at + 8) - (float)Math.Cos(r) * 40f);
        mw(&up, 0f, 1f, 0f);
        D3DXMatrixLookAtLH((D3DXMATRIX*)v, &eye, at, &up);
        ((delegate* unmanaged[Cdecl]<void*, int, D3DXMATRIX*, int>)com(oh(gr), 44))(oh(gr), 2, (D3DXMATRIX*)v);
        D3DXMatrixIdentity(bill);
        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                ((float*)bill)[i * 4 + j] = v[j * 4 + i];
            }
        }
    }
}
