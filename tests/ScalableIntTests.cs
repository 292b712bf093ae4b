/*
 * Pins down ScalableInt's arithmetic, comparison and formatting. As the sums below show, it stores
 * a number as a list of four-digit chunks, lowest first.
 */
using System.Collections.Generic;
using Xunit;

public class ScalableIntTests : GameTest {

    public ScalableIntTests() {
        StartGame();
        // Set to a comma so the expected strings hold whatever language StartGame loaded.
        TextModel.main.didgitOperator = ",";
    }

    static ScalableInt Of(params uint[] chunks) { return ScalableInt.Set(new List<uint>(chunks)); }

    [Fact]
    public void AddCarriesAcrossChunks() {
        // Chunks 9999 and 999 make 9,999,999, and adding 1 carries through both into a new chunk.
        Assert.Equal("10,000,000", (Of(9999, 999) + Of(1)).GetString());
        Assert.Equal("100,000,000", (Of(9999, 9999) + 1u).GetString());
    }

    [Fact]
    public void SubtractBorrowsAndStopsAtZero() {
        Assert.Equal("99,999,999", (Of(0, 0, 1) - 1u).GetString());
        Assert.Equal("0", (Of(5) - Of(6)).GetString());
        Assert.Equal("0", (Of(5) - Of(5)).GetString());
    }

    [Fact]
    public void MultiplyKeepsWholeChunksAndRoundsOnlyTheLowest() {
        Assert.Equal("75,000,000", (Of(0, 5000) * 1.5m).GetString());
        // The high chunk 7500 times 1.33333333 is 9999.999975, and the result comes out as
        // 100,000,000. The 9443.925 from 12345 times 0.765 keeps 9,443.
        Assert.Equal("100,000,000", (Of(0, 7500) * 1.33333333m).GetString());
        Assert.Equal("9,443", (Of(12345) * 0.765m).GetString());
    }

    [Fact]
    public void ComparesByValueNotByChunkCount() {
        Assert.True(Of(0, 1) > Of(9999));
        Assert.True(Of(9999) < Of(0, 1));
        Assert.True(Of(7) == new ScalableInt(new List<uint>()) + 7u);
        Assert.True(Of(7) >= Of(7) && Of(7) <= Of(7) && !(Of(7) != Of(7)));
    }

    [Fact]
    public void GetStringSeparatesGroupsAndShortens() {
        Assert.Equal("1,234,567", ScalableInt.Set(1234567u).GetString());
        // The argument shortens by groups: 1,234,567 becomes 1,234 K, while 12 is too short to
        // change.
        Assert.Equal("1,234 K", ScalableInt.Set(1234567u).GetString(2));
        Assert.Equal("12", ScalableInt.Set(12u).GetString(3));
    }
}
