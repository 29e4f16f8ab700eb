internal unsafe partial class Module
{
    // Slot i of a COM object's vtable; called as ((delegate* unmanaged[Cdecl]<void*, ..>)com(p, i))(p, ..).
    public static unsafe void* com(void *self, int i)
    {
        // The first pointer-sized field of a COM object points to its vtable, and i indexes that
        // table.
        return ((*(void***)self)[i]);
    }
}
