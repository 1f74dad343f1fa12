/*
 * Checks the SIM DALs directly against a temporary database. A SIM binding is added, found by
 * ICCID, renumbered and searched. A month's statistics are added, found by number and month, and
 * updated.
 */
using DAL;
using Models.DModels;

namespace Backend.Tests;

[Collection("database")]
public class SimDalTests
{
    [Fact]
    public void BindingASimNumberIsStoredFoundByIccidAndChanged()
    {
        using var db = new TempDatabase();
        var dal = new SIMinfoDAL();

        // AddSIMRecord returns the new id, which is matched against the row read back.
        int id = dal.AddSIMRecord(new SIMinfo { iccid = "8986001", sim_number = "13800000001", carrier = "CMCC" }, 1);
        Assert.True(id > 0);

        var found = dal.GetSimInfoByIccid("8986001");
        Assert.Equal("13800000001", Assert.Single(found).sim_number);
        Assert.Equal(id, found[0].id);

        found[0].sim_number = "13900000002";
        Assert.True(dal.UpdateSIMRecord(found[0]));
        Assert.Equal("13900000002", dal.GetSimInfoByIccid("8986001")[0].sim_number);
        // GetSIMInfos matches part of a number, and an unknown keyword gives an empty list. An
        // empty ICCID, by contrast, gives null.
        Assert.Single(dal.GetSIMInfos("1390000"));
        Assert.Empty(dal.GetSIMInfos("nothing like it"));
        Assert.Null(dal.GetSimInfoByIccid(""));
    }

    [Fact]
    public void AMonthsStatisticsAreAddedFoundByNumberAndMonthAndUpdated()
    {
        using var db = new TempDatabase();
        var dal = new SIMmonthlyDAL();
        var month = new SIMmonthly { sim_number = "13800000001", stat_month = "2026-12", outgoing_calls = 1, total_seconds = 30, last_updated = "2026-12-13 10:00:00" };

        int id = dal.AddSIMmonthlyRecord(month, 1);
        dal.AddSIMmonthlyRecord(new SIMmonthly { sim_number = "13800000001", stat_month = "2026-11" }, 0);

        var found = Assert.Single(dal.GetSIMMonthlyInfoByNumberAndMonth("13800000001", "2026-12"));
        Assert.Equal(id, found.id);
        Assert.Equal("2026-12-13 10:00:00", found.last_updated);
        // An empty month filter matches every month of the number, so both rows come back. In the
        // lookup by number and month, an empty month matches none.
        Assert.Equal(2, dal.GetSIMmonthlyInfos("", "13800000001").Count);

        found.outgoing_calls = 2;
        found.total_seconds = 90;
        Assert.True(dal.UpdateSIMMonthly(found));
        var updated = dal.GetSIMmonthlyInfos("2026-12", "13800000001")[0];
        Assert.Equal((2, 90), (updated.outgoing_calls, updated.total_seconds));
        Assert.Empty(dal.GetSIMMonthlyInfoByNumberAndMonth("13800000001", ""));
    }
}
