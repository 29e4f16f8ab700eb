// Sound: WAV files read through mmio (winmm), DirectSound buffers. CSound: buffer @0; CDirectSound: device @0.
internal unsafe partial class Module
{
    /// <summary>
    /// Sets the play position before playing, so a replay starts at Pos and not where the sound
    /// stopped. Loop passes the looping flag 1. A sound without a buffer does nothing.
    /// </summary>
    public static unsafe void agt(CSound *self, int Pos, bool Loop)
    {
        void *b = *(void**)self;
        if (b == null)
        {
            return;
        }

        ((delegate* unmanaged[Cdecl]<void*, uint, int>)com(b, 13))(b, (uint)Pos);
        ((delegate* unmanaged[Cdecl]<void*, uint, uint, uint, int>)com(b, 12))(b, 0u, 0u, Loop ? 1u : 0u);
    }

    /// <summary>
    /// Stops the buffer. A sound without one is left alone.
    /// </summary>
    public static unsafe void agw(CSound *self)
    {
        void *b = *(void**)self;
        if (b == null)
        {
            return;
        }

        ((delegate* unmanaged[Cdecl]<void*, int>)com(b, 18))(b);
    }

    public static unsafe void agx(CSound *self)
    {
        Release((void**)self);
    }

    public static unsafe void ReleaseDirectSound(CDirectSound *self)
    {
        Release((void**)self);
    }

    public static unsafe int ReadMMIO(HMMIO__ *hmmioIn, _MMCKINFO *pckInRIFF, tWAVEFORMATEX **ppwfxInfo)
    {
        _MMCKINFO *ck = stackalloc _MMCKINFO[1];
        *ppwfxInfo = null;
        // *ppwfxInfo is cleared first, so any failure before the allocation leaves it null. Each
        // failure returns a negative HRESULT.
        if (0u != mmioDescend(hmmioIn, pckInRIFF, null, 0u))
        {
            return (-2147467259);
        }

        // ckid 'RIFF', fccType 'WAVE'
        if (*(int*)pckInRIFF != 1179011410 || *(int*)((byte*)pckInRIFF + 8) != 1163280727)
        {
            return (-2147467259);
        }

        *(int*)ck = 544501094;
        // Flag 16 searches inside the RIFF for the chunk with this id. Its first 16 bytes are read
        // as the format below.
        if (0u != mmioDescend(hmmioIn, ck, pckInRIFF, 16u))
        {
            return (-2147467259);
        }

        // the 16 bytes of the PCM format; cbSize stays 0 (calloc)
        *ppwfxInfo = (tWAVEFORMATEX*)@new(18u);
        // A short read fails, but the 18-byte block stays in *ppwfxInfo for the caller.
        if (mmioRead(hmmioIn, (sbyte*)*ppwfxInfo, 16) != 16)
        {
            return (-2147467259);
        }

        // Ascending skips whatever follows the 16 bytes in the chunk, so the next descend starts
        // after it.
        if (0u != mmioAscend(hmmioIn, ck, 0u))
        {
            return (-2147467259);
        }

        return (0);
    }

    public static unsafe int WaveReadFile(HMMIO__ *hmmioIn, uint cbRead, byte *pbDest, _MMCKINFO *pckIn, uint *cbActualRead)
    {
        uint n = cbRead;
        *cbActualRead = 0u;
        // The read is clamped to the bytes left in the chunk (cksize at +4), which drop before the
        // read. With 1000 left and 4096 asked, 1000 are read and 0 remain.
        if (n > *(uint*)((byte*)pckIn + 4))
        {
            n = *(uint*)((byte*)pckIn + 4);
        }

        *(uint*)((byte*)pckIn + 4) -= n;
        // On a short read the count is already taken off and *cbActualRead stays 0.
        if (mmioRead(hmmioIn, (sbyte*)pbDest, (int)n) != (int)n)
        {
            return (-2147467259);
        }

        *cbActualRead = n;
        return (0);
    }

    /// <summary>
    /// The device is written to self's first field. The result is false if creation or the
    /// cooperative level fails.
    /// </summary>
    public static unsafe bool CreateSoundDevice(CDirectSound *self, HWND__ *hWnd)
    {
        if (DirectSoundCreate8(null, (IDirectSound8**)self, null) < 0)
        {
            return (false);
        }

        IDirectSound8 *d = GetSoundDevice(self);
        // DSSCL_PRIORITY
        return (((delegate* unmanaged[Cdecl]<void*, HWND__*, uint, int>)com(d, 6))(d, hWnd, 2u) >= 0);
    }

    public static unsafe bool LoadSound(CSound *self, CDirectSound *ds, sbyte *FileName)
    {
        CWaveSoundRead *w = stackalloc CWaveSoundRead[1];
        byte *bd = stackalloc byte[36];
        void *p1 = null, p2 = null;
        uint n1 = 0u, n2 = 0u, rd = 0u;
        agz(w);
        int r = ahb(w, FileName);
        if (r >= 0)
        {
            // DSBUFFERDESC: dwSize, dwBufferBytes = the data chunk's size, lpwfxFormat
            IDirectSound8 *d = GetSoundDevice(ds);
            *(uint*)bd = 36u;
            *(uint*)(bd + 8) = *(uint*)((byte*)w + 12);
            *(tWAVEFORMATEX**)(bd + 16) = *(tWAVEFORMATEX**)w;
            r = ((delegate* unmanaged[Cdecl]<void*, byte*, void**, void*, int>)com(d, 3))(d, bd, (void**)self, null);
        }

        void *b = *(void**)self;
        if (r >= 0)
        {
            // Locks the whole buffer from 0. Only the first part (p1, n1) is filled, then unlocked
            // with the bytes actually read.
            r = ((delegate* unmanaged[Cdecl]<void*, uint, uint, void**, uint*, void**, uint*, uint, int>)com(b, 11))(b, 0u, *(uint*)(bd + 8), &p1, &n1, &p2, &n2, 0u);
        }

        if (r >= 0)
        {
            r = ahd(w, n1, (byte*)p1, &rd);
            ((delegate* unmanaged[Cdecl]<void*, void*, uint, void*, uint, int>)com(b, 19))(b, p1, rd, p2, 0u);
        }

        // Runs on every path, also after a failed load.
        aha(w);
        return (r >= 0);
    }
}
