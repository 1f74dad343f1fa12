/*
 * Static helpers that link the WPF main window to the BLL objects. They load phone book, call,
 * message, recording, automatic call and message, and SIM rows into bound ObservableCollections;
 * write new call, recording, message and SIM rows; delete checked rows in batches; and move data
 * through Excel, CSV and vCard files. Most loaders query on a pool thread through Task.Run, then
 * clear and refill the collection inside mainWindow.Dispatcher.Invoke, because bound collections
 * are changed on the UI thread. The BLL instances are static fields shared by all methods, and the
 * selected SIM slot and its ICCIDs are read from mainWindow.mainWindowViewModel. Per-call
 * statistics go to daily and monthly rows keyed by ICCID, and DataSIMdailyQuery turns that key
 * back into the bound phone number through SIMinfo.
 */
using BLL;
using ClosedXML.Excel;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Microsoft.Win32;
using Models.DModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Path = System.IO.Path;


namespace PCRECORD.Common
{
    /// <summary>
    /// Every member is static, so the class is used without instances. The BLL fields below are the
    /// only state it keeps itself; everything else is read from or written to the MainWindow passed
    /// in.
    /// </summary>
    class CommonMothod
    {
        /// <summary>
        /// These BLL objects are created once, when the class is first used. Every method here
        /// shares them, including the bodies run through Task.Run, so one instance can be in use on
        /// several threads at the same time.
        /// </summary>
        public static BLL.PhoneBookBLL PhoneBookBll = new BLL.PhoneBookBLL();
        public static BLL.CallHistoryBLL CallHistoryBLL = new BLL.CallHistoryBLL();
        public static BLL.RecordingBLL recordingBLL = new BLL.RecordingBLL();
        public static BLL.MessageBLL messageBLL = new BLL.MessageBLL();
        public static BLL.AuMessageBLL AuMessageBLL = new BLL.AuMessageBLL();

        public static BLL.AuCallBLL AuCallBLL = new BLL.AuCallBLL();

        /// <summary>
        /// SIMdailyBLL and SIMmonthlyBLL hold the per-day and per-month counters, which this class
        /// writes with the ICCID in their sim_number field. SIMinfoBLL holds the binding of each
        /// ICCID to a phone number.
        /// </summary>
        public static BLL.SIMdailyBLL SIMdailyBLL = new BLL.SIMdailyBLL();
        public static BLL.SIMmonthlyBLL SIMmonthlyBLL = new BLL.SIMmonthlyBLL();
        public static BLL.SIMinfoBLL SIMinfoBLL = new BLL.SIMinfoBLL();

