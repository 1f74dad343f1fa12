using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:SIM日统计; rows keep the ICCID in sim_number.
    /// </summary>
    public class SIMdailyBLL
    {
        private readonly SIMdailyDAL dal = new SIMdailyDAL();

        /// <summary>
        /// Dates are "yyyy-MM-dd" or null; an empty or null ICCID reads every SIM.
        /// </summary>
        public List<SIMdaily> GetSIMinfoInfos(string startDate, string endDate, string iccid) => dal.GetSIMdailyInfos(startDate, endDate, iccid);

        public List<SIMdaily> GetSIMInfoByNumberAndDay(string number, string day) => dal.GetSIMdailyInfoByNumberAndDay(number, day);

        public bool UpdateSIMDaily(SIMdaily simdaily) => dal.UpdateSIMDaily(simdaily);

        public int AddSIMRecordGetId(SIMdaily simdaily) => dal.AddSIMdailyRecord(simdaily, 1);

        public string LogicDeleteSIMId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";
    }
}
