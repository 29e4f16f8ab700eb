/*
 * Builds a small RIFF/WAVE file on disk and drives the program's native wave reader and sound
 * routines over it through raw pointers. A reader is allocated, set up with agz, opened with ahb,
 * read in pieces with ahd and released with aha before delete. The loaded file then goes into a
 * sound buffer that is locked, played, stopped and released. Malformed files must fail at open,
 * and release must still clear the reader.
 */
using System;
using System.IO;
using System.Text;
using NUnit.Framework;

[TestFixture]
public unsafe class SoundTests
{
    /// <summary>
    /// The trailing '\0' makes this a C string for the native calls.
    /// </summary>
    static readonly byte[] name = Encoding.ASCII.GetBytes("snd_t.wav\0");

    // PCM 16-bit mono 22050 Hz: 'fmt ', an odd-sized chunk to step over, then 'data' (6 bytes)
    static void Write(string riff, string form, bool data)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        w.Write(Encoding.ASCII.GetBytes(riff + "\0\0\0\0" + form + "fmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16);
        // The size field says 3 while 4 bytes follow, as RIFF pads odd chunks to an even length.
        w.Write(Encoding.ASCII.GetBytes("JUNK")); w.Write(3); w.Write(new byte[4]);
        if (data)
        {
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(6); w.Write(new byte[] { 1, 2, 3, 4, 5, 6 });
        }
        var b = m.ToArray();
        // The RIFF size excludes the tag and the size field: 62 bytes written gives 54, or 40
        // without the data chunk.
        BitConverter.GetBytes(b.Length - 8).CopyTo(b, 4);
        File.WriteAllBytes("snd_t.wav", b);
    }

    static int Open(CWaveSoundRead* w)
    {
        fixed (byte* n = name) return Module.ahb(w, (sbyte*)n);
    }

    // the format and the data chunk read through ahb/ahd, then a buffer loaded, played, stopped, released
    [Test]
    public void WavReadIntoBufferPlayedAndReleased()
    {
        Write("RIFF", "WAVE", true);
        var w = (CWaveSoundRead*)Module.@new(48);
        Module.agz(w);
        Assert.AreEqual(0, Open(w));
        // The reader's first field points at a WAVEFORMATEX-shaped block: tag at 0, rate at 4,
        // bits at 14.
        byte* f = *(byte**)w;
        Assert.AreEqual(1, *(short*)f);
        Assert.AreEqual(22050, *(int*)(f + 4));
        Assert.AreEqual(16, *(short*)(f + 14));
        byte* b = stackalloc byte[8];
        uint rd;
        Assert.AreEqual(0, Module.ahd(w, 4, b, &rd));
        Assert.AreEqual(4u, rd);
        // Only 2 of the 6 data bytes remain after the first read, so asking for 8 yields 2.
        Assert.AreEqual(0, Module.ahd(w, 8, b + 4, &rd));
        Assert.AreEqual(2u, rd);
        Assert.AreEqual(1, b[0]);
        Assert.AreEqual(6, b[5]);
        Module.aha(w);
        Assert.True(*(void**)w == null);
        Module.delete(w);

        var ds = Module.InitDirectSound((CDirectSound*)Module.@new(12));
        var s = Module.InitSound((CSound*)Module.@new(8));
        Assert.True(Module.CreateSoundDevice(ds, null));
        fixed (byte* n = name) Assert.True(Module.LoadSound(s, ds, (sbyte*)n));
        // Slot 11 from com is called with the arguments of IDirectSoundBuffer::Lock over bytes
        // 0..6.
        void* p = *(void**)s, p1, p2;
        uint n1, n2;
        ((delegate* unmanaged[Cdecl]<void*, uint, uint, void**, uint*, void**, uint*, uint, int>)Module.com(p, 11))(p, 0, 6, &p1, &n1, &p2, &n2, 0);
        Assert.AreEqual(6, ((byte*)p1)[5]);
        Module.agt(s, 0, false);
        Module.agw(s);
        Module.agx(s);
        Assert.True(*(void**)s == null);
        Module.ReleaseDirectSound(ds);
        Assert.True(*(void**)ds == null);
        Module.delete(s);
        Module.delete(ds);
        File.Delete("snd_t.wav");
    }

    // missing file, not 'RIFF', not 'WAVE', no 'data' chunk: ahb fails (E_FAIL) and aha still cleans up
    [TestCase("none")]
    [TestCase("JUNK")]
    [TestCase("AVI ")]
    [TestCase("data")]
    public void BadFileFails(string k)
    {
        // Clears any file left by an earlier case, so the "none" case really has none.
        File.Delete("snd_t.wav");
        if (k != "none")
        {
            // "JUNK" spoils the RIFF tag, "AVI " spoils the form, and "data" drops the data chunk.
            Write(k == "JUNK" ? "JUNK" : "RIFF", k == "AVI " ? k : "WAVE", k != "data");
        }
        var w = (CWaveSoundRead*)Module.@new(48);
        Module.agz(w);
        // This is 0x80004005 read as a signed int.
        Assert.AreEqual(-2147467259, Open(w));
        Module.aha(w);
        Assert.True(*(void**)w == null);
        Module.delete(w);
        File.Delete("snd_t.wav");
    }
}