        /// <summary>
        /// The search text is read from PhoneInfoTextBox on the UI thread first, because the
        /// Task.Run body below cannot touch the control. Dispatcher.Invoke blocks until the read is
        /// done, so keywords is set before the task starts.
        /// </summary>
        public static void DataBaseQuery(MainWindow mainWindow, ObservableCollection<Phone_books> storeList, bool workOrderOrOther = false)
        {
            // 先获取关键词
            string keywords = string.Empty;
            mainWindow.Dispatcher.Invoke(() =>
            {
                keywords = mainWindow.PhoneInfoTextBox.Text;
            });
            Task.Run(() =>
            {
                // The query runs on a pool thread. Only the collection change is sent back through
                // the dispatcher, because a collection bound to WPF controls is changed on the UI
                // thread.
                List<Phone_books> newData = PhoneBookBll.GetStoreInfos(keywords);
                mainWindow.Dispatcher.Invoke(() =>
                {
                    // A null or empty result leaves storeList as it was. A search with no matches
                    // therefore keeps showing the previous rows rather than an empty list.
                    if (newData != null && newData.Any())
                    {
                        storeList.Clear();
                        // Rows are added from last to first, so the list shows the BLL's order
                        // reversed. Example: rows A, B, C come out as C, B, A.
                        for (int i = newData.Count - 1; i >= 0; i--)
                        {
                            storeList.Add(newData[i]);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Loads all automatic-call rows with an empty filter on a pool thread and replaces
        /// auCallList with them. An empty result keeps the old rows.
        /// </summary>
        public static void DataAuCallQuery(MainWindow mainWindow, ObservableCollection<Auto_Call> auCallList, bool workOrderOrOther = false)
        {
            Task.Run(() =>
            {
                List<Auto_Call> newData = AuCallBLL.GetCallHistoryInfos("");
                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (newData != null && newData.Any())
                    {
                        auCallList.Clear();
                        // Unlike the other loaders here, rows are added in the order the BLL
                        // returns them, not reversed.
                        for (int i = 0; i < newData.Count; i++)
                        {
                            auCallList.Add(newData[i]);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Runs fire-and-forget: the method returns before the update runs, and the caller gets
        /// neither the affected-row count nor any exception from the task. The count only reaches
        /// the log.
        /// </summary>
        public static void UpdateAuCallNotes(Auto_Call auCall, string notes)
        {
            Task.Run(() =>
            {
                int endValue = AuCallBLL.UpdateAuCallNotes(auCall, notes);
                Logger.Info($"更新自动拨打的备注影响行数：{endValue}");
            });
        }

        /// <summary>
        /// Follows the same pattern as UpdateAuCallNotes but passes the whole record. It logs with
        /// the same message text, so the two updates look alike in the log.
        /// </summary>
        public static void UpdateAuCallInfo(Auto_Call auCall)
        {
            Task.Run(() =>
            {
                int endValue = AuCallBLL.UpdateAuCallInfo(auCall);
                Logger.Info($"更新自动拨打的备注影响行数：{endValue}");
            });
        }


        /// <summary>
        /// Loads all automatic-message rows on a pool thread and replaces the list in reversed BLL
        /// order. An empty result leaves the list untouched.
        /// </summary>
        public static void DataAuMessageQuery(MainWindow mainWindow, ObservableCollection<Auto_Messages> auMessageList, bool workOrderOrOther = false)
        {
            Task.Run(() =>
            {
                List<Auto_Messages> newData = AuMessageBLL.GetMessagesInfos("");
                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (newData != null && newData.Any())
                    {
                        auMessageList.Clear();
                        for (int i = newData.Count - 1; i >= 0; i--)
                        {
                            auMessageList.Add(newData[i]);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Unlike the other loaders, the query runs on the calling thread with no Task.Run. Only
        /// the list change goes through the dispatcher, which runs it inline when the caller is
        /// already on the UI thread.
        /// </summary>
        public static void DataSIMnumberQuery(MainWindow mainWindow, ObservableCollection<string> phoneNumberList)
        {

            List<SIMinfo> newData = SIMinfoBLL.GetSIMinfoInfos("");
            mainWindow.Dispatcher.Invoke(() =>
            {
                if (newData != null && newData.Any())
                {
                    phoneNumberList.Clear();
                    for (int i = newData.Count - 1; i >= 0; i--)
                    {
                        // Only the phone number of each SIMinfo row goes into the list, in
                        // reversed order. The ICCID is not kept here.
                        phoneNumberList.Add(newData[i].sim_number);
                    }
                }
            });

        }



        /// <summary>
        /// Loads daily SIM rows for a date range and an optional phone number, sums them for the
        /// summary line, and shows each row with its ICCID replaced by the bound phone number. A
        /// null date passes null through the ?. operator; a set date is sent as a yyyy-MM-dd
        /// string.
        /// </summary>
        public static void DataSIMdailyQuery(MainWindow mainWindow, ObservableCollection<SIMdaily> simDailyList, DateTime? startdate, DateTime? enddate, string phoneNumber)
        {

            Task.Run(() =>
            {
                List<SIMdaily> newData = new List<SIMdaily>();

                List<SIMinfo> simInfos = SIMinfoBLL.GetSIMinfoInfos("");

                // Keyed by iccid, valued by sim_number. The rows
                // below store the ICCID in their sim_number field, and this map turns it back into
                // the bound phone number. ToDictionary throws ArgumentException if two SIMinfo
                // rows share an iccid, so iccid must be unique in SIMinfo.
                Dictionary<string, string> simICCIDtoNumberMap = simInfos.ToDictionary(
                   s => s.iccid,
                   s => s.sim_number
                );
                // A phone number filter is turned into an ICCID, because the daily rows are stored
                // by ICCID. This reverse map needs sim_number to be unique across SIMinfo, since
                // ToDictionary throws ArgumentException on a repeated key.
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    Dictionary<string, string> simNumberToICCIDMap = simInfos.ToDictionary(
                       s => s.sim_number,
                       s => s.iccid
                    );

                    // If the number is bound to no SIM, TryGetValue leaves iccid null, and that
                    // null is passed on as the filter.
                    simNumberToICCIDMap.TryGetValue(phoneNumber, out string iccid);
                    newData = SIMdailyBLL.GetSIMinfoInfos(startdate?.ToString("yyyy-MM-dd"), enddate?.ToString("yyyy-MM-dd"), iccid);
                }
                else
                {
                    // Here phoneNumber is null or empty and is passed as it is, so the query is
                    // not narrowed to one SIM.
                    newData = SIMdailyBLL.GetSIMinfoInfos(startdate?.ToString("yyyy-MM-dd"), enddate?.ToString("yyyy-MM-dd"), phoneNumber);
                }

                // The three totals are summed from the raw rows before the dispatcher step. They
                // use int arithmetic in the default unchecked context, so a sum past int.MaxValue
                // wraps to a negative value instead of throwing.
                int totalSeconds = 0;
                foreach (var item in newData)
                {
                    totalSeconds += item.total_seconds;
                }
                int totalCalls = 0;
                // total_calls counts only calls with talk time above zero, while outgoing_calls
                // counts every outgoing call, as UpdateSIMDailyRecord and InsertSIMDailyRecord
                // write them. This is why the summary shows them as two separate counts.
                foreach (var item in newData)
                {
                    totalCalls += item.total_calls;
                }
                int totaloutgoingCalls = 0;
                foreach (var item in newData)
                {
                    totaloutgoingCalls += item.outgoing_calls;
                }

                mainWindow.Dispatcher.Invoke(() =>
                {
                    // The list is cleared even when the result is empty, unlike the phone book
                    // loader. A range with no rows therefore shows an empty table and a zero
                    // summary.
                    simDailyList.Clear();
                    if (newData != null && newData.Any())
                    {
                        for (int i = newData.Count - 1; i >= 0; i--)
                        {
                            // Each shown row is changed in place: its sim_number becomes the bound
                            // phone number, or the literal 未知 for an ICCID with no SIMinfo row.
                            // After this step the objects in simDailyList no longer carry the
                            // ICCID, and ExportSIMDailyData writes this field out as it now is.
                            if (simICCIDtoNumberMap.TryGetValue(newData[i].sim_number, out string number))
                            {
                                newData[i].sim_number = number;
                            }
                            else
                            {
                                newData[i].sim_number = "未知";
                            }
                            simDailyList.Add(newData[i]);
                        }
                    }
                    // Worked example: rows with 100 s and 25 s give totalSeconds 125, which
                    // secondsConvert shows as 2min5s in the summary.
                    mainWindow.mainWindowViewModel.Call_Statistics_Data = $"总共通话时长{secondsConvert(totalSeconds)},呼出接通次数{totalCalls},呼出总次数{totaloutgoingCalls}";
                });
            });
        }

        /// <summary>
        /// 获取当前月份的通话时长
        /// </summary>
        public static void GetCurrentSIMMonthly(MainWindow mainWindow)
        {
            // The month key uses yyyy-MM, the same format InsertSIMMonthlyRecord writes into
            // stat_month, so the lookup matches rows written during the current month.
            string current_month = DateTime.Now.ToString("yyyy-MM");
            // Setting_SIMselect 0 picks ICCID1; any other value picks ICCID2.
            string sim_number = mainWindow.mainWindowViewModel.Setting_SIMselect == 0 ? mainWindow.mainWindowViewModel.Setting_ICCID1 : mainWindow.mainWindowViewModel.Setting_ICCID2;
            List<SIMmonthly> newData = SIMmonthlyBLL.GetSIMinfoInfos(current_month, sim_number);
            // Only the first matching row is read. The view model is set on the calling thread,
            // not through the dispatcher, and when no row exists the duration becomes 0.
            if (newData.Count > 0)
            {
                mainWindow.mainWindowViewModel.CurrentMonthDuration = newData[0].total_seconds;
            }
            else
            {
                mainWindow.mainWindowViewModel.CurrentMonthDuration = 0;
            }

        }

        /// <summary>
        /// Refreshes the monthly label of each SIM slot whose ICCID is set. The two slots are
        /// handled independently, so an empty ICCID1 does not stop slot 2 from updating.
        /// </summary>
        public static void GetCurrentSIMMonthlyTwo(MainWindow mainWindow)
        {
            string current_month = DateTime.Now.ToString("yyyy-MM");

            string iccid1 = mainWindow.mainWindowViewModel.Setting_ICCID1;
            if (!string.IsNullOrEmpty(iccid1))
            {
                List<SIMmonthly> newMonth1 = SIMmonthlyBLL.GetSIMinfoInfos(current_month, iccid1);
                // When no monthly row exists yet, the label is left as it was rather than reset.
                // GetCurrentSIMMonthly writes 0 in that case instead.
                if (newMonth1.Count > 0)
                {
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.mainWindowViewModel.ICCID1_Monthly_Seconds = "SIM1当月通话时长: " + secondsConvert(newMonth1[0].total_seconds);
                    });
                }
            }

            string iccid2 = mainWindow.mainWindowViewModel.Setting_ICCID2;
            if (!string.IsNullOrEmpty(iccid2))
            {
                List<SIMmonthly> newMonth2 = SIMmonthlyBLL.GetSIMinfoInfos(current_month, iccid2);

                if (newMonth2.Count > 0)
                {
                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.mainWindowViewModel.ICCID2_Monthly_Seconds = "SIM2当月通话时长: " + secondsConvert(newMonth2[0].total_seconds);
                    });
                }
            }
        }

        /// <summary>
        /// Formats a second count as text. Below 60 it is N followed by s; otherwise it is whole
        /// minutes, with the remaining seconds added only when they are not zero. Examples: 45
        /// gives 45s, 120 gives 2min, 125 gives 2min5s. Any negative value is below 60 and comes
        /// out as, for instance, -5s.
        /// </summary>
        public static string secondsConvert(int value)
        {
            int start = value;
            if (start < 60) // 小于1分钟显示秒
            {
                return $"{start}s";
            }
            else
            {
                int minutes = start / 60;
                int seconds = start % 60;

                if (seconds == 0)
                {
                    return $"{minutes}min";
                }
                else
                {
                    return $"{minutes}min{seconds}s";
                }
            }
        }
        /// <summary>
        /// 尝试合并年月格式
        /// </summary>
        private static bool TryCombineToDate(string year, string month, out string result)
        {
            // result is null on every false return. Text that is not a number fails at
            // int.TryParse. Numbers that do not form a date, such as month 13 or 0, make the
            // DateTime constructor throw ArgumentOutOfRangeException, which is caught and turned
            // into false.
            result = null;

            if (!int.TryParse(year, out int y) || !int.TryParse(month, out int m))
            {
                return false;
            }

            try
            {
                var date = new DateTime(y, m, 1);
                // Going through DateTime pads a one-digit month to two digits, so month 7 is
                // written as 07 after the year and a dash.
                result = date.ToString("yyyy-MM");
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads call history for the filter and the whole phone book, then attaches a contact name
        /// to each call before replacing callList_extend. The two queries run one after the other
        /// on pool threads. After each await the method resumes on the captured context, so the
        /// join below runs there.
        /// </summary>
        public static async Task DataCallQueryWithPhoneNameAsync(MainWindow mainWindow, ObservableCollection<Call_historys_extend> callList_extend, string para)
        {
            var callHistory = await Task.Run(() => CallHistoryBLL.GetCallHistoryInfos(para));
            var phoneBook = await Task.Run(() => PhoneBookBll.GetStoreInfos(""));

            // For a mobile number saved twice, the first entry of its group supplies the name. A
            // row with a null Mobile_number would give a null key, which ToDictionary rejects with
            // ArgumentNullException.
            var phoneBookDict = phoneBook
                .GroupBy(p => p.Mobile_number)
                .ToDictionary(g => g.Key, g => g.First());

            // Null fields become empty strings, so the bound columns never show null. A call whose
            // number has no exact match in the phone book gets the name 未知联系人.
            var result = callHistory
                .Select(call => new Call_historys_extend
                {
                    Number = call.Number ?? string.Empty,
                    Time = call.Time ?? string.Empty,
                    Talk_time = call.Talk_time ?? string.Empty,
                    Category = call.Category ?? string.Empty,
                    CallID = call.CallID,
                    PhoneName = phoneBookDict.TryGetValue(call.Number ?? string.Empty, out var phoneBookEntry) ? phoneBookEntry.PhoneName : "未知联系人"
                })
                .ToList();

            await mainWindow.Dispatcher.InvokeAsync(() =>
            {
                // The list is cleared before filling, so an empty result leaves it empty. Rows go
                // in reversed order, as in the other loaders.
                callList_extend.Clear();
                if (result != null && result.Any())
                {
                    for (var i = result.Count - 1; i >= 0; i -= 1)
                    {
                        callList_extend.Add(result[i]);
                    }
                }
            });
        }

        /// <summary>
        /// Saves one finished call, looks up its contact name, logs it, and puts it at the top of
        /// the call list. The database calls run on the calling thread; only the insert into the
        /// list goes through the dispatcher.
        /// </summary>
        public static void DataCallInsert(MainWindow mainWindow, string category, TimeSpan time, string time_start, string number, ObservableCollection<Call_historys_extend> callList_extend)
        {
            // A call shorter than one second but longer than zero is stored as "00:01", so it does
            // not look like an unanswered call. Zero stays "00:00", and longer values are
            // truncated by the format: 1.7 s shows "00:01", 75.9 s shows "01:15". The minutes are
            // whole minutes, so a 65-minute call shows "65:00".
            TimeSpan minTime = (time.TotalSeconds > 0 && time.TotalSeconds < 1) ? TimeSpan.FromSeconds(1) : time;
            string time_end = $"{(int)minTime.TotalMinutes:00}:{minTime:ss}";
            Call_historys newRecord = new Call_historys
            {
                Category = category,
                Number = number,
                Time = time_start,
                Talk_time = time_end
            };

            string phonename = "未知联系人";
            // The number is passed to GetStoreInfos as its search keyword, and the first row
            // returned supplies the name. When no row comes back, the name stays 未知联系人.
            List<Phone_books> phoneNumberList = PhoneBookBll.GetStoreInfos(number);
            if (phoneNumberList.Count > 0)
            {
                phonename = phoneNumberList[0].PhoneName;
            }
            Call_historys_extend newRecord_report_extend = new Call_historys_extend
            {
                Category = category,
                Number = number,
                Time = time_start,
                Talk_time = time_end,
                PhoneName = phonename
            };
            // The log formats the raw time with mm\:ss, which shows only the minutes component. A
            // 65-minute call is therefore logged as 05:00, while Talk_time stores 65:00.
            Logger.Warning($"通话记录插入：对方姓名 {phonename} 对方号码 {number} 开始时间 {time_start} 通话时长 {time:mm\\:ss} 类别 {category}\r\n");

            // The new row is written before the UI insert, and its id goes onto the display item.
            newRecord_report_extend.CallID = CallHistoryBLL.AddCallRecordGetId(newRecord);

            // Inserting at index 0 puts the new call at the top of the list without reloading it.
            // The item already carries the CallID returned above, so it can be batch-deleted right
            // away.
            mainWindow.Dispatcher.Invoke(() =>
            {
                //刷新UI
                callList_extend.Insert(0, newRecord_report_extend);
            });
        }

        /// <summary>
        /// Binds a phone number to an ICCID in SIMinfo. An all-zero ICCID is refused, a known ICCID
        /// is rebound after the user confirms, and an unknown one gets a new row with zero call
        /// counters.
        /// </summary>
        public static void SIMinsertDatabase(MainWindow mainWindow, string number, string iccid, ObservableCollection<string> phoneNumberList)
        {

            int sim_id;
            SIMinfo newRecord;

            // An ICCID made only of '0' characters means no SIM: it gets this notice and nothing
            // is bound.
            if (IsAllZero(iccid))
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未查询到sim卡。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // Only the first matching row is shown and updated, even if more than one row has this
            // ICCID.
            List<SIMinfo> existSIMinfo = SIMinfoBLL.GetsiminfoByIccid(iccid);
            if (existSIMinfo.Count > 0)
            {
                Logger.Warning("该iccid已存在\r\n");
                // The Yes/No box is shown through the dispatcher, and its result is returned to
                // this thread. The method can therefore run off the UI thread and still wait for
                // the answer.
                MessageBoxResult result = mainWindow.Dispatcher.Invoke(() =>
                {
                    return MessageBox.Show(mainWindow, "该iccid已绑定手机号：" + existSIMinfo[0].sim_number + "，是否更新为新号码？", "确认更新", MessageBoxButton.YesNo, MessageBoxImage.Question);
                });

                if (result == MessageBoxResult.Yes)
                {
                    // 用户选择更新
                    SIMinfo siInfo = existSIMinfo[0];
                    // Only sim_number is changed on the fetched row before the row is passed back
                    // to UpdateSIMRecord.
                    siInfo.sim_number = number;

                    string updateSuccess = SIMinfoBLL.UpdateSIMRecord(siInfo);

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        // The BLL reports success as the string Y; any other value counts as
                        // failure.
                        if (updateSuccess == "Y")
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "更新成功。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                        }
                        else
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "更新失败。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                        }
                    });
                }
                else
                {
                    // Choosing No ends the method with no notice.
                    return;
                }

            }
            else
            {
                // 插入新纪录
                newRecord = new SIMinfo
                {
                    sim_number = number,
                    iccid = iccid,
                    sim_total_calls = 0,
                    sim_total_time = 0
                };

                // A returned id above zero counts as success. Zero or less shows the failure
                // notice and leaves phoneNumberList unchanged.
                sim_id = SIMinfoBLL.AddSIMRecordGetId(newRecord);
                Logger.Warning("SIM卡插入：ICCID " + iccid + " 手机号 " + number + "\r\n");

                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (sim_id > 0)
                    {
                        phoneNumberList.Add(newRecord.sim_number);

                        // 显示消息提示框（信息型）
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "绑定成功。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                    }
                    else
                    {
                        // 显示消息提示框（错误型）
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "绑定失败。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                    }
                });
            }
        }


        /// <summary>
        /// Returns true only for a non-empty string made solely of the character 0. Examples: 0000
        /// gives true, 0001 gives false, and null or empty gives false, so a missing ICCID is not
        /// treated as the no-SIM value.
        /// </summary>
        public static bool IsAllZero(string input)
        {
            if (string.IsNullOrEmpty(input)) return false;

            foreach (char c in input)
            {
                if (c != '0') return false;
            }
            return true;
        }


        /// <summary>
        /// For each configured ICCID, shows it in its text box and looks up the bound number.
        /// Exactly one SIMinfo row sets the number in the view model and text box; none or several
        /// clear it and warn the user.
        /// </summary>
        public static void SIMnumberQueryByIccid(MainWindow mainWindow)
        {
            if (!string.IsNullOrEmpty(mainWindow.mainWindowViewModel.Setting_ICCID1))
            {
                Logger.Warning("iccid1:" + mainWindow.mainWindowViewModel.Setting_ICCID1);
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.Phone_iccid1.Text = mainWindow.mainWindowViewModel.Setting_ICCID1;
                    // For slot 1 the database query runs inside the dispatcher call, on the UI
                    // thread. Slot 2 below queries first and dispatches only the UI work.
                    List<SIMinfo> existSIMinfo = SIMinfoBLL.GetsiminfoByIccid(mainWindow.mainWindowViewModel.Setting_ICCID1);
                    // Count must be exactly 1, so two rows with the same ICCID are treated the
                    // same as no binding.
                    if (existSIMinfo.Count == 1)
                    {
                        mainWindow.mainWindowViewModel.Setting_SIM1number = existSIMinfo[0].sim_number;
                        mainWindow.SIM1number.Text = existSIMinfo[0].sim_number;
                    }
                    else
                    {
                        mainWindow.mainWindowViewModel.Setting_SIM1number = null;
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前SIM卡1未绑定手机号码,请前往系统设置绑定号码，否则不能正常使用。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                    }

                });
            }
            if (!string.IsNullOrEmpty(mainWindow.mainWindowViewModel.Setting_ICCID2))
            {
                List<SIMinfo> existSIMinfo2 = SIMinfoBLL.GetsiminfoByIccid(mainWindow.mainWindowViewModel.Setting_ICCID2);
                mainWindow.Dispatcher.Invoke(() =>
                {
                    Logger.Warning("iccid2:" + mainWindow.mainWindowViewModel.Setting_ICCID2);
                    mainWindow.Phone_iccid2.Text = mainWindow.mainWindowViewModel.Setting_ICCID2;
                    if (existSIMinfo2.Count == 1)
                    {
                        mainWindow.mainWindowViewModel.Setting_SIM2number = existSIMinfo2[0].sim_number;
                        mainWindow.SIM2number.Text = existSIMinfo2[0].sim_number;

                    }
                    else
                    {
                        mainWindow.mainWindowViewModel.Setting_SIM2number = null;
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "当前SIM卡2未绑定手机号码,请前往系统设置绑定号码，否则不能正常使用。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                    }
                });
            }

            // Dispatcher.Invoke is synchronous, so both slots are settled by the time this line
            // logs them.
            Logger.Warning("sim1号码" + mainWindow.mainWindowViewModel.Setting_SIM1number + "，sim2号码" + mainWindow.mainWindowViewModel.Setting_SIM2number);


        }

        /// <summary>
        /// Adds one call to today's daily row for the selected SIM, creating the row if needed.
        /// Only category 2 gets past the first check, so every other category leaves the statistics
        /// unchanged.
        /// </summary>
        public static void UpdateOrInsertSIMDaily(MainWindow mainWindow, int category, TimeSpan timeSpan)
        {
            if (category != 2) return; // 如果category不符合预期，直接返回

            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // The key stored in sim_number is the ICCID of the selected slot, not a phone number.
            // DataSIMdailyQuery maps it back to a number for display.
            string number = mainWindow.mainWindowViewModel.Setting_SIMselect == 0 ? mainWindow.mainWindowViewModel.Setting_ICCID1 : mainWindow.mainWindowViewModel.Setting_ICCID2;

            List<SIMdaily> newData = SIMdailyBLL.GetSIMInfoByNumberAndDay(number, today);

            // Exactly one row means an update. No row, or more than one, leads to a new insert.
            if (newData.Count == 1)
            {
                UpdateSIMDailyRecord(newData[0], category, timeSpan); // 更新现有记录
                Logger.Warning("更新现有数据");
            }
            else
            {
                InsertSIMDailyRecord(number, category, timeSpan); // 插入新记录
            }
        }

        /// <summary>
        /// Adds one call to an existing row in memory, then writes the row back. Its only caller
        /// passes category 2, so each call here raises outgoing_calls by one.
        /// </summary>
        private static void UpdateSIMDailyRecord(SIMdaily existingRecord, int category, TimeSpan time)
        {
            // 根据不同通话类型累加计数
            if (category == 1) existingRecord.incoming_calls++;
            else if (category == 2) existingRecord.outgoing_calls++;
            else if (category == 0) existingRecord.missed_calls++;

            // 使用向上取整到整秒
            int durationInSeconds = time > TimeSpan.Zero
                ? (int)Math.Ceiling(time.TotalSeconds)
                : 0;

            // 累加总时长（秒）
            existingRecord.total_seconds += durationInSeconds;

            // 确保通话记录时长大于0才计数
            if (time > TimeSpan.Zero) existingRecord.total_calls++;

            // last_updated is stamped in local time as yyyy-MM-dd HH:mm:ss. Worked example: a 61.4
            // s call adds 62 to total_seconds and 1 to total_calls, while DataCallInsert truncates
            // the same call to 01:01. A zero-length call adds nothing to either field but still
            // counts as outgoing.
            existingRecord.last_updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // 执行数据库更新
            if (SIMdailyBLL.UpdateSIMDaily(existingRecord))
            {
                // A failed update is only logged. The in-memory changes stay on the object, and
                // the caller is not told.
                Logger.Warning(
                    $"SIMDaily更新：SIM卡 {existingRecord.sim_number} 日期 {existingRecord.stat_date} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
            else
            {
                Logger.Warning(
                    $"SIMDaily更新失败：SIM卡 {existingRecord.sim_number} 日期 {existingRecord.stat_date} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
        }

        /// <summary>
        /// Same flow as UpdateOrInsertSIMDaily, keyed by the yyyy-MM month instead of the day. Only
        /// category 2 is counted.
        /// </summary>
        public static void UpdateOrInsertSIMMonthly(MainWindow mainWindow, int category, TimeSpan timeSpan)
        {
            if (category != 2) return;

            string thisMonthly = DateTime.Today.ToString("yyyy-MM");
            string number = mainWindow.mainWindowViewModel.Setting_SIMselect == 0
                ? mainWindow.mainWindowViewModel.Setting_ICCID1
                : mainWindow.mainWindowViewModel.Setting_ICCID2;

            // The month string comes from DateTime.Today, while GetCurrentSIMMonthly uses
            // DateTime.Now. Both give the same yyyy-MM value, so the reader finds the row written
            // here.
            List<SIMmonthly> newData = SIMmonthlyBLL.GetSIMMonthlyInfoByNumberAndMonth(number, thisMonthly);

            if (newData.Count == 1)
            {
                UpdateSIMMonthlyRecord(newData[0], category, timeSpan);
                Logger.Warning("更新月统计数据");
            }
            else
            {
                InsertSIMMonthlyRecord(number, category, timeSpan);
                Logger.Warning("插入月统计数据");
            }
        }

        /// <summary>
        /// Monthly counterpart of UpdateSIMDailyRecord. It rounds the duration up to whole seconds
        /// and raises total_calls only when the time is above zero.
        /// </summary>
        private static void UpdateSIMMonthlyRecord(SIMmonthly existingRecord, int category, TimeSpan time)
        {
            // 根据不同通话类型累加计数
            if (category == 1) existingRecord.incoming_calls++;
            else if (category == 2) existingRecord.outgoing_calls++;
            else if (category == 0) existingRecord.missed_calls++;

            // 使用向上取整到整秒
            int durationInSeconds = time > TimeSpan.Zero
                ? (int)Math.Ceiling(time.TotalSeconds)
                : 0;

            // 累加总时长（秒）
            existingRecord.total_seconds += durationInSeconds;

            // 确保通话记录时长大于0才计数
            if (time > TimeSpan.Zero) existingRecord.total_calls++;

            existingRecord.last_updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // 执行数据库更新
            if (SIMmonthlyBLL.UpdateSIMmonthly(existingRecord))
            {
                Logger.Warning(
                    $"SIMMonthly更新：SIM卡 {existingRecord.sim_number} 月份 {existingRecord.stat_month} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
            else
            {
                Logger.Warning(
                    $"SIMMonthly更新失败：SIM卡 {existingRecord.sim_number} 月份 {existingRecord.stat_month} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
        }

        /// <summary>
        /// Builds the first row of a month from a single call, with each counter set to 1 or 0 by
        /// category and talk time. Example: category 2 with 3.2 s gives outgoing_calls 1,
        /// total_calls 1 and total_seconds 4.
        /// </summary>
        private static void InsertSIMMonthlyRecord(string number, int category, TimeSpan time)
        {
            bool hasTalkTime = time > TimeSpan.Zero;

            // 使用向上取整到整秒
            int durationInSeconds = hasTalkTime
                ? (int)Math.Ceiling(time.TotalSeconds)
                : 0;

            SIMmonthly newRecord = new SIMmonthly
            {
                sim_number = number,
                stat_month = DateTime.Today.ToString("yyyy-MM"), // 月份格式 YYYY-MM
                incoming_calls = category == 1 ? 1 : 0,
                outgoing_calls = category == 2 ? 1 : 0,
                missed_calls = category == 0 ? 1 : 0,
                total_calls = hasTalkTime ? 1 : 0, // 只有实际通话时间大于0才统计通话总数
                total_seconds = durationInSeconds,
                last_updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };

            // An id above zero counts as inserted. Either way the outcome is only logged.
            if (SIMmonthlyBLL.AddSIMRecordGetId(newRecord) > 0)
            {
                Logger.Warning(
                    $"SIMMonthly插入：SIM卡 {newRecord.sim_number} 月份 {newRecord.stat_month} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
            else
            {
                Logger.Warning(
                    $"SIMMonthly插入失败：SIM卡 {newRecord.sim_number} 月份 {newRecord.stat_month} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
        }

        /// <summary>
        /// Daily counterpart of InsertSIMMonthlyRecord. stat_date uses yyyy-MM-dd, the same string
        /// UpdateOrInsertSIMDaily looks up, so the next call that day finds this row. A zero-length
        /// call gives outgoing_calls 1 with total_calls and total_seconds 0.
        /// </summary>
        private static void InsertSIMDailyRecord(string number, int category, TimeSpan time)
        {
            bool hasTalkTime = time > TimeSpan.Zero;

            // 使用向上取整到整秒
            int durationInSeconds = hasTalkTime
                ? (int)Math.Ceiling(time.TotalSeconds)
                : 0;

            SIMdaily newRecord = new SIMdaily
            {
                sim_number = number,
                stat_date = DateTime.Today.ToString("yyyy-MM-dd"),
                incoming_calls = category == 1 ? 1 : 0,
                outgoing_calls = category == 2 ? 1 : 0,
                missed_calls = category == 0 ? 1 : 0,
                total_calls = hasTalkTime ? 1 : 0, // 只有实际通话时间大于0才统计通话总数
                total_seconds = durationInSeconds,
                last_updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };

            if (SIMdailyBLL.AddSIMRecordGetId(newRecord) > 0)
            {
                Logger.Warning(
                    $"SIMDaily插入：SIM卡 {newRecord.sim_number} 日期 {newRecord.stat_date} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
            else
            {
                Logger.Warning(
                    $"SIMDaily插入失败：SIM卡 {newRecord.sim_number} 日期 {newRecord.stat_date} 通话类别 {category} 通话时长 {time:mm\\:ss}\r\n");
            }
        }

        /// <summary>
        /// Stores one recording row on the calling thread, then reports the result through the
        /// dispatcher; an id above zero counts as saved. Unlike DataCallInsert there is no
        /// one-second minimum, so a 0.4 s recording is stored as 00:00.
        /// </summary>
        public static void DataTapeInsert(MainWindow mainWindow, string filename, string filepath, TimeSpan time, string time_start, string number)
        {
            // Duration uses the mm:ss format with whole minutes, like Talk_time in call records.
            Recordings newRecord = new Recordings
            {
                RecordName = filename,
                Number = number,
                Time = time_start,
                Duration = $"{(int)time.TotalMinutes:00}:{time:ss}",
                FilePath = filepath
            };

            Logger.Warning($"录音记录插入：文件名 {filename} 对方号码 {number} 开始时间 {time_start} 通话时长 {time:mm\\:ss} 文件路径{filepath}\r\n");

            int RecordingNewId = recordingBLL.AddCallRecordGetId(newRecord);

            mainWindow.Dispatcher.Invoke(() =>
            {
                if (RecordingNewId > 0)
                {
                    // 显示消息提示框（信息型）
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "录音成功。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
                else
                {
                    // 显示消息提示框（错误型）
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "录音失败。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
            });


        }


        public static void DataCallTip(MainWindow mainWindow, string value)
        {
        }

        /// <summary>
        /// 通话记录查询
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <param name="callList"></param>
        /// <param name="workOrderOrOther"></param>
        public static void DataCallQuery(MainWindow mainWindow, ObservableCollection<Call_historys> callList, bool workOrderOrOther = false)
        {
            // Loads every call row, without contact names, into the plain Call_historys list. An
            // empty result keeps the old rows, and new rows go in reversed order.
            Task.Run(() =>
            {
                List<Call_historys> newData = CallHistoryBLL.GetCallHistoryInfos("");
                mainWindow.Dispatcher.Invoke(() =>
                {
                    if (newData != null && newData.Any())
                    {
                        callList.Clear();
                        for (int i = newData.Count - 1; i >= 0; i--)
                        {
                            callList.Add(newData[i]);
                        }
                    }
                });
            });
        }


        /// <summary>
        /// Works like DataCallQueryWithPhoneNameAsync but for messages, and all on one pool thread:
        /// both queries and the name join run there, then one dispatcher call clears and refills
        /// the list in reversed order. Unlike the call version, message fields are copied as they
        /// are, nulls included.
        /// </summary>
        public static void DataMessageQuery(MainWindow mainWindow, ObservableCollection<Messages_extend> messageList, string para)
        {

            Task.Run(() =>
            {
                var messages = messageBLL.GetMessagesInfos(para);
                var phoneBook = PhoneBookBll.GetStoreInfos("");

                var phoneBookDict = phoneBook
                    .GroupBy(p => p.Mobile_number)
                    .ToDictionary(g => g.Key, g => g.First());

                var result = messages.Select(message => new Messages_extend
                {
                    Number = message.Number,
                    Timestamp = message.Timestamp,
                    Content = message.Content,
                    MessageId = message.MessageId,
                    PhoneName = phoneBookDict.TryGetValue(message.Number ?? string.Empty, out var phoneBookEntry) ? phoneBookEntry.PhoneName : "未知联系人"
                }).ToList();

                mainWindow.Dispatcher.Invoke(() =>
                {
                    messageList.Clear();
                    if (result != null && result.Any())
                    {
                        for (var i = result.Count - 1; i >= 0; i -= 1)
                        {
                            messageList.Add(result[i]);
                        }
                    }
                });
            });
        }


        /// <summary>
        /// Loads recordings for a date range and filter, names them from the phone book, and drops
        /// each row whose file is no longer on disk. The IDs of dropped rows are passed to
        /// LogicDeleteRecoedId together in one call.
        /// </summary>
        public static void DataTapeQuery(MainWindow mainWindow, ObservableCollection<Recordings_extend> tapeList_extend, DateTime? startdate, DateTime? enddate, string para)
        {

            Task.Run(() =>
            {
                var recordings = recordingBLL.GetRecordingInfos(startdate?.ToString("yyyy-MM-dd"), enddate?.ToString("yyyy-MM-dd"), para);
                var phoneBook = PhoneBookBll.GetStoreInfos("");

                var phoneBookDict = phoneBook
                    .GroupBy(p => p.Mobile_number)
                    .ToDictionary(g => g.Key, g => g.First());

                List<int> delIds = new List<int>();
                int deletedFilesCount = 0;

                var result = recordings
                    .Select(record =>
                    {
                        var recordingExtend = new Recordings_extend
                        {
                            Number = record.Number,
                            Time = record.Time,
                            FilePath = record.FilePath,
                            Duration = record.Duration,
                            RecordName = record.RecordName,
                            RecordID = record.RecordID,
                            PhoneName = phoneBookDict.TryGetValue(record.Number ?? string.Empty, out var phoneBookEntry)
                                ? phoneBookEntry.PhoneName
                                : "未知联系人"
                        };

                        // File.Exists returns false for a null, empty or unreadable path, so such
                        // rows are dropped and deleted too. The list and counter are filled inside
                        // Select, which runs only when ToList below enumerates it, so both are
                        // complete before delIds is checked.
                        if (!File.Exists(recordingExtend.FilePath))
                        {
                            delIds.Add(recordingExtend.RecordID);
                            deletedFilesCount++;
                            return null;
                        }

                        return recordingExtend;
                    })
                    .Where(r => r != null)
                    .ToList();

                if (delIds.Any())
                {
                    // Any reply other than Y shows a failure notice. The rows with missing files
                    // are still left out of the list.
                    string delStatus = recordingBLL.LogicDeleteRecoedId(delIds);
                    if (delStatus != "Y")
                    {
                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "部分文件删除失败", true,
                                Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                        });
                    }
                }

                mainWindow.Dispatcher.Invoke(() =>
                {
                    tapeList_extend.Clear();
                    if (result != null && result.Any())
                    {
                        for (var i = result.Count - 1; i >= 0; i -= 1)
                        {
                            tapeList_extend.Add(result[i]);
                        }

                        // This notice sits inside the non-empty branch. When every recording's
                        // file is missing, the rows are removed and no notice is shown.
                        if (deletedFilesCount > 0)
                        {
                            mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"已自动删除 {deletedFilesCount} 个不存在的录音文件", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);

                        }
                    }

                });
            });
        }

        /// <summary>
        /// 友好型电话簿修改
        /// </summary>
        public static void DataPhoneSave(MainWindow mainWindow, ObservableCollection<Phone_books> SelectPhonebook)
        {
            // Only the first item of the collection is saved; an empty collection passes null to
            // UpdatePhoneBook. The notice is shown on the calling thread, without the dispatcher.
            bool save = PhoneBookBll.UpdatePhoneBook(SelectPhonebook.FirstOrDefault());
            if (save)
            {
                // 显示消息提示框（信息型）
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, "保存成功。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                // 显示消息提示框（错误型）
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "保存失败。", true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Stores one message stamped with the current local time from DateTime.ToString(). That
        /// format follows the current culture, not the fixed yyyy-MM-dd pattern used for the
        /// statistics tables.
        /// </summary>
        public static void DataMessageInsert(string phoneNumber, string message)
        {
            Messages newMessage = new Messages
            {
                Number = phoneNumber,
                Content = message,
                Timestamp = DateTime.Now.ToString()
            };
            int endValue = messageBLL.AddMessagesGetId(newMessage);
        }


        /// <summary>
        /// Deletes all checked contacts in one BLL call. Only on a Y reply are they removed from
        /// the list; on failure the list and the selection stay as they were.
        /// </summary>
        public static void BatchDeletePhoneInfo(MainWindow mainWindow, ObservableCollection<Phone_books> storeList)
        {
            // ToList takes a snapshot of the selection, so removing items from storeList below
            // does not change the collection being looped over.
            var selectedItems = storeList.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何联系人", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.PeopleID).ToList();
            string result = PhoneBookBll.LogicDeletePhoneId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        storeList.Remove(item);
                    }
                });

                Logger.Warning("删除成功");
                // The notice is raised on the calling thread; only the removal goes through
                // Dispatcher.Invoke. The count shown is the number of items selected.
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 个联系人",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                Logger.Warning("删除失败");
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Uses the same selection snapshot, single delete call and Y check as
        /// BatchDeletePhoneInfo, keyed by CallID. Rows added through DataCallInsert carry the id
        /// from AddCallRecordGetId, so they can be deleted in the same session.
        /// </summary>
        public static void BatchDeleteCallInfo(MainWindow mainWindow, ObservableCollection<Call_historys_extend> callList_extend)
        {
            var selectedItems = callList_extend.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.CallID).ToList();
            string result = CallHistoryBLL.LogicDeleteCallId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        callList_extend.Remove(item);
                    }
                });

                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条通话记录",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Same pattern as BatchDeletePhoneInfo, keyed by Au_Callid.
        /// </summary>
        public static void BatchDeleteAuCallInfo(MainWindow mainWindow, ObservableCollection<Auto_Call> auCallList)
        {
            var selectedItems = auCallList.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.Au_Callid).ToList();
            string result = AuCallBLL.LogicDeleteCallId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        auCallList.Remove(item);
                    }
                });

                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条记录",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Same pattern as BatchDeletePhoneInfo, keyed by Au_MessageId.
        /// </summary>
        public static void BatchDeleteAuMessageInfo(MainWindow mainWindow, ObservableCollection<Auto_Messages> auMessageList)
        {
            var selectedItems = auMessageList.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.Au_MessageId).ToList();
            string result = AuMessageBLL.LogicDeleteMessageId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        auMessageList.Remove(item);
                    }
                });

                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条记录",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// After a successful delete, the summary is recomputed from the rows still in the list.
        /// Example: with rows of 60 s and 30 s, deleting the 60 s row leaves 30s. This summary
        /// leaves out the outgoing total shown by DataSIMdailyQuery.
        /// </summary>
        public static void BatchDeleteSIMdailyInfo(MainWindow mainWindow, ObservableCollection<SIMdaily> simdailyList)
        {
            var selectedItems = simdailyList.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.id).ToList();
            string result = SIMdailyBLL.LogicDeleteSIMId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        simdailyList.Remove(item);
                    }
                });

                int totalSeconds = 0;
                foreach (var item in simdailyList)
                {
                    totalSeconds += item.total_seconds;
                }
                int totalCalls = 0;
                foreach (var item in simdailyList)
                {
                    totalCalls += item.total_calls;
                }

                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条记录",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                mainWindow.mainWindowViewModel.Call_Statistics_Data =
                    $"总共通话时长{secondsConvert(totalSeconds)},通话次数{totalCalls}";
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Same pattern as BatchDeletePhoneInfo, keyed by MessageId.
        /// </summary>
        public static void BatchDeleteMessageInfo(MainWindow mainWindow, ObservableCollection<Messages_extend> messageList_extend)
        {
            var selectedItems = messageList_extend.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.MessageId).ToList();
            string result = messageBLL.LogicDeleteMessageId(idsToDelete);

            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        messageList_extend.Remove(item);
                    }
                });

                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条短信记录",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Deletes the audio files of the checked recordings first, then their rows. A file that
        /// fails to delete shows its own notice and the loop goes on. A path that is empty or
        /// already missing is skipped and not counted.
        /// </summary>
        public static void BatchDeleteRecordInfo(MainWindow mainWindow, ObservableCollection<Recordings_extend> tapeList_extend)
        {
            var selectedItems = tapeList_extend.Where(item => item.IsSelected).ToList();

            if (selectedItems.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何数据",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 批量删除操作
            var idsToDelete = selectedItems.Select(item => item.RecordID).ToList();

            // 删除文件
            int deletedFilesCount = 0;
            foreach (var item in selectedItems)
            {
                if (!string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath))
                {
                    try
                    {
                        File.Delete(item.FilePath);
                        deletedFilesCount++;
                    }
                    catch (Exception ex)
                    {
                        mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2,
                            $"删除文件失败: {item.FilePath}, 错误: {ex.Message}", true, Visibility.Visible,
                            Visibility.Visible, "确认", "关闭", true, true, "", true);
                    }
                }
            }

            // 删除记录
            string result = recordingBLL.LogicDeleteRecoedId(idsToDelete);

            // The files are already gone at this point, so a failed database delete leaves rows
            // whose files no longer exist. DataTapeQuery drops such rows and deletes them the next
            // time it loads.
            if (result == "Y")
            {
                mainWindow.Dispatcher.Invoke(() =>
                {
                    foreach (var item in selectedItems)
                    {
                        tapeList_extend.Remove(item);
                    }
                });
                Logger.Warning("删除成功");
                // Example: 3 checked rows, one of whose files was already missing, give a notice
                // of 3 records and 2 files.
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功删除 {selectedItems.Count} 条录音记录,{deletedFilesCount}个文件",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                Logger.Warning("删除失败");
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "删除失败", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }

        /// <summary>
        /// Copies each checked merge entry into a new automatic-call row with status 0 and empty
        /// time, talk time and sound, saves it, and appends it to auCallList. The work runs on the
        /// calling thread, and the list is changed directly, not through the dispatcher.
        /// </summary>
        public static void ImportAuCallInfo(MainWindow mainWindow, ObservableCollection<Auto_Merge> auMergeList, ObservableCollection<Auto_Call> auCallList)
        {
            foreach (var item in auMergeList)
            {
                if (item.IsSelected)
                {
                    Auto_Call newAuCall = new Auto_Call
                    {
                        Au_number = item.au_number,
                        Au_time = null,
                        Au_Talktime = null,
                        Au_sound = null,
                        Au_phoneName = item.au_phoneName,
                        Au_Status = "0",
                        _isSelected = false
                    };

                    // 插入自动拨打记录
                    int AuCallNewId = AuCallBLL.AddCallRecordGetId(newAuCall);
                    // Appending keeps the merge order, so checked entries A then B end up as A, B
                    // at the bottom of the list.
                    auCallList.Add(newAuCall);

                }
            }

        }

        /// <summary>
        /// Each checked entry is inserted at index 0, so the selection appears reversed: entries A
        /// then B end up as B, A at the top of the list.
        /// </summary>
        public static void ImportAuMessageInfo(MainWindow mainWindow, ObservableCollection<Auto_Merge> auMergeList, ObservableCollection<Auto_Messages> auMessageList)
        {
            foreach (var item in auMergeList)
            {
                if (item.IsSelected)
                {
                    Auto_Messages newAuMessage = new Auto_Messages
                    {
                        Au_Number = item.au_number,
                        Au_PhoneName = item.au_phoneName
                    };

                    // 插入自动短信记录
                    AuMessageBLL.AddMessagesGetId(newAuMessage);
                    auMessageList.Insert(0, newAuMessage);

                }
            }

        }

        /// <summary>
        /// Writes the contact, number and notes of every automatic-call row, checked or not, to an
        /// .xlsx file the user picks. List item i goes to sheet row i + 2, under the header in row
        /// 1.
        /// </summary>
        public static void ExportAuCallData(MainWindow mainWindow, ObservableCollection<Auto_Call> auCallList)
        {
            if (auCallList == null || auCallList.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "没有数据可导出",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel 文件 (*.xlsx)|*.xlsx",
                Title = "保存统计数据",
                FileName = "自动拨打数据_" + DateTime.Now.ToString("yyyyMMddHHmmss"),
            };

            // ShowDialog returns true only for OK. Cancel or closing gives false or null, and
            // nothing is written.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (var workbook = new XLWorkbook())
                    {
                        var worksheet = workbook.Worksheets.Add("统计");

                        // 写入标题行
                        worksheet.Cell(1, 1).Value = "联系人";
                        worksheet.Cell(1, 2).Value = "号码";
                        worksheet.Cell(1, 3).Value = "备注";
                        var headerRange = worksheet.Range(1, 1, 1, 3);

                        headerRange.Style.Font.Bold = true;
                        headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                        headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                        for (int i = 0; i < auCallList.Count; i++)
                        {
                            var item = auCallList[i];
                            var row = i + 2;
                            worksheet.Cell(row, 1).Value = item.Au_PhoneName;
                            worksheet.Cell(row, 2).Value = item.Au_Number;
                            worksheet.Cell(row, 3).Value = item.Au_Notes;
                        }

                        // 自动调整列宽
                        worksheet.Columns().AdjustToContents();
                        // Setting Width after AdjustToContents gives every column a fixed width of
                        // 25, replacing the adjusted widths. The other exports here do the same.
                        worksheet.Columns().Width = 25;

                        workbook.SaveAs(saveFileDialog.FileName);
                    }

                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功导出{auCallList.Count}条SIM统计数据",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
                catch (Exception ex)
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, $"导出失败: {ex.Message}",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
            }

        }


        /// <summary>
        /// Writes the rows as shown in the list, so the SIM column holds the phone number or 未知 set
        /// by DataSIMdailyQuery, not the ICCID. Column 3 holds the secondsConvert text, so a
        /// spreadsheet cannot sum it as a number.
        /// </summary>
        public static void ExportSIMDailyData(MainWindow mainWindow, ObservableCollection<SIMdaily> simdailyList)
        {
            if (simdailyList == null || simdailyList.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "没有数据可导出",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel 文件 (*.xlsx)|*.xlsx",
                Title = "保存统计数据",
                FileName = "SIM统计数据_" + DateTime.Now.ToString("yyyyMMddHHmmss"),
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    using (var workbook = new XLWorkbook())
                    {
                        var worksheet = workbook.Worksheets.Add("SIM日统计");

                        // 写入标题行
                        worksheet.Cell(1, 1).Value = "SIM号码";
                        worksheet.Cell(1, 2).Value = "统计日期";
                        worksheet.Cell(1, 3).Value = "通话总时长";
                        worksheet.Cell(1, 4).Value = "呼出接通次数";
                        worksheet.Cell(1, 5).Value = "呼出总次数";
                        var headerRange = worksheet.Range(1, 1, 1, 5);

                        headerRange.Style.Font.Bold = true;
                        headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                        headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                        for (int i = 0; i < simdailyList.Count; i++)
                        {
                            var item = simdailyList[i];
                            var row = i + 2;
                            worksheet.Cell(row, 1).Value = item.sim_number;
                            worksheet.Cell(row, 2).Value = item.stat_date;
                            worksheet.Cell(row, 3).Value = secondsConvert(item.total_seconds);
                            worksheet.Cell(row, 4).Value = item.total_calls;
                            worksheet.Cell(row, 5).Value = item.outgoing_calls;
                        }

                        // The totals are recomputed from the list: the same three sums as in
                        // DataSIMdailyQuery, with the same unchecked int addition.
                        int totalSeconds = 0;
                        foreach (var item in simdailyList)
                        {
                            totalSeconds += item.total_seconds;
                        }
                        int totalCalls = 0;
                        foreach (var item in simdailyList)
                        {
                            totalCalls += item.total_calls;
                        }
                        int totaloutgoingCalls = 0;
                        foreach (var item in simdailyList)
                        {
                            totaloutgoingCalls += item.outgoing_calls;
                        }

                        // The total row follows the data directly. Example: 3 rows fill sheet rows
                        // 2 to 4, and the total goes in row 5, merged across columns 1 to 5.
                        var totalrow = simdailyList.Count + 2;

                        // 在最后追加总计行
                        worksheet.Cell(totalrow, 1).Value =
                            $"总共通话时长{secondsConvert(totalSeconds)},呼出接通次数{totalCalls},呼出总次数{totaloutgoingCalls}";
                        worksheet.Cell(totalrow, 1).Style.Font.Bold = true;
                        worksheet.Cell(totalrow, 1).Style.Fill.BackgroundColor = XLColor.LightGreen;

                        // 合并总计行
                        var totalRange = worksheet.Range(totalrow, 1, totalrow, 5);
                        totalRange.Merge();
                        worksheet.Cell(totalrow, 1).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                        // 自动调整列宽
                        worksheet.Columns().AdjustToContents();
                        worksheet.Columns().Width = 25;

                        workbook.SaveAs(saveFileDialog.FileName);
                    }

                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功导出{simdailyList.Count}条SIM统计数据",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
                catch (Exception ex)
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, $"导出失败: {ex.Message}",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
            }
        }

        /// <summary>
        /// Exports the checked contacts as vCard or Excel, chosen by the extension of the picked
        /// path. The default file name carries the date as yyyyMMdd, and DefaultExt supplies .vcf
        /// when the user types a name without an extension.
        /// </summary>
        public static void ExportSelectedToVcf(MainWindow mainWindow, ObservableCollection<Phone_books> storeList)
        {
            var selectedContacts = storeList.Where(item => item.IsSelected).ToList();
            if (selectedContacts.Count == 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "未选择任何联系人",
                    true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                return;
            }

            // 创建SaveFileDialog对象
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "vCard Files (*.vcf)|*.vcf|Excel Files (*.xlsx)|*.xlsx",
                DefaultExt = ".vcf",
                FileName = $"contacts_{DateTime.Now:yyyyMMdd}"
            };

            // 显示对话框并获取用户的输入路径
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // ToLower makes the check case-insensitive, so a name ending in .VCF is
                    // treated as .vcf.
                    string fileExtension = Path.GetExtension(saveFileDialog.FileName).ToLower();

                    // The format follows the extension the user ends up with, not which filter was
                    // selected. Any other extension writes nothing and reports nothing.
                    if (fileExtension == ".vcf")
                    {
                        ExportToVcf(selectedContacts, saveFileDialog.FileName);
                    }
                    else if (fileExtension == ".xlsx")
                    {
                        ExportToExcel(selectedContacts, saveFileDialog.FileName);
                    }
                    else
                    {
                        return;
                    }
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"成功导出{selectedContacts.Count}个联系人",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
                catch (Exception ex)
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, $"导出失败: {ex.Message}",
                        true, Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
            }
        }

        /// <summary>
        /// Writes one VERSION 3.0 card per contact, with the name quoted-printable encoded and the
        /// mobile number as it is. The file is UTF-8 without a byte order mark. ParseVCard and
        /// DecodeQuotedPrintable read this layout back, so an exported file can be imported again.
        /// </summary>
        private static void ExportToVcf(List<Phone_books> contacts, string filePath)
        {
            var sb = new StringBuilder();

            foreach (var contact in contacts)
            {
                sb.AppendLine("BEGIN:VCARD");
                sb.AppendLine("VERSION:3.0");
                string encodedFN = EncodeQuotedPrintable(contact.PhoneName);
                sb.AppendLine($"FN;CHARSET=UTF-8;ENCODING=QUOTED-PRINTABLE:{encodedFN}");
                sb.AppendLine($"TEL;TYPE=CELL:{contact.Mobile_number}");
                sb.AppendLine("END:VCARD");
            }

            // File.WriteAllText replaces any existing file at the path.
            File.WriteAllText(filePath, sb.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Uses the same nine columns, in the same order, as DownPhoneBookTemplate and
        /// ImportFromExcel, so an exported sheet can be imported again. Only the checked contacts
        /// reach here.
        /// </summary>
        private static void ExportToExcel(List<Phone_books> contacts, string filePath)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("联系人信息");

                // 写入标题行
                worksheet.Cell(1, 1).Value = "姓名";
                worksheet.Cell(1, 2).Value = "移动电话";
                worksheet.Cell(1, 3).Value = "固定电话";
                worksheet.Cell(1, 4).Value = "关系";
                worksheet.Cell(1, 5).Value = "公司名称";
                worksheet.Cell(1, 6).Value = "公司网址";
                worksheet.Cell(1, 7).Value = "公司邮箱";
                worksheet.Cell(1, 8).Value = "生日";
                worksheet.Cell(1, 9).Value = "备注";
                var headerRange = worksheet.Range(1, 1, 1, 9);

                headerRange.Style.Font.Bold = true;
                headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                for (int i = 0; i < contacts.Count; i++)
                {
                    var contact = contacts[i];
                    var row = i + 2;
                    worksheet.Cell(row, 1).Value = contact.PhoneName;
                    worksheet.Cell(row, 2).Value = contact.Mobile_number;
                    worksheet.Cell(row, 3).Value = contact.Office_number;
                    worksheet.Cell(row, 4).Value = contact.Relation;
                    worksheet.Cell(row, 5).Value = contact.Company_Name;
                    worksheet.Cell(row, 6).Value = contact.Company_web;
                    worksheet.Cell(row, 7).Value = contact.Company_email;
                    worksheet.Cell(row, 8).Value = contact.Birthday;
                    worksheet.Cell(row, 9).Value = contact.Notes;
                }

                // 自动调整列宽
                worksheet.Columns().AdjustToContents();
                worksheet.Columns().Width = 25;

                workbook.SaveAs(filePath);
            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the text. Printable ASCII from 33 to 126 stays as it is,
        /// except = (61); every other byte becomes = plus two uppercase hex digits. Example: A B
        /// becomes A=20B, = becomes =3D, and each non-ASCII character becomes one =XX group per
        /// UTF-8 byte.
        /// </summary>
        private static string EncodeQuotedPrintable(string input)
        {
            // A null or empty name gives an empty FN value.
            if (string.IsNullOrEmpty(input)) return string.Empty;

            // 转换为 UTF-8 字节数组
            byte[] bytes = Encoding.UTF8.GetBytes(input);

            StringBuilder sb = new StringBuilder();

            foreach (byte b in bytes)
            {
                // 检查是否是 QUOTED-PRINTABLE 编码的保留字符或控制字符
                if ((b >= 33 && b <= 126) && b != 61 /* '=' */)
                {
                    sb.Append((char)b); // 直接添加可打印的 ASCII 字符
                }
                else
                {
                    sb.Append($"={b:X2}"); // 将字节编码为十六进制
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Builds a header-only workbook with the nine phone book columns, then asks where to save
        /// it; cancelling discards it. Errors are only logged, with no notice to the user.
        /// </summary>
        public static void DownPhoneBookTemplate(MainWindow mainWindow)
        {
            try
            {
                // 创建新的Excel工作簿
                using (var workbook = new XLWorkbook())
                {
                    // 添加工作表
                    var worksheet = workbook.Worksheets.Add("联系人信息");

                    // 写入标题行
                    worksheet.Cell(1, 1).Value = "姓名";
                    worksheet.Cell(1, 2).Value = "移动电话";
                    worksheet.Cell(1, 3).Value = "固定电话";
                    worksheet.Cell(1, 4).Value = "关系";
                    worksheet.Cell(1, 5).Value = "公司名称";
                    worksheet.Cell(1, 6).Value = "公司网址";
                    worksheet.Cell(1, 7).Value = "公司邮箱";
                    worksheet.Cell(1, 8).Value = "生日";
                    worksheet.Cell(1, 9).Value = "备注";
                    var headerRange = worksheet.Range(1, 1, 1, 9);

                    headerRange.Style.Font.Bold = true;
                    headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                    headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                    // 自动调整列宽
                    worksheet.Columns().AdjustToContents();
                    worksheet.Columns().Width = 25; // 设置固定宽度为25个字符宽度



                    // 弹出收集文件名和路径操作小窗口，加载对应的生成文件的路径下
                    SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        Filter = "Excel 文件 (*.xlsx)|*.xlsx",
                        Title = "保存 Excel 文件",
                        FileName = "联系人信息_" + DateTime.Now.ToString("yyyyMMddHHmmss"),
                    };

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // 保存工作簿
                        workbook.SaveAs(saveFileDialog.FileName);
                        Logger.Info("电话簿导入模版Excel 文件生成成功！");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("生成 Excel 文件时出错: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes a two-column header template, name then mobile number, as CSV or .xlsx according
        /// to the chosen extension. DefaultExt xlsx applies when the typed name has no extension.
        /// Any other extension only logs a warning and writes nothing.
        /// </summary>
        public static void DownAuCallTemplate(MainWindow mainWindow)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Filter = "CSV 文件 (*.csv)|*.csv|Excel 文件 (*.xlsx)|*.xlsx",
                    Title = "保存文件",
                    FileName = "模版信息_" + DateTime.Now.ToString("yyyyMMddHHmmss"),
                    DefaultExt = "xlsx" // 默认扩展名设为 xlsx
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    string extension = Path.GetExtension(saveFileDialog.FileName).ToLower();

                    // The CSV is written with Encoding.UTF8, which emits a byte order mark.
                    // ImportFromCsvAsync opens files as GB2312 but with byte order mark detection
                    // on, so this template is read back as UTF-8.
                    if (extension == ".csv")
                    {
                        // 生成 CSV 格式的模板
                        using (var streamWriter = new StreamWriter(saveFileDialog.FileName, false, Encoding.UTF8))
                        using (var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture, false))
                        {
                            // 写入标题行（仅姓名和移动电话）
                            csvWriter.WriteField("姓名");
                            csvWriter.WriteField("移动电话");
                            // NextRecord ends the header row; no data rows follow.
                            csvWriter.NextRecord();
                        }
                        Logger.Info("CSV 格式电话簿模板生成成功！");
                    }
                    else if (extension == ".xlsx")
                    {
                        // 生成 Excel 格式的模板
                        using (var workbook = new XLWorkbook())
                        {
                            var worksheet = workbook.Worksheets.Add("联系人信息");

                            // 写入标题行（仅姓名和移动电话）
                            worksheet.Cell(1, 1).Value = "姓名";
                            worksheet.Cell(1, 2).Value = "移动电话";

                            // 标题行样式
                            var headerRange = worksheet.Range(1, 1, 1, 2);
                            headerRange.Style.Font.Bold = true;
                            headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                            headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

                            // 自动调整列宽
                            worksheet.Columns().AdjustToContents();
                            worksheet.Columns().Width = 25;

                            workbook.SaveAs(saveFileDialog.FileName);
                        }
                        Logger.Info("XLSX 格式电话簿模板生成成功！");
                    }
                    else
                    {
                        Logger.Warning("不支持的文件格式，仅支持 .csv 和 .xlsx 格式");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("生成联系人文件时出错: " + ex.Message);
            }
        }
        /// <summary>
        /// Imports contacts from a .vcf or .xlsx file into the database and the top of storeList;
        /// any other extension does nothing. Read and parse errors are logged and shown in a plain
        /// message box.
        /// </summary>
        public static void ImportPhoneInfo(MainWindow mainWindow, ObservableCollection<Phone_books> storeList)
        {
            // 使用打开文件对话框读取路径
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "vCard Files (*.vcf)|*.vcf|Excel Files (*.xlsx)|*.xlsx",
                Title = "Select a File"
            };

            // 确保用户选择了文件路径
            if (openFileDialog.ShowDialog() == true)
            {
                string filePath = openFileDialog.FileName;
                // 确保指定的文件存在
                if (File.Exists(filePath))
                {
                    // 使用 File.ReadAllText() 来读文件
                    try
                    {
                        string fileExtension = Path.GetExtension(filePath).ToLower();

                        if (fileExtension == ".vcf")
                        {
                            // The file is read as UTF-8, matching what ExportToVcf writes.
                            string vCard = File.ReadAllText(filePath, Encoding.UTF8);

                            // 解析vCard内容
                            List<VCardData> dataList = ParseVCard(vCard);

                            // 打印结果
                            PrintParsedData(mainWindow, dataList, storeList);
                        }
                        else if (fileExtension == ".xlsx")
                        {
                            ImportFromExcel(mainWindow, filePath, storeList);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("导入文件时出错: " + ex.Message);
                        MessageBox.Show("导入文件时出错！");
                    }
                }
                else
                {
                    MessageBox.Show("文件不存在！");
                    Logger.Error("电话簿导入数据失败，文件不存在！");
                }

            }
        }
        /// <summary>
        /// Reads rows from the first sheet starting at row 2 and stops at the first row whose
        /// column 1 is empty, so a blank name ends the import even if rows follow. Each row is
        /// saved and inserted at the top of storeList, so the last sheet row ends up first.
        /// </summary>
        private static void ImportFromExcel(MainWindow mainWindow, string filePath, ObservableCollection<Phone_books> storeList)
        {
            using (var workbook = new XLWorkbook(filePath))
            {
                var worksheet = workbook.Worksheet(1);
                // index is one less than the sheet row being read. Example: rows 2 to 4 filled and
                // row 5 empty ends with index 4, reported as 3 rows.
                int index = 1;

                // 从第二行开始读取数据（跳过标题）
                while (!worksheet.Cell(index + 1, 1).IsEmpty())
                {
                    var phoneBook = new Phone_books
                    {
                        PhoneName = worksheet.Cell(index + 1, 1).GetValue<string>(),
                        Mobile_number = worksheet.Cell(index + 1, 2).GetValue<string>(),
                        Office_number = worksheet.Cell(index + 1, 3).GetValue<string>(),
                        Relation = worksheet.Cell(index + 1, 4).GetValue<string>(),
                        Company_Name = worksheet.Cell(index + 1, 5).GetValue<string>(),
                        Company_web = worksheet.Cell(index + 1, 6).GetValue<string>(),
                        Company_email = worksheet.Cell(index + 1, 7).GetValue<string>(),
                        Birthday = worksheet.Cell(index + 1, 8).GetValue<string>(),
                        Notes = worksheet.Cell(index + 1, 9).GetValue<string>()
                    };
                    index += 1;

                    // 执行插入数据库操作
                    int endValue = PhoneBookBll.AddPhoneBookGetId(phoneBook);

                    // 插入表格前端
                    storeList.Insert(0, phoneBook);
                }


                // The count is of rows read; it does not depend on what AddPhoneBookGetId returns.
                // A sheet with an empty row 2 shows the failure notice.
                if (index > 1)
                {

                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"{index - 1}条信息插入成功！", true,
                        Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
                else
                {
                    mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "信息插入失败！", true, Visibility.Visible,
                        Visibility.Visible, "确认", "关闭", true, true, "", true);
                }
            }
        }
        // 解析vCard内容方法
        private static List<VCardData> ParseVCard(string vCardContent)
        {
            // Reads the text line by line and keeps only FN and TEL. The fields are reset at each
            // BEGIN:VCARD and a card is emitted at each END:VCARD, so a card without FN or TEL
            // yields an empty string for that field.
            var result = new List<VCardData>();
            string fullName = string.Empty;
            string phoneNumber = string.Empty;

            using (StringReader reader = new StringReader(vCardContent))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // 判断是否开始解析新名片数据
                    if (line.StartsWith("BEGIN:VCARD"))
                    {
                        fullName = string.Empty;
                        phoneNumber = string.Empty;
                    }
                    // 找到FN（Full Name）
                    else if (line.StartsWith("FN"))
                    {
                        // Split(':')[1] keeps only the text between the first and second colon. A
                        // line starting with FN but holding no colon throws
                        // IndexOutOfRangeException, which ImportPhoneInfo catches. The value is
                        // quoted-printable decoded whether or not the line declares that encoding.
                        fullName = DecodeQuotedPrintable(line.Split(':')[1]);
                    }
                    // 找到TEL（Phone Number）
                    else if (line.StartsWith("TEL"))
                    {
                        // When a card has several TEL lines, the last one wins.
                        phoneNumber = line.Split(':')[1];
                    }
                    // 结束新名片
                    else if (line.StartsWith("END:VCARD"))
                    {
                        result.Add(new VCardData { FullName = fullName, PhoneNumber = phoneNumber });
                    }
                }
            }

            return result;
        }

        // 字符串quoted-printable解码方法
        private static string DecodeQuotedPrintable(string input)
        {
            // Each input character produces at most its own UTF-8 bytes, so an array of the input's
            // UTF-8 length is always large enough. byteCount tracks how much of it is used.
            byte[] bytes = new byte[Encoding.UTF8.GetByteCount(input)];
            int byteCount = 0;

            for (int i = 0; i < input.Length; i++)
            {
                // An = followed by two characters is read as one hex byte; for example, =41 gives
                // byte 0x41. Characters that are not hex make Convert.ToByte throw
                // FormatException. An = in one of the last two positions has no room for two
                // digits and is copied as text.
                if (input[i] == '=' && i + 2 < input.Length)
                {
                    var hex = input.Substring(i + 1, 2);
                    bytes[byteCount++] = Convert.ToByte(hex, 16);
                    i += 2;
                }
                else
                {
                    // Characters outside the '=' groups are copied as their UTF-8 bytes, so plain
                    // text such as "张三" is kept as well as the ASCII of EncodeQuotedPrintable.
                    int length = char.IsSurrogatePair(input, i) ? 2 : 1;
                    byteCount += Encoding.UTF8.GetBytes(input, i, length, bytes, byteCount);
                    i += length - 1;
                }
            }

            // Several =XX bytes can form one UTF-8 character, so decoding runs once over all the
            // collected bytes, not per group. Example: the three groups of one Chinese character
            // come back as that character.
            return Encoding.UTF8.GetString(bytes, 0, byteCount);
        }

        // 自定义数据结构
        public class VCardData
        {
            public string FullName { get; set; }
            public string PhoneNumber { get; set; }
        }

        // 打印解析结果方法
        private static void PrintParsedData(MainWindow mainWindow, List<VCardData> dataList, ObservableCollection<Phone_books> storeList)
        {
            // Saves every parsed card as a contact with only a name and mobile number, logs both,
            // and inserts it at the top of storeList, so the last card ends up first. The count
            // reports cards processed, and an empty list shows the failure notice.
            int endValue;
            int index = 0;
            foreach (var data in dataList)
            {
                Logger.Warning("Full Name: " + data.FullName);
                Logger.Warning("Phone Number: " + data.PhoneNumber);

                Phone_books newrecord = new Phone_books()
                {
                    PhoneName = data.FullName,
                    Mobile_number = data.PhoneNumber,
                };

                endValue = PhoneBookBll.AddPhoneBookGetId(newrecord);
                index = index + 1;
                storeList.Insert(0, newrecord);

            }

            if (index > 0)
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(3, $"{index}条信息插入成功！", true,
                    Visibility.Visible, Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
            else
            {
                mainWindow.windowMessageBoxNotifyWithTheme.ShowMessageBoxNotify(2, "信息插入失败！", true, Visibility.Visible,
                    Visibility.Visible, "确认", "关闭", true, true, "", true);
            }
        }


        /// <summary>
        /// Generic entry point for importing automatic call or message rows from CSV or .xlsx into
        /// targetCollection. The file dialog opens on the calling thread. Cancel returns false, an
        /// unknown extension shows an error and returns false, and exceptions that reach this level
        /// are shown here.
        /// </summary>
        public static async Task<bool> ImportFromFileAsync<T>(ObservableCollection<T> targetCollection, bool hasHeader = true)
        where T : class, new()
        {
            try
            {
                // 1. 选择文件
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "CSV文件 (*.csv)|*.csv|Excel文件 (*.xlsx)|*.xlsx",
                    Title = "选择要导入的文件"
                };

                // ShowDialog returns null when the dialog closes without a choice, so != true
                // treats that the same as cancel.
                if (openFileDialog.ShowDialog() != true)
                    return false;

                string filePath = openFileDialog.FileName;
                string extension = Path.GetExtension(filePath).ToLower();

                // 2. 根据文件类型调用不同的导入方法
                switch (extension)
                {
                    case ".csv":
                        return await ImportFromCsvAsync(filePath, targetCollection, hasHeader);
                    case ".xlsx":
                        return await ImportFromExcelAsync(filePath, targetCollection, hasHeader);
                    default:
                        MessageBox.Show("不支持的文件格式，请选择CSV或Excel文件。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"导入过程中发生错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Parses the whole file on a pool thread, batch-inserts the records, then adds them to the
        /// collection on the UI thread. An empty file returns true with nothing changed.
        /// </summary>
        private static async Task<bool> ImportFromCsvAsync<T>(string filePath, ObservableCollection<T> targetCollection, bool hasHeader)
            where T : class, new()
        {
            try
            {
                // 在后台线程读取和处理数据
                var records = await Task.Run(() =>
                {
                    var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                    {
                        HasHeaderRecord = hasHeader,
                        Delimiter = ",",
                        BufferSize = 1024 * 1024
                    };

                    // GB2312 is the fallback encoding. With detection on, a byte order mark in the
                    // file switches the reader to the encoding it marks.
                    using (var reader = new StreamReader(filePath, Encoding.GetEncoding("GB2312"), true, 1024 * 1024))
                    using (var csv = new CsvReader(reader, config, false))
                    {
                        // 注册映射器
                        RegisterMap<T>(csv);

                        // ToList runs inside the using block because GetRecords reads lazily and
                        // needs the reader still open.
                        return csv.GetRecords<T>().ToList();
                    }
                });

                if (records.Count == 0)
                    return true;

                // 批量插入数据库
                if (records[0] is Auto_Call)
                {
                    // The branch is chosen from the first record, and every record is of type T,
                    // so it decides for the whole batch. Any other T throws NotSupportedException
                    // after parsing, and the catch below shows it as a CSV error.
                    AuCallBLL.BatchInsertCall(records.Cast<Auto_Call>().ToList());
                }
                else if (records[0] is Auto_Messages)
                {
                    AuMessageBLL.BatchInsertMessages(records.Cast<Auto_Messages>().ToList());
                }
                else
                {
                    throw new NotSupportedException($"不支持的实体类型：{typeof(T).Name}");
                }

                // 数据库操作完成后，在UI线程异步添加数据
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // 通过名称查找ListBox控件
                    var lb = Application.Current.MainWindow.FindName("ListBox_AutoCall") as ListBox;
                    // Automatic-call and automatic-message imports both look up this same ListBox
                    // by name. If it is not found, the exception lands in the catch below.
                    if (lb == null)
                        throw new Exception("未找到名为ListBox_AutoCall的ListBox控件");

                    // 临时解除绑定
                    var originalSource = lb.ItemsSource;
                    // With ItemsSource detached, the ListBox does not react to each Add. Restoring
                    // it in finally rebuilds the view once, even if an Add throws.
                    lb.ItemsSource = null;

                    try
                    {
                        // 批量添加
                        foreach (var item in records)
                        {
                            targetCollection.Add(item);
                        }
                    }
                    finally
                    {
                        // 恢复绑定
                        lb.ItemsSource = originalSource;
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);

                return true;
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MessageBox.Show($"CSV导入错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return false;
            }
        }

        /// <summary>
        /// Reads column 1 as the name and column 2 as the number from the first sheet, setting them
        /// through reflection on Au_PhoneName and Au_Number when T has those properties. hasHeader
        /// decides whether row 1 is skipped.
        /// </summary>
        private static async Task<bool> ImportFromExcelAsync<T>(string filePath, ObservableCollection<T> targetCollection, bool hasHeader)
            where T : class, new()
        {
            var allImportedItems = new List<T>();

            try
            {
                var importedItems = await Task.Run(() =>
                {
                    var items = new List<T>();

                    var phoneNameProp = typeof(T).GetProperty("Au_PhoneName");
                    var numberProp = typeof(T).GetProperty("Au_Number");
                    bool hasPhoneName = phoneNameProp != null;
                    bool hasNumber = numberProp != null;

                    using (var workbook = new XLWorkbook(filePath))
                    {
                        var worksheet = workbook.Worksheet(1);
                        int startRow = hasHeader ? 2 : 1;
                        int lastRow = worksheet.LastRowUsed().RowNumber();

                        for (int row = startRow; row <= lastRow; row++)
                        {
                            var phoneNameCell = worksheet.Cell(row, 1);
                            string phoneName = phoneNameCell.IsEmpty() ? string.Empty : phoneNameCell.Value.ToString();

                            var numberCell = worksheet.Cell(row, 2);
                            string number = numberCell.IsEmpty() ? string.Empty : numberCell.Value.ToString();

                            // Example: a row with a name and an empty number is kept, with the
                            // number set to an empty string. A row with only spaces in both cells
                            // is skipped.
                            if (string.IsNullOrWhiteSpace(phoneName) && string.IsNullOrWhiteSpace(number))
                                continue;

                            var item = new T();

                            if (hasPhoneName)
                                phoneNameProp.SetValue(item, phoneName);
                            if (hasNumber)
                                numberProp.SetValue(item, number);

                            items.Add(item);
                        }
                    }

                    return items;
                });

                // allImportedItems only ever holds this one batch, so it equals importedItems.
                allImportedItems.AddRange(importedItems);

                if (allImportedItems.Count == 0)
                    return true;

                // Only Auto_Call and Auto_Messages reach the database. For other types this step
                // is skipped, and the items are still added to the collection below.
                if (allImportedItems[0] is Auto_Call)
                {
                    AuCallBLL.BatchInsertCall(allImportedItems.Cast<Auto_Call>().ToList());
                }
                else if (allImportedItems[0] is Auto_Messages)
                {
                    AuMessageBLL.BatchInsertMessages(allImportedItems.Cast<Auto_Messages>().ToList());
                }

                // Background priority lets queued input and rendering work at higher priority run
                // before the items are added.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var lb = Application.Current.MainWindow.FindName("ListBox_AutoCall") as ListBox;

                    var originalSource = lb.ItemsSource;
                    lb.ItemsSource = null;
                    foreach (var item in importedItems)
                    {
                        targetCollection.Add(item);
                    }
                    lb.ItemsSource = originalSource;

                }, System.Windows.Threading.DispatcherPriority.Background);

                return true;
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MessageBox.Show($"导入错误: {ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return false;
            }
        }

        /// <summary>
        /// Picks the CsvHelper class map by T: AutoCallMap for Auto_Call, AuMessageMap for
        /// Auto_Messages, and DefaultMap for any other type. It must run before GetRecords, because
        /// the registered map decides how columns become properties.
        /// </summary>
        private static void RegisterMap<T>(CsvReader csv) where T : class, new()
        {
            Type type = typeof(T);

            if (type == typeof(Auto_Call))
            {
                csv.Context.RegisterClassMap<AutoCallMap>();
            }
            else if (type == typeof(Auto_Messages))
            {
                csv.Context.RegisterClassMap<AuMessageMap>();
            }
            else
            {
                // 默认映射（假设前两个属性映射）
                csv.Context.RegisterClassMap(new DefaultMap<T>());
            }

        }

        /// <summary>
        /// Maps column 0 and column 1 through reflection on the property names Au_PhoneName and
        /// Au_Number; a name that T lacks is left unmapped. It is reached only for types other than
        /// the two with their own maps, and ImportFromCsvAsync rejects such types after parsing.
        /// </summary>
        private class DefaultMap<T> : ClassMap<T> where T : class, new()
        {
            public DefaultMap()
            {
                // 使用 typeof(T) 替代 Map(m => m.PropertyName)
                var phoneNameProp = typeof(T).GetProperty("Au_PhoneName");
                var numberProp = typeof(T).GetProperty("Au_Number");

                if (phoneNameProp != null)
                {
                    Map(m => phoneNameProp.GetValue(m)).Index(0);
                }

                if (numberProp != null)
                {
                    Map(m => numberProp.GetValue(m)).Index(1);
                }
            }

        }


    }

}
