/*
 * These tests drive the game-object routines in Module on raw memory: each fixture is a block from
 * Module.@new sized to its struct, and fields are written and read at fixed byte offsets. The
 * helpers build vectors, read fields by offset, round floats for exact comparison, and make
 * stages, box-only models, shot lists, skinned meshes and placed boxes. Most tests step a routine
 * once per call in a loop, as a frame loop would, counting calls until it reports done, then
 * assert on the state read back. Skin shares one device through Module.dev, so the first test that
 * loads a mesh creates it and later ones reuse it.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

[TestFixture]
public unsafe class ObjectsTests
{
    /// <summary>
    /// Builds a vector by filling a local through mw, so tests can pass positions by value.
    /// </summary>
    static D3DXVECTOR3 V(float x, float y, float z) { D3DXVECTOR3 v; Module.mw(&v, x, y, z); return v; }

    static float F(void *p, int off) { return *(float*)((byte*)p + off); }
    static int I(void *p, int off) { return *(int*)((byte*)p + off); }
    static void *P(void *p, int off) { return *(void**)((byte*)p + off); }

    /// <summary>
    /// Rounds each element to three decimals in place and returns the same array, so both sides of
    /// AreEqual match despite float noise: 100.92743 becomes 100.927.
    /// </summary>
    static float[] R(params float[] a) { for (int i = 0; i < a.Length; ++i) a[i] = (float)Math.Round(a[i], 3); return a; }

    /// <summary>
    /// um builds the stage from the chip array; callers pass a 2700-int buffer, and
    /// StageGroundWallsHoles fills its first 900 entries, a 30 by 30 grid.
    /// </summary>
    static CStage *Stage(int *chip) { var st = (CStage*)Module.@new(5308); Module.um(st, chip); return st; }

    /// <summary>
    /// Only the bounding box is set, min corner at offset 16 and max at 28, each axis running from
    /// -h to h; the model is used for its box alone.
    /// </summary>
    static CXFile *Model(float h)
    {
        var x = (CXFile*)Module.@new(40);
        Module.mw((D3DXVECTOR3*)((byte*)x + 16), -h, -h, -h);
        Module.mw((D3DXVECTOR3*)((byte*)x + 28), h, h, h);
        return (x);
    }

    /// <summary>
    /// The shot list gets a copy of a half-unit model at offset 16, so every shot in it has a box
    /// from -0.5 to 0.5.
    /// </summary>
    static CShots *Shots() { var ss = Module.ListInit((ShotList*)Module.@new(144)); *(CXFile*)((byte*)ss + 16) = *Model(0.5f); return (CShots*)ss; }

    static void Skin(CSkinXFile *s, string file)
    {
        // The graphics object and device are made only when Module.dev is still null, so later
        // calls load into the same device.
        if (Module.dev == null) Module.CreateDevice(Module.InitDirectGraphics((CDirectGraphics*)Module.@new(208)), null);
        // The path gets a trailing NUL and is pinned by fixed while LoadSkinMesh reads it; acj
        // prepares the skin file before the load.
        fixed (byte *f = System.Text.Encoding.ASCII.GetBytes("../data/model/" + file + "\0")) Assert.IsTrue(Module.LoadSkinMesh(Module.acj(s), Module.dev, (sbyte*)f));
    }

    // a unit-half box turned about X, Y at pos, placed by ahw
    static BBOX *Box(int ax, int ay, D3DXVECTOR3 pos, BBOX *b)
    {
        var o = (CObject*)Module.@new(432);
        D3DXVECTOR3 min = V(-1, -1, -1), max = V(1, 1, 1);
        Module.SetObjectBox(o, &min, &max);
        // The object begins with its CMatrix, so this cast works on the object's own transform;
        // its matrix at offset 12 is then handed to ahw to place the box at offset 108.
        var m = (CMatrix*)o;
        Module.ahf(m);
        Module.ahl(m, ax);
        Module.ahj(m, ay);
        Module.ahg(m, pos);
        Module.ahq(m);
        Module.ahw((COBB*)((byte*)o + 108), *(D3DXMATRIX*)((byte*)o + 12));
        return (Module.ts(o, b));
    }

    // um: chip row i is i high; ground on the chip's two triangles; a wall chip (28) is
    // flagged and raises its corner, a hole chip (29) sinks its corner to 0
    [Test]
    public void StageGroundWallsHoles()
    {
        // Row i of the 30-wide grid holds height i, so chip[r * 30 + c] is row r, column c.
        int *chip = stackalloc int[2700];
        for (int i = 0; i < 900; ++i) chip[i] = i / 30;
        chip[3 * 30 + 4] = 28;
        chip[10 * 30 + 10] = 29;
        var st = Stage(chip);
        // Only the chip set to 28 is flagged; its neighbour in the same row and the hole chip are
        // not.
        Assert.AreEqual(new[] { true, false, false }, new[] { Module.up(st, 3, 4), Module.up(st, 3, 5), Module.up(st, 10, 10) });
        // World x picks the column and z the row, eight units a chip: (32, 24) lands in column 4,
        // row 3, the wall, and (80, 80) in the hole at row 10, column 10.
        Assert.AreEqual(R(5.375f, 5.875f, 28, 0, 2.5f), R(Module.py(st, V(41, 0, 43)), Module.py(st, V(47, 0, 47)), Module.py(st, V(32, 0, 24)), Module.py(st, V(80, 0, 80)), Module.py(st, V(82, 0, 80))));
    }

    // the hero turns 20 degrees a frame, jumps and lands, HP capped at 1000, a hit changes the animation;
    // vd faces and places it and its box
    [Test]
    public void HeroTurnsJumpsAndIsPlaced()
    {
        var ch = (CChara*)Module.@new(876);
        // The skin file lives inside the hero at offset 432 and its skin object at 460, just past
        // the file's 28 bytes.
        Skin((CSkinXFile*)((byte*)ch + 432), "chara.x");
        Module.SetSkinMesh(Module.ry((CSkinObject*)((byte*)ch + 460)), (CSkinXFile*)((byte*)ch + 432));
        *(int*)((byte*)ch + 724) = 90;
        // f counts the calls nu makes before it reports the turn finished; g starts at 1 so the
        // landing call is counted with the jump.
        int f = 0, g = 1;
        while (!Module.nu(ch)) ++f;
        Module.nv(ch);
        Module.nx(ch);
        for (; !Module.nd((CObject*)ch); ++g) { }
        Assert.AreEqual(new[] { 5, 15 }, new[] { f, g });
        // AddHp of 1200 is capped at 1000, and vf sets the animation index at offset 796 to 14.
        Module.AddHp(ch, 1200);
        Module.vf(ch);
        Assert.AreEqual(new[] { 1000, 14 }, new[] { Module.GetHp(ch), *(int*)((byte*)ch + 796) });
        Module.to((CObject*)ch, V(10, 2, 20));
        D3DXVECTOR3 min = V(-1, 0, -1), max = V(1, 2, 3);
        Module.SetObjectBox((CObject*)ch, &min, &max);
        Module.vd(ch, false);
        BBOX b;
        float *c = (float*)Module.ts((CObject*)ch, &b);
        // Facing 90 degrees turns the box's local centre (0, 1, 1) into (1, 1, 0); added to (10,
        // 2, 20) that gives (11, 3, 20), with half lengths (1, 1, 2) from the 2 by 2 by 4 box.
        Assert.AreEqual(R(11, 3, 20, 0, 0, -1, 1, 1, 2), R(c[0], c[1], c[2], c[28], c[29], c[30], c[37], c[38], c[39]));
    }

    // swords on a ring 3 from the hero; the ready one is thrown the way the hero faces,
    // flies 100 frames, comes back and swings upright the shorter way
    [Test]
    public void SwordsOrbitThrowAndReturn()
    {
        var ch = (CChara*)Module.@new(876);
        var sw = (CSwords*)Module.@new(8376);
        // The swords block holds the hero pointer at offset 0, then five swords of 1652 bytes each
        // from offset 4.
        var s0 = (CSword*)((byte*)sw + 4);
        *(CChara**)sw = ch;
        Module.to((CObject*)ch, V(100, 0, 100));
        for (int i = 0; i < 5; ++i)
        {
            var s = (CSword*)((byte*)s0 + i * 1652);
            Module.afl(s, ch);
            Module.afn(s, sw);
            Module.wt(sw, i, Model(0.5f), null);
        }

        Module.agc(sw);
        D3DXVECTOR3 p;
        Module.wv(sw, &p, 1);
        // Sword 0 sits 3 from the hero along x; sword 1 sits 72 degrees further round, a fifth of
        // the ring: 3 × cos 72 ≈ 0.927 and 3 × sin 72 ≈ 2.853.
        Assert.AreEqual(R(103, 1.5f, 100, 100.927f, 1.5f, 102.853f), R(F(s0, 76), F(s0, 80), F(s0, 84), F(&p, 0), F(&p, 4), F(&p, 8)));
        Module.aeu(s0);
        Module.afz(sw);
        float far = 0;
        int f;
        // agb stays true while the thrown sword is out; the furthest z it reaches is tracked, and
        // fewer than 250 frames must cover the flight out and back.
        for (f = 0; Module.agb(sw); ++f)
        {
            Module.agc(sw);
            Module.afx(sw);
            far = Math.Max(far, F(s0, 84));
        }

        // The hero faces +z from z = 100, so a throw reaching 200 has flown 100 units.
        Assert.AreEqual(200f, far, 1e-3);
        Assert.Less(f, 250);
        // Nine more frames let the returned sword finish swinging, after which its ints at offsets
        // 480, 484 and 488 read 270, 0 and 0.
        for (f = 0; f < 9; ++f) Module.agc(sw);
        Assert.AreEqual(new[] { 270, 0, 0 }, new[] { I(s0, 480), I(s0, 484), I(s0, 488) });
    }

    // an enemy walks up to the hero, opens its blow window, fires from its hand, reels
    // after damage while knocked back, is removed once dead
    [Test]
    public void EnemyLivesAndDies()
    {
        var en = (CEnemys*)Module.@new(864);
        var ch = (CObject*)Module.@new(876);
        var ss = Shots();
        Skin((CSkinXFile*)((byte*)en + 12), "enemy.x");
        Module.xs(en, (CChara*)ch);
        Module.xt(en, ss);
        Module.to(ch, V(100, 0, 100));
        // The enemy with id 7 starts 10 units in z from the hero, far enough that it must walk
        // before it can strike.
        Module.sg(en, 0, 7, V(100, 0, 110));
        bool blow = false;
        // Each frame runs sh, rewinds the list cursor and runs si; blow records whether xy opened
        // the blow window on any frame.
        for (int f = 0; f < 160; ++f)
        {
            Module.sh(en, false);
            Module.ListBegin((EnemyList*)en);
            Module.si(en, false);
            blow |= Module.xy(en, 0);
        }

        D3DXVECTOR3 p;
        Assert.AreEqual(new object[] { true, 1 }, new object[] { blow, Module.ListCount((ShotList*)ss) });
        // After 160 frames the enemy has closed from 10 units to about 3 from the hero and has
        // fired one shot.
        Assert.AreEqual(3f, Module.nn(en, V(100, 0, 100)), 0.06);
        Assert.That(F(Module.yc(en, &p), 4), Is.InRange(1f, 2f));
        Module.xp(en, 30);
        Module.xo(en, V(0, 0, 5));
        for (int f = 0; f < 45; ++f) Module.sh(en, false);
        Module.ListBegin((EnemyList*)en);
        Assert.AreEqual(new object[] { true, 70, false }, new object[] { Module.xz(en), Module.GetHp(Module.ListCurrent((EnemyList*)en)), Module.ya(en) });
        // The knockback of 5 along z pushed the enemy from about 3 to about 8 from the hero, while
        // HP fell from 100 to 70.
        Assert.AreEqual(8f, Module.nn(en, V(100, 0, 100)), 0.06);
        Module.xp(en, 70);
        bool dead = Module.ya(en);
        // A second hit of 70 empties HP, so ya reports death and xq removes the enemy; nm then
        // finds no id 7.
        Module.xq(en);
        Assert.AreEqual(new[] { true, false }, new[] { dead, Module.nm(en, 7) });
        Module.sj(en);
    }

    // pk: shots end in the ground, at the edge, after 500 frames; each of four edges ends one
    [Test]
    public void ShotsFlyAndEnd()
    {
        int *chip = stackalloc int[2700];
        var st = Stage(chip);
        var ss = Shots();
        // All three shots start at (120, 5, 120): one flies level toward the z = 240 edge, one
        // heads into the ground, one climbs.
        Module.pl(ss, 0, V(120, 5, 120), V(120, 5, 240), 0, 30, 1f);
        Module.pl(ss, 0, V(120, 5, 120), V(120, 0, 120), 0, 30, 1f);
        Module.pl(ss, 0, V(120, 5, 120), V(120, 9, 120), 0, 30, 1f);
        var ends = new List<int>();
        for (int f = 1; f <= 501; ++f)
        {
            Module.pm(ss, st);
            while (ends.Count < 3 - Module.ListCount((ShotList*)ss)) ends.Add(f);
        }

        // The ground shot ends within a few frames, the level one near 120 frames at the edge, and
        // the climbing one only at the 500-frame limit.
        Assert.That(ends[0] < 7 && ends[1] >= 100 && ends[1] <= 121 && ends[2] == 501, string.Join(",", ends));
        var sh = (CShot*)Module.@new(564);
        // Each group of four is x, z and a step in x and z, placing a shot just inside one of the
        // four edges of the 240-unit stage.
        float[] at = { 0.75f, 100, -0.1f, 0, 239.25f, 100, 0.1f, 0, 100, 0.55f, 0, -0.1f, 100, 239.25f, 0, 0.1f };
        for (int i = 0; i < 16; i += 4)
        {
            Module.to((CObject*)sh, V(at[i], 5, at[i + 1]));
            // With the step negated the shot moves inward and pk keeps it; doubled the other way
            // it moves outward and pk ends it.
            Module.mw((D3DXVECTOR3*)((byte*)sh + 548), -at[i + 2], 0, -at[i + 3]);
            Assert.IsFalse(Module.pk(sh, st));
            Module.mw((D3DXVECTOR3*)((byte*)sh + 548), 2 * at[i + 2], 0, 2 * at[i + 3]);
            Assert.IsTrue(Module.pk(sh, st));
        }
    }

    // an effect waits, then fades; a sword item taken, the status item left; things counted
    // and cleared; a point sprite leaves the list at its end
    [Test]
    public void EffectsItemsThingsPointSprites()
    {
        var ef = Module.acr((CEfects*)Module.@new(12));
        Module.pe(ef, null, 64, 64, 32, 32, 2, 2, V(1, 2, 3), 7);
        var e = Module.ListCurrent((EfectList*)ef);
        int f = 1;
        // f counts om calls while the effect waits, then op calls while the fade set by ug runs,
        // seven in all; afterwards the int at offset 116 reads 0.
        for (; !Module.om(e); ++f) { }
        Module.ug(ef, 255, 100);
        for (; !Module.op(e); ++f) { }
        Assert.AreEqual(new[] { 7, 0 }, new[] { f, I(e, 116) });
        Module.ud(ef);
        var it = Module.acs((CItems*)Module.@new(24));
        Module.yu(it, (CTexture*)null, V(1, 0, 1), 100, 10, 10, 0.1f, 300, 0);
        Module.yu(it, Model(1), V(2, 0, 2), 50, 1);
        Module.yx(it);
        Module.ListBegin((ItemList*)it);
        D3DXVECTOR3 p;
        // After yx takes the sword item, the remaining item reports 0 from GetNum and sits at x =
        // 1, the status item's position.
        Assert.AreEqual(new[] { 0f, 1f }, new[] { Module.GetNum(it), F(Module.zf(it, &p), 0) });
        Module.yw(it);
        var th = Module.acu((CThings*)Module.@new(12));
        for (f = 0; f < 3; ++f) Module.yg(th, V(f, 0, 0));
        int c = Module.yl(th);
        Module.yj(th);
        Assert.AreEqual(new[] { 3, 0 }, new[] { c, Module.yl(th) });
        var ps = Module.act((CPointSprites*)Module.@new(12));
        Module.aie(ps, null, V(0, 0, 0), V(0, 0, 2), 1, 0.5f);
        // aig steps the sprites until the list head at offset 0 is null; travelling from z = 0 to
        // z = 2 takes four steps, so f ends at 5.
        for (f = 1; P(ps, 0) != null; ++f) Module.aig(ps);
        Assert.AreEqual(5, f);
    }

    // CompareLength: placed boxes meet or not, also where only a crossed axis (Z, edges 2.83
    // apart) parts them; the damage formula and its floor (RAND(0, 1) is always 0)
    [Test]
    public void HitsAndDamage()
    {
        BBOX a, b;
        // The boxes reach 1 from centre; turned 30 degrees, b reaches cos 30 + sin 30 ≈ 1.366
        // toward a, so 1 + 1.366 is more than the 2.3 gap and they meet.
        Assert.IsTrue(Module.BoxesHit(Box(0, 0, V(0, 0, 0), &a), Box(0, 30, V(2.3f, 1, 0), &b)));
        // Unturned, the two boxes reach only 2 between centres, short of 2.1, so they miss.
        Assert.IsFalse(Module.BoxesHit(&a, Box(0, 0, V(2.1f, 0, 0), &b)));
        Box(45, 0, V(0, 0, 0), &a);
        // With a turned about X and b about Y, only the test on an axis crossing their edges parts
        // them: at 2.7 they meet, at 3 they do not.
        Assert.IsTrue(Module.BoxesHit(&a, Box(0, 45, V(0, 0, 2.7f), &b)));
        Assert.IsFalse(Module.BoxesHit(&a, Box(0, 45, V(0, 0, 3f), &b)));
        // Swapping the arguments must give the same miss.
        Assert.IsFalse(Module.BoxesHit(&b, &a));
        Assert.AreEqual(15, Module.DamageCalculation(40, 20));
        // Twenty tries show the floor holds whatever the random term gives.
        for (int i = 0; i < 20; ++i) Assert.AreEqual(0, Module.DamageCalculation(2, 40));
    }

    // nu turns the shorter way, across 0; aff picks the shorter way, afg steps it and wraps
    [Test]
    public void TurnsTakeTheShorterWay()
    {
        var ch = (CChara*)Module.@new(876);
        *(int*)((byte*)ch + 88) = 10;
        *(int*)((byte*)ch + 724) = 350;
        Module.nu(ch);
        var sw = (CSword*)Module.@new(1652);
        *(float*)((byte*)sw + 1644) = 10f;
        int t = 2, t2 = 2, roll = 10;
        int plus = Module.aff(sw, roll, 270, &t);
        Module.afg(sw, &plus, &roll, t);
        Module.afg(sw, &plus, &roll, t);
        // The hero's heading crosses 0 from 10 to 350; from 10 toward 270 the shorter way runs
        // down, so t is 0 and two steps wrap 10 to 0 to 350, while 250 toward 270 gives t = 1.
        Assert.AreEqual(new[] { 350, 0, 80, 350, 20, 1 }, new[] { Module.tr((CObject*)ch), t, plus, roll, Module.aff(sw, 250, 270, &t2), t2 });
    }

    // removal at head, middle and tail by aig (ListRemove, else ListNext) and pm (ph, then ListNext); tail kept right
    [Test]
    public void ListRemoval()
    {
        int *chip = stackalloc int[2700];
        var st = Stage(chip);
        for (int k = 1; k <= 3; ++k)
        {
            var ps = Module.act((CPointSprites*)Module.@new(12));
            var ss = Shots();
            for (int x = 1; x <= 3; ++x)
            {
                // For entry k the sprite's end equals its start, and the shot starts at x = 0.8
                // heading for x = -9, so only that entry leaves the list after one step.
                Module.aie(ps, null, V(x, 0, 0), V(x, 0, x == k ? 0 : 9), 1, 1);
                Module.pl(ss, 0, V(x == k ? 0.8f : x, 5, 120), V(x == k ? -9 : x, 5, 121), 0, 1, 1);
            }

            Module.aig(ps);
            Module.pm(ss, st);
            // Adding one more entry after the removal shows whether the tail still points at the
            // last remaining node; a stale tail would drop or misplace the 7.
            Module.aie(ps, null, V(7, 0, 0), V(7, 0, 9), 1, 1);
            Module.pl(ss, 0, V(7, 5, 120), V(7, 5, 121), 0, 1, 1);
            var got = new List<float>();
            // Sprites link through the pointer at offset 124 and shots through 560; both keep
            // their x position at offset 76.
            for (var p = P(ps, 0); p != null; p = P(p, 124)) got.Add(F(p, 76));
            for (var p = P(ss, 0); p != null; p = P(p, 560)) got.Add((float)Math.Round(F(p, 76)));
            var want = new List<float> { 1, 2, 3, 7 };
            want.Remove(k);
            // The expected list is the same sequence twice, sprites then shots: for k = 3 that is
            // 1, 2, 7, 1, 2, 7.
            want.AddRange(want);
            Assert.AreEqual(want, got);
        }
    }
}
