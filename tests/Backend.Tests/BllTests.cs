/*
 * Runs each BLL against the database of a TempDatabase held for the length of the test: rows are
 * added, searched, edited and logically deleted, and the tests check what the reads return
 * afterwards. Besides the stored values, the tests fix a few rules. An add writes the new id back
 * into the object passed in. An empty keyword returns every live row. A deleted row drops out of
 * every read, and the auto-dial and auto-SMS lists come back in insertion order. The database
 * collection makes xUnit run these tests one after another with the other test classes of that
 * collection, never in parallel with them.
 */
using BLL;
using Models.DModels;

namespace Backend.Tests;

/// <summary>
/// Each list as CommonMothod stores and reads it through its BLL.
/// </summary>
[Collection("database")]
public class BllTests
{
    [Fact]
    public void PhoneBookIsAddedSearchedByNameAndNumberUpdatedAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new PhoneBookBLL();
        var zhang = new Phone_books { PhoneName = "张三", Mobile_number = "13800000001", Company_Name = "ACME" };
        // The returned id is the new row's PeopleID, and the add also writes it into zhang; the
        // update and the delete below rely on that.
        int id = bll.AddPhoneBookGetId(zhang);
        bll.AddPhoneBookGetId(new Phone_books { PhoneName = "李四", Mobile_number = "13900000002" });
        Assert.True(id > 0);

        // A keyword matches names as well as numbers: "张" finds only 张三, the full number finds the
        // same row, and an empty keyword returns both rows.
        Assert.Equal("13800000001", Assert.Single(bll.GetStoreInfos("张")).Mobile_number);
        var byNumber = Assert.Single(bll.GetStoreInfos("13800000001"));
        Assert.Equal(("张三", id), (byNumber.PhoneName, byNumber.PeopleID));
        Assert.Equal(2, bll.GetStoreInfos("").Count);

        // The added item itself is edited and deleted, as an imported contact in the list is.
        zhang.PhoneName = "张三丰";
        zhang.Notes = "VIP";
        Assert.True(bll.UpdatePhoneBook(zhang));
        // Notes are searched too, and Company_Name, untouched here, still reads ACME after the
        // update.
        var updated = Assert.Single(bll.GetStoreInfos("VIP"));
        Assert.Equal(("张三丰", "ACME"), (updated.PhoneName, updated.Company_Name));

