using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using NUnit.Framework;

[TestFixture]
public unsafe class StartTests
{
    static string[] walk;
    static string[] hill;
    static int walkExit;
    static string walkStage = Path.Combine(Path.GetTempPath(), "walk.stg");

    // The program under this same 32-bit Mono, cwd ../data (or dir); its stdout lines, with draws and plays printed.
    static int Run(string keys, out string[] lines, string dir = "../data")
    {
        // /proc/self/exe starts the running runtime again, this time with Program.exe.
        var si = new ProcessStartInfo("/proc/self/exe", Path.GetFullPath("Program.exe"))
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        si.EnvironmentVariables["HOST_KEYS"] = keys;
        si.EnvironmentVariables["HOST_OPEN"] = walkStage;
        si.EnvironmentVariables["HOST_DRAW"] = "1";
        si.EnvironmentVariables["HOST_SOUND"] = "1";
        using (var p = Process.Start(si))
        {
            // All of the output is read before waiting, so a full pipe can't block the child.
            lines = p.StandardOutput.ReadToEnd().Split('\n');
            p.WaitForExit();
            return (p.ExitCode);
        }
    }

    // data/keys/walk.txt, run once for the tests that read it; the stage edit opens a copy of stage/1.stg.
    static string[] Walk()
    {
        // The walk runs once per test process, and walkExit is kept along with it.
        if (walk == null)
        {
            // The stage is copied over each time, so the edit always starts from the shipped
            // stage.
            File.Copy("../data/stage/1.stg", walkStage, true);
            walkExit = Run("keys/walk.txt", out walk);
        }

        return (walk);
    }

    // A game on a stage of its own (cwd a copy of data/'s art): west of the hero's start (124, 124) a status
    // item at x 108, a hill (6) at x 64 and a wall chip at x 24..32; type-0 enemies at x 204 (beside a wall
    // chip) and at z 204, a boss and a sword item (first in the item list) far off. Keys: to the game, west
    // 170 frames, east 200, south 6, east 5, ready and throw a sword (it hits the enemy at x 204), 60 more.
    // Its frames start at the hero's draw.
    static string[][] Hill()
    {
        if (hill == null)
        {
            var d = Path.Combine(Path.GetTempPath(), "hill");
            Directory.CreateDirectory(d + "/stage");
            Directory.CreateDirectory(d + "/model");
            foreach (var f in Directory.GetFiles("../data/model").Append("../data/tex.bmp").Append("../data/se.wav"))
            {
                // Substring(7) drops "../data" and keeps paths like "/model/chara.x" below d.
                File.Copy(f, d + f.Substring(7), true);
            }

            // The index is layer * 900 + row * 30 + col. Chips are 8 wide, so row 15 is z
            // 120..128, with the hero at 124, and col 3 is x 24..32.
            var c = new int[2700];
            c[15 * 30 + 3] = c[15 * 30 + 26] = 28;
            c[15 * 30 + 8] = 6;
            c[1800 + 15 * 30 + 13] = 2;
            c[1800 + 2 * 30 + 2] = 3;
            c[900 + 15 * 30 + 25] = c[900 + 25 * 30 + 15] = 1;
            c[900 + 2 * 30 + 27] = 21;
            var b = new byte[10800];
            // The 2700 ints become 10800 bytes, 4 bytes each.
            System.Buffer.BlockCopy(c, 0, b, 0, 10800);
            File.WriteAllBytes(d + "/stage/1.stg", b);
            File.WriteAllText(d + "/keys.txt", "RET\n\nRET\n\nRET\nLEFT *170\nRIGHT *200\nDOWN *6\nRIGHT *5\nZ\nX\n*60\n");
            Assert.AreEqual(0, Run(d + "/keys.txt", out hill, d));
        }

        // The output is split just before each hero draw, and Skip(1) drops everything before the
        // first game frame.
        return (Regex.Split(string.Join("\n", hill), "(?=draw mesh model/chara.x)").Skip(1).Select(f => f.Split('\n')).ToArray());
    }

    // x, y, z of a frame's lines that contain what
    static float[][] At(string[] frame, string what)
    {
        // The 7th to 9th words hold the coordinates; the invariant culture keeps '.' as the
        // decimal mark.
        return (frame.Where(l => l.Contains(what)).Select(l => l.Split(' ').Skip(6).Take(3).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray()).ToArray());
    }

    static int[] Chips(string file)
    {
        var b = File.ReadAllBytes(file);
        return (Enumerable.Range(0, 2700).Select(i => System.BitConverter.ToInt32(b, i * 4)).ToArray());
    }

