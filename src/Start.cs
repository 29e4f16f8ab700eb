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

    /// <summary>
    /// Kept in a static field so the delegate behind the window's function pointer is never
    /// collected while the window can still call it.
    /// </summary>
    public static WNDPROC windowProcDelegate;
    public static HWND__ *window;
    public static CDirectGraphics *graphics;
    public static CDirectSound *directSound;
    public static CApp *app;
    /// <summary>
    /// Starts at -1, so the first ChangeScene has no scene to delete.
    /// </summary>
    public static int sceneNumber = -1;
    /// <summary>
    /// One flag per virtual-key code 0..255. KeyDown indexes it directly.
    /// </summary>
    public static bool[] lastHeld = new bool[256];
    public static void *scene;
    public static sbyte *texFile = AnsiString("tex.bmp");
    public static sbyte *soundFile = AnsiString("se.wav");
    public static sbyte *stageFile = AnsiString("stage/1.stg");
    public static sbyte *charaModel = AnsiString("model/chara.x");
    public static sbyte *enemyModel = AnsiString("model/enemy.x");
    public static sbyte *swordModel = AnsiString("model/sword.x");
    public static sbyte *shotModel = AnsiString("model/shot.x");
    public static sbyte *stageModel = AnsiString("model/stage.x");
    public static sbyte *itemModel = AnsiString("model/item.x");
    public static sbyte *readBinary = AnsiString("rb");
    public static sbyte *writeBinary = AnsiString("wb");
    public static sbyte *saveQuestion = AnsiString("Save the stage?");

    public static int Main()
    {
        byte *wc = stackalloc byte[48];
        byte *msg = stackalloc byte[28];
        sbyte *name = AnsiString("Program");
        uint t;
        int k;
        windowProcDelegate = WindowProc;
        *(int*)wc = 48;
        *(void**)(wc + 8) = (void*)Marshal.GetFunctionPointerForDelegate(windowProcDelegate);
        *(void**)(wc + 32) = GetStockObject(4);
        *(sbyte**)(wc + 40) = name;
        RegisterClassExA((tagWNDCLASSEXA*)wc);
        window = CreateWindowExA(0u, name, name, 0xCF0000u, 0, 0, 640, 480, null, null, null, null);
        ShowWindow(window, 1);
        UpdateWindow(window);
        graphics = InitDirectGraphics((CDirectGraphics*)@new(208u));
        CreateDevice(graphics, window);
        // The devices come first, because LoadSounds and LoadTextures read the globals directSound
        // and graphics.
        directSound = InitDirectSound((CDirectSound*)@new(12u));
        CreateSoundDevice(directSound, window);
        app = InitApp((CApp*)@new(556u));
        // The app's first 32 bytes are its 4 sounds.
        LoadSounds((CSound*)app, 4);
        // The value is 0 when option.ini or the key is missing.
        optionLevel = (int)GetPrivateProfileIntA(AnsiString("option"), AnsiString("level"), 0, AnsiString("./option.ini"));
        // Sets 1 ms timer resolution for the Sleep and timeGetTime of the frame pacing below.
        timeBeginPeriod(1u);
        ChangeScene(0);
        t = timeGetTime();
        while (true)
        {
            // All waiting messages are handled before a frame runs. Message 18 (WM_QUIT) ends the
            // loop.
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

            // The difference is unsigned, so a timeGetTime wrap still gives the elapsed ms. A
            // frame that took 10 ms sleeps 6, one of 16 or more sleeps none, which gives about 62
            // frames a second.
            k = (int)(timeGetTime() - t);
            if (k < 16)
            {
                Sleep((uint)(16 - k));
            }

            t = timeGetTime();
            BeginFrame(graphics);
            k = SceneFrame();
            EndFrame(graphics);
            // Only a different number changes the scene, and only after EndFrame, so no scene is
            // deleted mid-frame.
            if (k != sceneNumber)
            {
                ChangeScene(k);
            }
        }

        // The scene is ended first, because its textures and sounds came from the devices released
        // below.
        ChangeScene(-1);
        ReleaseApp(app);
        DestroyDirectSound(directSound);
        ReleaseGraphics(graphics);
        delete(app);
        delete(directSound);
        delete(graphics);
        return (0);
    }

    // Back to the title, with the app's cancel sound.
    public static unsafe int BackToTitle()
    {
        PlayCancelSound(app);
        return (0);
    }

    [DllImport("user32.dll")]
    public static extern void PostQuitMessage(int p0);

    // WM_DESTROY ends the loop with WM_QUIT; the rest (WM_CLOSE destroys the window) goes to DefWindowProcA.
    public static unsafe int WindowProc(HWND__ *hWnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 2u)
        {
            PostQuitMessage(0);
            return (0);
        }

        return (DefWindowProcA(hWnd, Msg, wParam, lParam));
    }

    public static unsafe sbyte *AnsiString(string s)
    {
        return ((sbyte*)Marshal.StringToHGlobalAnsi(s));
    }

    public static bool KeyHeld(int key)
    {
        // The high bit (0x8000) is set while the key is down at this moment.
        return ((GetAsyncKeyState(key) & 32768) != 0);
    }

    // A key that goes down: held now and not at the last look (lastHeld), so a key held over frames counts once.
    public static bool KeyDown(int key)
    {
        bool was = lastHeld[key];
        // A key's state is only updated when KeyDown is asked for it. The Enter that leaves the
        // title is still recorded as held, so the next scene's KeyDown('\r') waits for a new
        // press.
        lastHeld[key] = KeyHeld(key);
        return (lastHeld[key] && !was);
    }

    // The current scene's frame; returns the scene it asks for.
    public static unsafe int SceneFrame()
    {
        switch (sceneNumber)
        {
        case 0:
            return (TitleFrame((CTitleScene*)scene));
        case 1:
            return (StoryFrame((CStoryScene*)scene));
        case 2:
            return (StageSelectFrame((CStageSelectScene*)scene));
        case 3:
            return (GameFrame((CGameScene*)scene));
        case 4:
            return (EndingFrame((CEndingScene*)scene));
        case 5:
            // The option scene has no frame of its own. Enter takes it back to the title.
            return (KeyDown('\r') ? BackToTitle() : 5);
        default:
            // Covers scene 6 and any other number.
            return (StageEditFrame((CStageEditScene*)scene));
        }
    }

    // Ends the current scene through its deleting destructor and starts scene k (none when k < 0).
    public static unsafe void ChangeScene(int k)
    {
        switch (sceneNumber)
        {
        case 0:
            DeleteTitleScene((CTitleScene*)scene, 1u);
            break;
        case 1:
            DeleteStoryScene((CStoryScene*)scene, 1u);
            break;
        case 2:
            DeleteStageSelectScene((CStageSelectScene*)scene, 1u);
            break;
        case 3:
            // The point sprites at +16636 go through aih before the scene is deleted.
            aih((CPointSprites*)((byte*)scene + 16636));
            DeleteGameScene((CGameScene*)scene, 1u);
            break;
        case 4:
            DeleteEndingScene((CEndingScene*)scene, 1u);
            break;
        case 5:
            DeleteOptionScene((COptionScene*)scene, 1u);
            break;
        case 6:
            DeleteStageEditScene((CStageEditScene*)scene, 1u);
            break;
        }

        // For k outside 0..6 the scene field keeps the deleted pointer. sceneNumber = k then keeps
        // ChangeScene from deleting it again.
        switch (k)
        {
        case 0:
            scene = NewTitleScene();
            break;
        case 1:
            scene = NewStoryScene();
            break;
        case 2:
            scene = NewStageSelectScene();
            break;
        case 3:
            scene = NewGameScene();
            break;
        case 4:
            scene = NewEndingScene();
            break;
        case 5:
            scene = @new(8u);
            abg((COptionScene*)scene);
            break;
        case 6:
            scene = NewStageEditScene();
            break;
        }

        sceneNumber = k;
    }

    // n textures in a row, each loaded from the placeholder.
    public static unsafe void LoadTextures(CTexture *tex, int n)
    {
        for (int i = 0; i < n; ++i)
        {
            InitTexture(tex + i);
            LoadTexture(tex + i, GetDevice(graphics), texFile);
        }
    }

    /// <summary>
    /// Each sound gets its own buffer from the same file, so they can play at once.
    /// </summary>
    public static unsafe void LoadSounds(CSound *snd, int n)
    {
        for (int i = 0; i < n; ++i)
        {
            InitSound(snd + i);
            LoadSound(snd + i, directSound, soundFile);
        }
    }

    public static unsafe void LoadModels(CXFile *x, int n, sbyte *file)
    {
        for (int i = 0; i < n; ++i)
        {
            InitXFile(x + i);
            LoadMesh(x + i, GetDevice(graphics), file);
        }
    }

    /// <summary>
    /// Stage layout: the matrix part at 0 (drawn from +12), the mesh at +80, and 2 textures from
    /// +120 to +208.
    /// </summary>
    public static unsafe void LoadStage(CStage *self)
    {
        ow((CMatrix*)self);
        LoadModels((CXFile*)((byte*)self + 80), 1, stageModel);
        LoadTextures((CTexture*)((byte*)self + 120), 2);
    }

    // n textures in a row at height y (each scene its own height).
    public static unsafe void DrawTextures(CTexture *tex, int n, float y)
    {
        for (int i = 0; i < n; ++i)
        {
            // x = i * 16, so 7 textures sit at x 0, 16, ..., 96.
            DrawSprite(tex + i, i * 16, y);
        }
    }

    public static unsafe void *NewTitleScene()
    {
        // The 7 textures at +44 end at +352, where the one 8-byte sound fills the scene to 360.
        CTitleScene *self = (CTitleScene*)@new(360u);
        LoadTextures((CTexture*)((byte*)self + 44), 7);
        LoadSounds((CSound*)((byte*)self + 352), 1);
        agt((CSound*)((byte*)self + 352), 0, true);
        return (self);
    }

    public static unsafe int TitleFrame(CTitleScene *self)
    {
        DrawTextures((CTexture*)((byte*)self + 44), 7, 0f);
        if (KeyDown('\r'))
        {
            PlayEnterSound(app);
            return (1);
        }

        // Enter is checked first, so it wins over O and E. Those two act while held, not only on a
        // new press.
        return (KeyHeld('O') ? 5 : KeyHeld('E') ? 6 : 0);
    }

    public static unsafe void *NewStoryScene()
    {
        CStoryScene *self = (CStoryScene*)@new(848u);
        LoadTextures((CTexture*)((byte*)self + 540), 5);
        // Only the first of the 5 sounds starts.
        LoadSounds((CSound*)((byte*)self + 808), 5);
        agt((CSound*)((byte*)self + 808), 0, true);
        return (self);
    }

    public static unsafe int StoryFrame(CStoryScene *self)
    {
        DrawTextures((CTexture*)((byte*)self + 540), 5, 100f);
        return (KeyDown('\r') ? 2 : 1);
    }

    public static unsafe void *NewStageSelectScene()
    {
        CStageSelectScene *self = (CStageSelectScene*)@new(17008u);
        LoadStage((CStage*)((byte*)self + 4));
        // 20 models of 40 bytes run from +5312 up to the texture at +6112. All are drawn with the
        // stage's matrix at +16.
        LoadModels((CXFile*)((byte*)self + 5312), 20, stageModel);
        LoadTextures((CTexture*)((byte*)self + 6112), 1);
        LoadSounds((CSound*)((byte*)self + 17000), 1);
        return (self);
    }

    public static unsafe int StageSelectFrame(CStageSelectScene *self)
    {
        for (int i = 0; i < 20; ++i)
        {
            DrawMesh((CXFile*)((byte*)self + 5312 + i * 40), (D3DXMATRIX*)((byte*)self + 16));
        }

        DrawTextures((CTexture*)((byte*)self + 6112), 1, 200f);
        return (KeyDown('\r') ? 3 : 2);
    }

    public static unsafe void *NewEndingScene()
    {
        CEndingScene *self = (CEndingScene*)@new(160u);
        LoadTextures((CTexture*)((byte*)self + 4), 1);
        LoadTextures((CTexture*)((byte*)self + 92), 1);
        LoadSounds((CSound*)((byte*)self + 152), 1);
        agt((CSound*)((byte*)self + 152), 0, true);
        return (self);
    }

    public static unsafe int EndingFrame(CEndingScene *self)
    {
        su(self);
        // y = 480 minus the int at +136. A value of 0 puts the sprite at 480, 100 puts it at 380.
        DrawSprite((CTexture*)((byte*)self + 4), 0f, 480 - *(int*)((byte*)self + 136));
        DrawSprite((CTexture*)((byte*)self + 92), *(int*)((byte*)self + 140) * 16, 400f);
        return (KeyDown('\r') ? 0 : 4);
    }

    // Stage edit: the path at +28124, its name at +28384, the chip number to delete at +28644,
    // the current layer at +6520.
    public static unsafe void *NewStageEditScene()
    {
        // Layout: the current layer at +6520, the chip layers 0..2 at +6524 (2700 ints, 10800
        // bytes), a copy as loaded at +17324, the 260-byte path at +28124, and 92 textures from
        // +29160 to 33208.
        byte *self = (byte*)@new(33208u);
        byte *ofn = stackalloc byte[88];
        _iobuf *f;
        LoadStage((CStage*)(self + 4));
        LoadModels((CXFile*)(self + 5312), 30, stageModel);
        LoadSounds((CSound*)(self + 6512), 1);
        LoadTextures((CTexture*)(self + 29160), 92);
        *(int*)ofn = 88;
        *(HWND__**)(ofn + 4) = window;
        *(byte**)(ofn + 28) = self + 28124;
        *(int*)(ofn + 32) = 260;
        if (GetOpenFileNameA((tagOFNA*)ofn) != 0)
        {
            // The dialog may change the current directory. Going back to the app's directory at
            // +36 keeps the relative model, texture and stage paths working.
            SetCurrentDirectoryA((sbyte*)((byte*)app + 36));
        }

        f = fopen((sbyte*)(self + 28124), readBinary);
        if (f != null)
        {
            // If the file can't be opened or holds fewer than 2700 ints, the rest of the chips
            // keep what they held.
            fread(self + 6524, 4u, 2700u, f);
            fclose(f);
        }

        memcpy(self + 17324, self + 6524, 10800u);
        strcpy((sbyte*)(self + 28384), acg((CStageEditScene*)self, (sbyte*)(self + 28124)));
        acf((CStageEditScene*)self, (sbyte*)(self + 28384));
        um((CStage*)(self + 4), (int*)(self + 6524));
        return (self);
    }

    public static unsafe int StageEditFrame(CStageEditScene *self)
    {
        byte *s = (byte*)self;
        _iobuf *f;
        // L steps the layer 0, 1, 2 and back to 0. The up and down arrows move the chip number by
        // one per press.
        if (KeyDown('L'))
        {
            *(int*)(s + 6520) = (*(int*)(s + 6520) + 1) % 3;
        }

        *(int*)(s + 28644) += (KeyDown(38) ? 1 : 0) - (KeyDown(40) ? 1 : 0);
        // ach and the stage rebuild run on every frame D is held, not once per press.
        if (KeyHeld('D'))
        {
            ach(self, *(int*)(s + 6520), *(int*)(s + 28644));
            um((CStage*)(s + 4), (int*)(s + 6524));
        }

        DrawMesh((CXFile*)(s + 84), (D3DXMATRIX*)(s + 16));
        DrawTextures((CTexture*)(s + 29160), 2, 300f);
        // Each layer has a row of 30 textures after the first 2. 29248 = 29160 + 2 * 44 and 1320 =
        // 30 * 44, so layer 2's row ends at 33208.
        DrawTextures((CTexture*)(s + 29248 + *(int*)(s + 6520) * 1320), 30, 300f);
        DrawText(GetFont(graphics), (sbyte*)(s + 28384), 0, 0);
        if (!KeyDown('\r'))
        {
            return (6);
        }

        // ace is asked first, so the question only shows when it is true. Type 4 is a Yes/No box
        // and 6 is its Yes. The title follows either way.
        if (ace(self) && MessageBoxA(window, saveQuestion, (sbyte*)(s + 28384), 4u) == 6)
        {
            f = fopen((sbyte*)(s + 28124), writeBinary);
            if (f != null)
            {
                fwrite(s + 6524, 4u, 2700u, f);
                fclose(f);
            }
        }

        return (BackToTitle());
    }

    // Game: members at the offsets ReleaseGameScene releases; the point sprites at +16636.
    public static unsafe void *NewGameScene()
    {
        // Each member ends where the next starts: hero 876 bytes at +4, swords to +9256, stage to
        // +14564, enemies to +15428. The last 4 sounds end at 17236.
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
        // 14 textures start at +15620. Hits, status items and defeats use the ones at +15664,
        // +15708 and +15752 (indices 1, 2, 3).
        LoadTextures((CTexture*)(g + 15620), 14);
        LoadModels((CXFile*)(g + 16236), 1, swordModel);
        // The 9 item models end at +16636, where the point sprites begin. Sword items use the
        // sword model at +16236.
        LoadModels((CXFile*)(g + 16276), 9, itemModel);
        LoadTextures((CTexture*)(g + 16676), 10);
        LoadTextures((CTexture*)(g + 17160), 1);
        LoadSounds((CSound*)(g + 17204), 4);
        LoadStage(st);
        un(st, ef);
        ow((CMatrix*)ch);
        acj((CSkinXFile*)((byte*)ch + 432));
        // The skin mesh is loaded before SetSkinMesh binds the object to it.
        LoadSkinMesh((CSkinXFile*)((byte*)ch + 432), GetDevice(graphics), charaModel);
        ry((CSkinObject*)((byte*)ch + 460));
        SetSkinMesh((CSkinObject*)((byte*)ch + 460), (CSkinXFile*)((byte*)ch + 432));
        LoadSounds((CSound*)((byte*)ch + 492), 24);
        // The box runs from -1, 0, -1 to 1, 3, 1: 2 wide, 3 high, 2 deep.
        SetObjectBox((CObject*)ch, mw(&p, -1f, 0f, -1f), mw(&q, 1f, 3f, 1f));
        vl(ch, en);
        vm(ch, sw);
        AddHp(ch, 1000);
        *(CChara**)sw = ch;
        LoadTextures((CTexture*)((byte*)sw + 8288), 2);
        for (i = 0; i < 5; ++i)
        {
            // The swords link to the next one in a ring, so sword 4 links to sword 0.
            CSword *w = (CSword*)((byte*)sw + 4 + i * 1652);
            afl(w, ch);
            afm(w, (CSword*)((byte*)sw + 4 + (i + 1) % 5 * 1652));
            afn(w, sw);
            afo(w, en);
            wt(sw, i, (CXFile*)(g + 16236), (CTexture*)((byte*)sw + 8288));
        }

        ListInit((EnemyList*)en);
        for (i = 0; i < 30; ++i)
        {
            // 30 skin meshes of 28 bytes start at +12 and end at +852.
            acj((CSkinXFile*)((byte*)en + 12 + i * 28));
            LoadSkinMesh((CSkinXFile*)((byte*)en + 12 + i * 28), GetDevice(graphics), enemyModel);
        }

        xs(en, ch);
        xt(en, ss);
        *(CEfects**)((byte*)en + 856) = ef;
        ListInit((ShotList*)ss);
        uw(ss, ef);
        LoadModels((CXFile*)((byte*)ss + 16), 1, shotModel);
        LoadTextures((CTexture*)((byte*)ss + 56), 2);
        f = fopen(stageFile, readBinary);
        // The game always reads stage/1.stg: 2700 ints in three layers.
        fread(chip, 4u, 2700u, f);
        fclose(f);
        um(st, chip);
        for (i = 0; i < 900; ++i)
        {
            // Chip i is row i / 30, column i % 30, so i = 31 lies at x = 12, z = 12.
            mw(&p, i % 30 * 8 + 4, 0f, i / 30 * 8 + 4);
            *(float*)((byte*)&p + 4) = py(st, p);
            // 465 is row 15, column 15, so the hero starts at x = z = 124, the middle of the
            // field.
            if (i == 465)
            {
                to((CObject*)ch, p);
            }

            if (chip[900 + i] > 0)
            {
                // k numbers the enemies in the order they are found.
                sg(en, chip[900 + i] - 1, k++, p);
            }

            if (chip[1800 + i] == 1)
            {
                // The texture then goes to the list's current thing at +432.
                yg(th, p);
                *(CTexture**)((byte*)ListCurrent((ThingList*)th) + 432) = (CTexture*)(g + 16676);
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

    // A frame of the game: arrows turn and walk the hero (WalkHero), space jumps, Z (read by wa) readies the orbiting swords,
    // X throws the first ready one with a shout (afh) and C calls it back; the hero takes each item
    // within 10 with a pose (vg); when his HP is gone he falls (vi) and the title follows.
    public static unsafe int GameFrame(CGameScene *self)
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
            // Arrow keys 37..40 set the angle: left 270, up 0, right 90, down 180. Of two keys
            // held together, the later one wins.
            if (KeyHeld(37 + i))
            {
                *(int*)((byte*)ch + 724) = (i + 3) % 4 * 90;
                go = true;
            }
        }

        // the boosts run out: each time counts down, and its plus goes back to 0 with it
        if (GetAtkTime(ch) > 0)
        {
            // A time of 1 sets the plus to 0 and the time to 0.
            SetAtkPlus(ch, GetAtkTime(ch) > 1 ? GetAtkPlus(ch) : 0, GetAtkTime(ch) - 1);
        }

        if (GetDefTime(ch) > 0)
        {
            SetDefPlus(ch, GetDefTime(ch) > 1 ? GetDefPlus(ch) : 0, GetDefTime(ch) - 1);
        }

        if (GetSpdTime(ch) > 0)
        {
            SetSpdPlus(ch, GetSpdTime(ch) > 1 ? GetSpdPlus(ch) : 0f, GetSpdTime(ch) - 1);
        }

        if (KeyHeld(' '))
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

        if (KeyHeld('X'))
        {
            afz(sw);
            afh(ch);
        }

        if (KeyHeld('C'))
        {
            aga(sw);
        }

        pz(st);
        nu(ch);
        if (go)
        {
            WalkHero(ch, st);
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

        // The camera follows p, the hero's position after this frame's move.
        PlaceCamera(st, &p, &bill);
        sh(en, false);
        ListBegin((EnemyList*)en);
        while (ListCurrent((EnemyList*)en) != null)
        {
            xr(en, py(st, *no(en, &q)));
            si(en, false);
            for (i = 0; i < 5; ++i)
            {
                if (xb(sw, i) && BoxesHit(ww(sw, &a, i), xu(en, &b)))
                {
                    xp(en, DamageCalculation(wy(sw, i) + GetAtkPlus(ch), GetDef(en)));
                    xo(en, *ov(D3DXVec3Normalize(&q, my(no(en, &q), &q, &p)), 0.5f));
                    pe(ef, (CTexture*)(g + 15664), 1, 1, 1, 1, 1, 1, *no(en, &q), 0);
                    ug(ef, 255, 5);
                }
            }

            for (i = 0; i < 2; ++i)
            {
                if (xy(en, i) && BoxesHit(xv(en, &a, i), ts((CObject*)ch, &b)))
                {
                    AddHp(ch, -DamageCalculation(GetAtk(en), GetDef(ch) + GetDefPlus(ch)));
                    vf(ch);
                }
            }

            // After xq the loop goes on from the current entry without ListNext. An enemy that
            // stays is passed with ListNext.
            if (ya(en))
            {
                aie(ps, (CTexture*)(g + 15752), *no(en, &q), p, 1f, 0.5f);
                PlayDefeatSound(app);
                xq(en);
            }
            else
            {
                ListNext((EnemyList*)en);
            }
        }

        pm(ss, st);
        ListBegin((ShotList*)ss);
        while (ListCurrent((ShotList*)ss) != null)
        {
            pn(ss);
            if (BoxesHit(uy(ss, &a), ts((CObject*)ch, &b)))
            {
                AddHp(ch, -DamageCalculation(ux(ss), GetDef(ch) + GetDefPlus(ch)));
                ph(ss);
            }

            ListNext((ShotList*)ss);
        }

        aig(ps);
        aif(ps);
        if (ListCurrent((EfectList*)ef) != null)
        {
            if (om(ListCurrent((EfectList*)ef)))
            {
                op(ListCurrent((EfectList*)ef));
            }

            ub(ef);
        }

        ListBegin((ItemList*)it);
        while (ListCurrent((ItemList*)it) != null)
        {
            yv(it, bill);
            // Items within 10 of the hero are taken. A number n > 0 upgrades sword n - 1, and 0
            // gives the boosts for GetTime frames.
            if (D3DXVec3Length(my(zf(it, &q), &q, &p)) < 10f)
            {
                if (GetNum(it) > 0)
                {
                    wu(sw, GetNum(it) - 1, GetAtk(it));
                }
                else
                {
                    AddHp(ch, GetHp(it));
                    SetAtkPlus(ch, GetAtk(it), GetTime(it));
                    SetDefPlus(ch, GetDef(it), GetTime(it));
                    SetSpdPlus(ch, GetSpd(it), GetTime(it));
                }

                yx(it);
                vg(ch);
                PlayItemSound(app);
            }
            else
            {
                ListNext((ItemList*)it);
            }
        }

        yh((CThings*)(g + 15608), bill);
        for (i = 0; i < 5; ++i)
        {
            // Each sword's mesh pointer is at +432 and its matrix at +12.
            DrawMesh(*(CXFile**)((byte*)sw + 436 + i * 1652), (D3DXMATRIX*)((byte*)sw + 16 + i * 1652));
        }

        DrawMesh((CXFile*)((byte*)st + 80), (D3DXMATRIX*)((byte*)st + 12));
        // HP is checked before the enemies, so dying as the last enemy goes still leads to the
        // title.
        if (GetHp(ch) <= 0)
        {
            vi(ch);
            return (0);
        }

        // A true ye keeps the game going, a false one goes to the ending.
        return (ye(en) ? 3 : 4);
    }

    // A step along the hero's angle (x by its sine, z by its cosine), 0.5 plus the speed boost; none that
    // would leave the field (0..240) or end on a wall chip.
    public static unsafe void WalkHero(CChara *ch, CStage *st)
    {
        D3DXVECTOR3 p;
        double a = tr((CObject*)ch) * Math.PI / 180;
        // Angle 0 walks +z and 90 walks +x. At 90 degrees with v = 0.5, x grows by 0.5.
        float v = 0.5f + GetSpdPlus(ch);
        float x = *(float*)ne((CObject*)ch, &p) + (float)Math.Sin(a) * v;
        float z = *(float*)((byte*)&p + 8) + (float)Math.Cos(a) * v;
        // The bounds are tested before the cast, since (int) truncates -0.5 / 8 to 0 and would
        // test chip 0. The limit 240 is 30 chips of 8.
        if (x >= 0f && x < 240f && z >= 0f && z < 240f && !up(st, (int)(z / 8f), (int)(x / 8f)))
        {
            to((CObject*)ch, *mw(&p, x, *(float*)((byte*)&p + 4), z));
        }
    }

    // The camera behind the hero, turned by the stage's angle (A, S); bill turns a quad to face it.
    public static unsafe void PlaceCamera(CStage *st, D3DXVECTOR3 *at, D3DXMATRIX *bill)
    {
        D3DXVECTOR3 eye;
        D3DXVECTOR3 up;
        // The view matrix is kept at graphics +80 and handed to the device below.
        float *v = (float*)((byte*)graphics + 80);
        double r = uo(st) * Math.PI / 180;
        // The eye sits 40 back along the angle and 30 up. At angle 0 it is at + (0, 30, -40).
        mw(&eye, *(float*)at - (float)Math.Sin(r) * 40f, *(float*)((byte*)at + 4) + 30f, *(float*)((byte*)at + 8) - (float)Math.Cos(r) * 40f);
        mw(&up, 0f, 1f, 0f);
        D3DXMatrixLookAtLH((D3DXMATRIX*)v, &eye, at, &up);
        ((delegate* unmanaged[Cdecl]<void*, int, D3DXMATRIX*, int>)com(GetDevice(graphics), 44))(GetDevice(graphics), 2, (D3DXMATRIX*)v);
        // bill is the transpose of the view's 3x3 rotation with no translation. For a rotation the
        // transpose is its inverse, so a quad under bill turns back to face the camera.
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