        // A delete returns "Y" on success. Deleting the same id again, or updating the deleted
        // row, reports failure, so a logically deleted row counts as gone.
        Assert.Equal("Y", bll.LogicDeletePhoneId(new List<int> { zhang.PeopleID }));
        Assert.Equal("李四", Assert.Single(bll.GetStoreInfos("")).PhoneName);
        Assert.NotEqual("Y", bll.LogicDeletePhoneId(new List<int> { id }));
        Assert.False(bll.UpdatePhoneBook(zhang));
    }

    [Fact]
    public void CallHistoryIsAddedSearchedAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new CallHistoryBLL();
        int id = bll.AddCallRecordGetId(new Call_historys { Category = "2", Number = "13800000001", Time = "2026-12-13 10:00:00", Talk_time = "01:15" });
        bll.AddCallRecordGetId(new Call_historys { Category = "1", Number = "13900000002", Time = "2026-12-12 09:00:00", Talk_time = "00:00" });

        // "1380" matches only the first number, and CallID holds the id the add returned.
        var found = Assert.Single(bll.GetCallHistoryInfos("1380"));
        Assert.Equal((id, "01:15", "2"), (found.CallID, found.Talk_time, found.Category));
        Assert.Equal(2, bll.GetCallHistoryInfos("").Count);

        Assert.Equal("Y", bll.LogicDeleteCallId(new List<int> { id }));
        Assert.Equal("13900000002", Assert.Single(bll.GetCallHistoryInfos("")).Number);
    }

    [Fact]
    public void RecordingsAreAddedReadByDateRangeAndKeywordAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new RecordingBLL();
        int late = bll.AddCallRecordGetId(new Recordings { RecordName = "a.wav", Number = "13800000001", Time = "2026-12-13 23:59:00", Duration = "00:30", FilePath = "/r/a.wav" });
        int early = bll.AddCallRecordGetId(new Recordings { RecordName = "b.wav", Number = "13900000002", Time = "2026-12-01 08:00:00", Duration = "01:00", FilePath = "/r/b.wav" });
        // Ids follow insertion order, not the Time values: the later call was stored first and so
        // got the smaller id.
        Assert.True(late > 0 && early > late);

        // The end day is inclusive, whatever the time of day.
        Assert.Equal("/r/a.wav", Assert.Single(bll.GetRecordingInfos("2026-12-13", "2026-12-13", "")).FilePath);
        // A null bound is open. With no start and an end of 12-13, both recordings come back. An
        // end of 12-12 leaves only the 12-01 recording, and a start of 12-02 leaves only the 12-13
        // one.
        Assert.Equal(2, bll.GetRecordingInfos(null, "2026-12-13", null).Count);
        Assert.Equal(early, Assert.Single(bll.GetRecordingInfos(null, "2026-12-12", "")).RecordID);
        Assert.Equal(late, Assert.Single(bll.GetRecordingInfos("2026-12-02", null, "")).RecordID);
        Assert.Equal(early, Assert.Single(bll.GetRecordingInfos(null, null, "1390")).RecordID);
        // Date range and keyword are combined: 1390 names only the 12-01 recording, which lies
        // before the start, so nothing is left.
        Assert.Empty(bll.GetRecordingInfos("2026-12-02", null, "1390"));

        // One call deletes every id in the list.
        Assert.Equal("Y", bll.LogicDeleteRecoedId(new List<int> { late, early }));
        Assert.Empty(bll.GetRecordingInfos(null, null, ""));
    }

    [Fact]
    public void MessagesAreAddedSearchedAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new MessageBLL();
        int id = bll.AddMessagesGetId(new Messages { Number = "13800000001", Content = "明天开会", Timestamp = "2026/12/13 10:00:00" });
        bll.AddMessagesGetId(new Messages { Number = "13900000002", Content = "hello", Timestamp = "2026/12/13 11:00:00" });

        // The keyword is matched against message content as well.
        Assert.Equal(id, Assert.Single(bll.GetMessagesInfos("开会")).MessageId);
        Assert.Equal(2, bll.GetMessagesInfos("").Count);
        Assert.Equal("Y", bll.LogicDeleteMessageId(new List<int> { id }));
        Assert.Equal("hello", Assert.Single(bll.GetMessagesInfos("")).Content);
    }

    [Fact]
    public void AutoDialListIsImportedGetsNotesAndStatusIsEditedAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new AuCallBLL();
        var imported = new List<Auto_Call> {
            new() { Au_PhoneName = "张三", Au_Number = "13800000001" }, new() { Au_PhoneName = "李四", Au_Number = "13900000002" } };
        // BatchInsertCall returns the number of rows stored. As the deletes at the end show, it
        // also fills Au_Callid into each imported item.
        Assert.Equal(2, bll.BatchInsertCall(imported));
        var added = new Auto_Call { Au_PhoneName = "王五", Au_Number = "13700000003", Au_Status = "0" };
        int addedId = bll.AddCallRecordGetId(added);

        var list = bll.GetCallHistoryInfos("");
        // The list comes back in insertion order, so the row added singly is third.
        Assert.Equal(new[] { "张三", "李四", "王五" }, list.Select(c => c.Au_PhoneName));
        Assert.Equal(addedId, list[2].Au_Callid);

        // The imported items themselves, as the list holds them. As AutoDialer does after a call:
        // notes appended, status set, then stored.
        imported[0].Au_Notes += "回访";
        imported[0].Au_Status = "1";
        // The stored row takes both the notes passed in and the item's status, and the call
        // returns 1, the count of changed rows.
        Assert.Equal(1, bll.UpdateAuCallNotes(imported[0], imported[0].Au_Notes));
        // As EditContactViewModel does: number, name and notes edited.
        imported[1].Au_Number = "13900000009";
        imported[1].Au_PhoneName = "李四四";
        imported[1].Au_Notes = "改号";
        Assert.Equal(1, bll.UpdateAuCallInfo(imported[1]));

        var stored = bll.GetCallHistoryInfos("");
        Assert.Equal(("回访", "1"), (stored[0].Au_Notes, stored[0].Au_Status));
        Assert.Equal(("13900000009", "李四四", "改号"), (stored[1].Au_Number, stored[1].Au_PhoneName, stored[1].Au_Notes));
        // The notes are searched as well: "改号" finds only the edited row.
        Assert.Equal(stored[1].Au_Callid, Assert.Single(bll.GetCallHistoryInfos("改号")).Au_Callid);

        // Ids deleted together in one list and alone in a later call are both removed, after which
        // the list is empty.
        Assert.Equal("Y", bll.LogicDeleteCallId(new List<int> { imported[0].Au_Callid, imported[1].Au_Callid }));
        Assert.Equal("Y", bll.LogicDeleteCallId(new List<int> { added.Au_Callid }));
        Assert.Empty(bll.GetCallHistoryInfos(""));
    }

    [Fact]
    public void AutoSmsListIsImportedWhollyOrNotAtAllAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new AuMessageBLL();
        var imported = new List<Auto_Messages> {
            new() { Au_PhoneName = "张三", Au_Number = "13800000001" }, new() { Au_PhoneName = "李四", Au_Number = "13900000002" } };
        Assert.Equal(2, bll.BatchInsertMessages(imported));
        Assert.Equal(new[] { "13800000001", "13900000002" }, bll.GetMessagesInfos("").Select(m => m.Au_Number));

        // A row that fails part-way leaves none of the batch stored.
        Assert.ThrowsAny<Exception>(() => bll.BatchInsertMessages(new List<Auto_Messages> { new() { Au_Number = "13700000003" }, null }));
        Assert.Equal(2, bll.GetMessagesInfos("").Count);

        // Au_MessageId was filled in by the batch insert.
        Assert.Equal("Y", bll.LogicDeleteMessageId(new List<int> { imported[0].Au_MessageId }));
        Assert.Equal("李四", Assert.Single(bll.GetMessagesInfos("")).Au_PhoneName);
    }

    [Fact]
    public void SimDailyStatisticsAreAddedFoundUpdatedReadByRangeAndIccidAndDeleted()
    {
        using var db = new TempDatabase();
        var bll = new SIMdailyBLL();
        // Three rows go in: ICCID1 on two days and ICCID2 on one. Only the first row gets seconds
        // and a timestamp.
        int id = bll.AddSIMRecordGetId(new SIMdaily { sim_number = "ICCID1", stat_date = "2026-12-13", outgoing_calls = 1, total_calls = 1, total_seconds = 30, last_updated = "2026-12-13 10:00:00" });
        bll.AddSIMRecordGetId(new SIMdaily { sim_number = "ICCID2", stat_date = "2026-12-13", outgoing_calls = 1 });
        bll.AddSIMRecordGetId(new SIMdaily { sim_number = "ICCID1", stat_date = "2026-12-01", outgoing_calls = 1 });

        var today = Assert.Single(bll.GetSIMInfoByNumberAndDay("ICCID1", "2026-12-13"));
        Assert.Equal((id, 30), (today.id, today.total_seconds));
        // The row that was read is changed and written back: 1 + 1 calls and 30 + 45 = 75 seconds.
        today.outgoing_calls++;
        today.total_seconds += 45;
        today.last_updated = "2026-12-13 11:00:00";
        Assert.True(bll.UpdateSIMDaily(today));
        var updated = bll.GetSIMInfoByNumberAndDay("ICCID1", "2026-12-13")[0];
        Assert.Equal((2, 75, "2026-12-13 11:00:00"), (updated.outgoing_calls, updated.total_seconds, updated.last_updated));

        // With 12-13 alone and an empty ICCID, both SIMs come back. A start of 12-02 with ICCID1
        // gives only today's row, ICCID1 alone gives both of its days, and all-null filters give
        // all three rows.
        Assert.Equal(2, bll.GetSIMinfoInfos("2026-12-13", "2026-12-13", "").Count);
        Assert.Equal(id, Assert.Single(bll.GetSIMinfoInfos("2026-12-02", null, "ICCID1")).id);
        Assert.Equal(2, bll.GetSIMinfoInfos(null, null, "ICCID1").Count);
        Assert.Equal(3, bll.GetSIMinfoInfos(null, null, null).Count);

        Assert.Equal("Y", bll.LogicDeleteSIMId(new List<int> { id }));
        // The deleted row no longer turns up in the lookup by number and day.
        Assert.Empty(bll.GetSIMInfoByNumberAndDay("ICCID1", "2026-12-13"));
    }

    [Fact]
    public void SimMonthlyAndSimInfoGoThroughTheirBll()
    {
        using var db = new TempDatabase();
        var info = new SIMinfoBLL();
        int simId = info.AddSIMRecordGetId(new SIMinfo { iccid = "ICCID1", sim_number = "13800000001" });
        Assert.True(simId > 0);
        var sim = Assert.Single(info.GetsiminfoByIccid("ICCID1"));
        sim.sim_number = "13900000002";
        // UpdateSIMRecord answers "Y" or "N" instead of a bool, and an id past the only row gives
        // "N".
        Assert.Equal("Y", info.UpdateSIMRecord(sim));
        Assert.Equal("13900000002", Assert.Single(info.GetSIMinfoInfos("")).sim_number);
        Assert.Equal("N", info.UpdateSIMRecord(new SIMinfo { id = simId + 1 }));

        var monthly = new SIMmonthlyBLL();
        Assert.True(monthly.AddSIMRecordGetId(new SIMmonthly { sim_number = "ICCID1", stat_month = "2026-12", total_seconds = 30 }) > 0);
        var month = Assert.Single(monthly.GetSIMMonthlyInfoByNumberAndMonth("ICCID1", "2026-12"));
        // 30 + 60 = 90 seconds, read back through the query by month and ICCID.
        month.total_seconds += 60;
        Assert.True(monthly.UpdateSIMmonthly(month));
        Assert.Equal(90, Assert.Single(monthly.GetSIMinfoInfos("2026-12", "ICCID1")).total_seconds);
    }
}