    // the key file ends at once, so the window closes on the first frame: the title is drawn once,
    // WM_CLOSE, WM_QUIT, everything is released and Main returns 0.
    [Test]
    public void StartsAndQuits()
    {
        Assert.AreEqual(0, Run("/dev/null", out var lines));
        // One title frame draws 7 sprites.
        Assert.AreEqual(7, lines.Count(l => l.StartsWith("draw sprite")));
    }

    // each scene draws at its own height (title 0, story 100, select 200, edit 300, ending 400), the
    // game draws the hero, a scene with music starts it (+), the edit's box asks (B): the walk goes
    // title, option (the title anew), stage edit, title, story, select, game, ending, title and quits.
    // RET held for 5 frames moves from the title to the story only.
    [Test]
    public void WalkVisitsEveryScene()
    {
        var seq = "";
        foreach (var l in Walk())
        {
            // The last word is the draw height, which names the scene.
            int row = System.Array.IndexOf(new[] { "0", "100", "200", "300", "400" }, l.Split(' ').Last());
            var c = l.StartsWith("sound: play") && l.EndsWith("loop") ? "+"
                : l.StartsWith("draw sprite") && row >= 0 ? "TSPEN".Substring(row, 1)
                : l.Contains("chara.x") ? "G" : l.StartsWith("MessageBoxA") ? "B" : "";
            // Repeated letters are collapsed, so each scene run counts once.
            if (!seq.EndsWith(c))
            {
                seq += c;
            }
        }

        Assert.AreEqual(0, walkExit);
        Assert.AreEqual("+T+TEB+T+SPG+N+T", seq);
        var held = Path.Combine(Path.GetTempPath(), "held.txt");
        File.WriteAllText(held, "RET *5\n*3\n");
        Run(held, out var lines);
        Assert.AreEqual(new[] { "0", "100" }, lines.Where(l => l.StartsWith("draw sprite")).Select(l => l.Split(' ').Last()).Distinct());
    }

    // in the walk's stage edit, UP (held 3 frames, counted once), UP, D deletes chip number 2 from
    // layer 0 only; ace finds the change, the box shows the file's name without its extension, YES writes the file.
    [Test]
    public void StageEditDeletesAndSaves()
    {
        Assert.Contains("MessageBoxA: walk: Save the stage?", Walk());
        var was = Chips("../data/stage/1.stg");
        var now = Chips(walkStage);
        for (int i = 0; i < 2700; ++i)
        {
            // Only layer 0 (i < 900) loses its 2s.
            Assert.AreEqual(i < 900 && was[i] == 2 ? 0 : was[i], now[i]);
        }

        Assert.AreNotEqual(was, now);
    }

    // su each frame: the roll (at 480 - frames) rises a line a frame, the animation steps every
    // 10 frames and wraps after 4 steps.
    [Test]
    public void EndingScrollsAndAnimates()
    {
        var l = Walk().ToList();
        // Roll y 470 is 10 frames in. The animation step before it is still 0 at x 0, and after it
        // is step 1 at x 16.
        int i = l.IndexOf("draw sprite tex.bmp at 0 470");
        Assert.AreEqual("draw sprite tex.bmp at 0 400", l[i - 1]);
        Assert.AreEqual("draw sprite tex.bmp at 16 400", l[i + 1]);
        // At 441, which is 39 frames in, the step is 3 (x 48); at 440, 40 frames in, it wraps to x
        // 0.
        Assert.AreEqual("draw sprite tex.bmp at 48 400", l[l.IndexOf("draw sprite tex.bmp at 0 441") + 1]);
        Assert.AreEqual("draw sprite tex.bmp at 0 400", l[l.IndexOf("draw sprite tex.bmp at 0 440") + 1]);
    }

    // the arrows walk the hero 0.5 a frame, over the hill, but not onto the wall chip; the status item's
    // (second in the list) speed (0.1) runs its 300 frames from the frame it is taken, then the step is 0.5 again.
    [Test]
    public void HeroWalksAndHisBoostRunsOut()
    {
        var h = Hill().Select(f => At(f, "chara.x")[0]).ToArray();
        var step = Enumerable.Range(1, h.Length - 1).Select(i => System.Math.Round(System.Math.Sqrt(System.Math.Pow(h[i][0] - h[i - 1][0], 2) + System.Math.Pow(h[i][2] - h[i - 1][2], 2)), 2)).ToList();
        // 0.6 is 0.5 plus the boost of 0.1; i and j bound the boosted steps.
        int i = step.IndexOf(0.6), j = step.LastIndexOf(0.6);
        Assert.AreEqual(new[] { 0.5, 0.5, 299 }, new[] { step[i - 1], step[j + 1], j - i + 1 });
        // The wall chip covers x 24..32, so the hero stops at its east face.
        Assert.That(h.Min(p => p[0]), Is.InRange(32f, 32.6f));
        Assert.Greater(h.Max(p => p[1]), 2f);
    }

