/*
 * Checks the core helpers through their public members: serialization round trips in memory and
 * through a file, BytesCounter arithmetic, equality and formatting, DArray growth in each mode,
 * and ByteBlock's dirty flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Veltenex;
using Veltenex.Types;
using Xunit;

public class CoreTests
{
    [Fact]
    public void SUtilityReadsBackWhatItSerialized()
    {
        var list = new List<string> { "a", "b" };
        // Assert.Equal walks both lists item by item, so the round trip is checked by content, not
        // by reference.
        Assert.Equal(list, (List<string>)SUtility.DeSerialize(SUtility.Serialze(list)));

        string path = Path.GetTempFileName();
        using (var fs = new FileStream(path, FileMode.Create)) SUtility.Serialze(list, fs);
        // A second stream is opened so that reading starts at offset 0 of what the first stream
        // wrote.
        using (var fs = new FileStream(path, FileMode.Open)) Assert.Equal(list, (List<string>)SUtility.DeSerialize(fs));
        File.Delete(path);
    }

    [Fact]
    public void BytesCounterSumsComparesAndSteps()
    {
        // 100 + 5 + 7 = 112, added as uint, int and ulong, so a equals b.
        BytesCounter a = new BytesCounter() + 100u + 5 + 7UL;
        BytesCounter b = new BytesCounter() + 112;
        Assert.True(a == b);
        Assert.Equal(a, b);
        Assert.True(a != b + a);
        Assert.False(a == null);
        Assert.Equal("224 Bytes", (a + b).ToHuman());
        Assert.Equal("100000 Bytes", (new BytesCounter() + 100000).ToHuman());
        // 150000 / 1024 = 146.48, shown as 146, and 200000000 / 1048576 = 190.7, shown as 190, so
        // the unit value is cut, not rounded.
        Assert.Equal("146 KBytes", (new BytesCounter() + 150000).ToHuman());
        Assert.Equal("190 MBytes", (new BytesCounter() + 200000000).ToString());
        Assert.Throws<OverflowException>(() => a + -1);
    }

    [Fact]
    public void DArrayKeepsValuesWhileGrowing()
    {
        foreach (DArray.GrowMode mode in Enum.GetValues(typeof(DArray.GrowMode)))
        {
            var arr = new DArray(1, mode);
            for (int i = 0; i < 10; i++) arr[i] = i;
            for (int i = 0; i < 10; i++) Assert.Equal(i, arr[i]);
        }
        var typed = new DArray<string>();
        typed[0] = "first";
        typed[300] = "grown";
        Assert.Equal("first", typed[0]);
        Assert.Equal("grown", typed[300]);
    }

    [Fact]
    public void ByteBlockReadsAStreamAndTurnsDirtyOnWrite()
    {
        var block = new ByteBlock(new MemoryStream(new byte[] { 1, 2, 3 }), 3);
        Assert.Equal(2, block[1]);
        Assert.False(block.IsDirty);
        block[0] = 9;
        Assert.Equal(9, block[0]);
        Assert.True(block.IsDirty);
    }
}
