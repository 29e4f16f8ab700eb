using NUnit.Framework;

[TestFixture]
public unsafe class PointerTests
{
    // The offsets are those of a 32-bit process: the program's list {head @0, tail @4, current @8}
    // is filled and walked by its own routines.
    [Test]
    public void ListRunsWith4BytePointers()
    {
        // Every offset in these tests assumes 4-byte pointers, so the suite needs a 32-bit
        // process.
        Assert.AreEqual(4, sizeof(void*));
        var list = (ShotList*)Module.@new(12);
        Module.ListInit(list);
        Module.ListAdd(list);
        Module.ListAdd(list);
        Assert.AreEqual(2, Module.ListCount(list));
        Module.ListClear(list);
        Module.delete(list);
    }
}