    // the enemy at x 204 spawns on the wall chip's slope (y 14) and walks down onto the flat (y 0); the first
    // shots (boss, then the two type-0 enemies, in list order) each start within 2 of the enemy that fired it.
    [Test]
    public void EnemiesStandOnTheGroundAndShootFromTheirHands()
    {
        var f = Hill();
        // [1] is the enemy at x 204: y 14 on the first frame, 0 on the last.
        Assert.AreEqual(new[] { 14f, 0f }, new[] { At(f[0], "enemy.x")[1][1], At(f[f.Length - 1], "enemy.x")[1][1] });
        var shot = f.First(l => At(l, "shot.x").Length > 0);
        var e = At(shot, "enemy.x");
        var s = At(shot, "shot.x");
        for (int i = 0; i < 3; ++i)
        {
            // The xz distance, summed per axis, must stay under 2.
            Assert.Less(System.Math.Abs(s[i][0] - e[i][0]) + System.Math.Abs(s[i][2] - e[i][2]), 2f);
        }
    }

    // the last hit's effect waits a frame, then its alpha falls 5 a frame, in the colour of its quad.
    [Test]
    public void HitEffectFades()
    {
        var c = Hill().SelectMany(f => f).Where(l => l.StartsWith("draw quad") && !l.EndsWith("ffffffff"));
        // The top byte is alpha: fa, f5 and f0 are 250, 245 and 240.
        Assert.AreEqual(new[] { "faffffff", "f5ffffff", "f0ffffff" }, c.Take(3).Select(l => l.Split(' ').Last()));
    }

    // the option scene takes optionLevel on entry and stays while RET is up.
    [Test]
    public void OptionTakesTheSetting()
    {
        // -1 makes ChangeScene(5) a real change of scene.
        Module.sceneNumber = -1;
        Module.optionLevel = 3;
        Module.ChangeScene(5);
        Assert.AreEqual(3, *(int*)((byte*)Module.scene + 4));
        // SceneFrame returning 5 means the scene stays put.
        Assert.AreEqual(5, Module.SceneFrame());
        Module.ChangeScene(-1);
    }

    // ace: a chip of any layer unlike the saved copy (+17324) is a change.
    [Test]
    public void ChangeCheck()
    {
        var e = (CStageEditScene*)Module.@new(33208);
        // The saved copy at +17324 lies 10800 bytes past the working chips at +6524, which is one
        // whole 2700-int map.
        Assert.IsFalse(Module.ace(e));
        ((int*)((byte*)e + 6524))[2699] = 5;
        Assert.IsTrue(Module.ace(e));
        ((int*)((byte*)e + 17324))[2699] = 5;
        Assert.IsFalse(Module.ace(e));
        Module.delete(e);
    }

    // acg: the name after the last '\\', '/' or ':'; acf: the path without the name's extension.
    [TestCase("C:\\st.g\\a.b.stg", "a.b.stg", "C:\\st.g\\a.b")]
    [TestCase("/x.y/name", "name", "/x.y/name")]
    [TestCase("d:e.stg", "e.stg", "d:e")]
    public void NameAndExtension(string path, string name, string cut)
    {
        var e = (CStageEditScene*)Module.@new(33208);
        // acf cuts the string in place.
        var p = (sbyte*)Marshal.StringToHGlobalAnsi(path);
        Assert.AreEqual(name, Marshal.PtrToStringAnsi((System.IntPtr)Module.acg(e, p)));
        Module.acf(e, p);
        Assert.AreEqual(cut, Marshal.PtrToStringAnsi((System.IntPtr)p));
        Module.delete(e);
    }

    // ach clears the number on its layer only.
    [Test]
    public void DeleteOnOneLayer()
    {
        var e = (CStageEditScene*)Module.@new(33208);
        var c = (int*)((byte*)e + 6524);
        // These sit at the edges of the layers: 899 ends layer 0, 900 and 1799 bound layer 1, and
        // 1800 starts layer 2.
        c[899] = c[900] = c[1799] = c[1800] = 2;
        c[901] = 3;
        Module.ach(e, 1, 2);
        Assert.AreEqual(new[] { 2, 0, 3, 0, 2 }, new[] { c[899], c[900], c[901], c[1799], c[1800] });
        Module.delete(e);
    }
}
