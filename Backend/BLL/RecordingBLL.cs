/*
 * Hands recording requests to RecordingDAL: a search by date range and keyword, an insert that
 * returns the new RecordID, and a delete by keys.
 */
using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:录音
    /// </summary>
    public class RecordingBLL
    {
        private readonly RecordingDAL dal = new RecordingDAL();

        /// <summary>
        /// Dates are "yyyy-MM-dd" or null, both inclusive.
        /// </summary>
        public List<Recordings> GetRecordingInfos(string startDate, string endDate, string keywords) => dal.GetRecordings(startDate, endDate, keywords);

        public int AddCallRecordGetId(Recordings recording) => dal.AddRecording(recording, 1);

        /// <summary>
        /// "Y" as soon as one listed id matched a row, so a list where only some ids exist still
        /// answers "Y"; a list of unknown ids gives "N".
        /// </summary>
        public string LogicDeleteRecoedId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";
    }
}
