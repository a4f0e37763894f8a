/*
 * Runs DimensionBlockRelation through its interface against drawing files found beside the test
 * assembly and compares scale, units, relation strings, hatch records, clip points and proxy
 * status with fixed values. Load can take an existing instance, which the first test uses to show
 * that a second SetFileInfo call replaces every result of the first. Round trims the hatch and
 * clip numbers to six decimals so that exact array comparisons are not broken by floating-point
 * noise from the arc and transform arithmetic.
 */
using DWGDimensionBlockRelation;
using Xunit;

public class DimensionBlockRelationTests
{
    private static DWGDimBlockRelationInf Load(string drawing, DWGDimBlockRelationInf dwg = null)
    {
        dwg ??= new DimensionBlockRelation();
        dwg.SetFileInfo(Path.Combine(AppContext.BaseDirectory, drawing));
        return dwg;
    }

    /// <summary>
    /// Math.Cos(Math.PI / 2) gives about 6.1e-17, which would fail an exact comparison with 0;
    /// rounding to six places turns it into 0.
    /// </summary>
    private static double[] Round(double[] values) => values.Select(v => Math.Round(v, 6)).ToArray();

    [Fact]
    public void LoadGivesScaleAndUnitsAndAnotherDrawingLeavesNothingOfTheFirst()
    {
        var dwg = Load("sample.dxf");
        Assert.Equal(2.5, dwg.GetAllScale());
        Assert.Equal(4, dwg.GetUnit());

        Load("proxy.dxf", dwg);
        Assert.Equal(0.5, dwg.GetAllScale());
        Assert.Equal(3, dwg.GetUnit());
        Assert.Equal("", dwg.GetRelations());
        Assert.Equal("", dwg.GetHatchHandles());
        Assert.Equal(0, dwg.GetHatchDataCnt("40"));
        Assert.Equal("", dwg.GetHasClipBlockRefHandles());
        Assert.Null(dwg.GetClipPtsDataByHandle("50"));
    }

    [Fact]
    public void RelationsPairDimensionsAndTablesWithTheirBlocks()
    {
        var dwg = Load("sample.dxf");
        // The string alternates a handle and its block name, so it holds the pairs (30, *D1) and
        // (32, *T1), which is why a client splits it on '|' and steps two entries at a time.
        Assert.Equal("30|*D1|32|*T1", dwg.GetRelations());
        Assert.Equal((5.0, 6.0), (dwg.GetDimPointX("30"), dwg.GetDimPointY("30")));
        Assert.Equal((7.0, 8.0), (dwg.GetDimPointX("32"), dwg.GetDimPointY("32")));
    }

    [Fact]
    public void HatchLoopsGiveLineAndArcRecords()
    {
        var dwg = Load("sample.dxf");
        Assert.Equal("40|41|42", dwg.GetHatchHandles());
        Assert.Equal(1, dwg.GetHatchDataCnt("40"));
        Assert.Equal(new double[] { 0, 0, 2, 0, 0, 2, 0, 1, 1, 90, 2, 2, 0, 0, 0 }, Round(dwg.GetHatchData("40", 0)));
        Assert.Equal(3, dwg.GetHatchLoopType("40", 0));
        Assert.Equal(new double[] { 0, 0, 4, 0, 0, 4, 0, 4, 2, 180, 4, 4, 0, 4, 0, 0, 4, 0, 2, -180 }, Round(dwg.GetHatchData("41", 0)));
        Assert.Equal(1, dwg.GetHatchLoopType("41", 0));
        // A handle that is not listed among the hatches gives a count of 0 rather than throwing.
        Assert.Equal(0, dwg.GetHatchDataCnt("43"));
    }

    [Fact]
    public void HatchRulesDropDuplicatesAndEmptyPathsAndTakeClockwiseBulges()
    {
        var dwg = Load("sample.dxf");
        Assert.Equal(2, dwg.GetHatchDataCnt("42"));
        // The empty first path is dropped, so the stored loops and their types start at the second.
        Assert.Equal(new double[] { 0, 0, 0, 1, 0, 1, 0, 0, 0, 0 }, Round(dwg.GetHatchData("42", 0)));
        Assert.Equal(17, dwg.GetHatchLoopType("42", 0));
        // A negative bulge puts the centre to the right of the chord, with a negative sweep.
        Assert.Equal(new double[] { 0, 0, 1, -1, -90, 2, 0, 0, 0, 0 }, Round(dwg.GetHatchData("42", 1)));
        Assert.Equal(2, dwg.GetHatchLoopType("42", 1));
    }

    [Fact]
    public void ClippedReferenceGivesItsBoundaryInWorldCoordinates()
    {
        var dwg = Load("sample.dxf");
        Assert.Equal("50", dwg.GetHasClipBlockRefHandles());
        Assert.Equal(new double[] { 20, 5, 20, 9, 16, 9 }, Round(dwg.GetClipPtsDataByHandle("50")));
        // A reference that GetHasClipBlockRefHandles does not list gives null, not an empty array.
        Assert.Null(dwg.GetClipPtsDataByHandle("51"));
    }

    [Fact]
    public void ProxiesOfTheApplicationSetTheStatusByLayerLock()
    {
        var dwg = Load("sample.dxf");
        Assert.Equal(3, dwg.GetDWGStatus());
        Assert.True(dwg.HasTZProxyEntity());

        // proxy.dxf: the application's proxy on a locked layer, another application's on an unlocked one.
        dwg = Load("proxy.dxf");
        Assert.Equal(2, dwg.GetDWGStatus());
        Assert.False(dwg.HasTZProxyEntity());
    }
}
