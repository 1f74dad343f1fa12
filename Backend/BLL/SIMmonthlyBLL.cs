/*
 * Forwards monthly SIM statistics requests to SIMmonthlyDAL: a listing by month and number, a
 * lookup by number and month, an update reporting success, and an insert returning the new id.
 */
using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:SIM月统计
    /// </summary>
    public class SIMmonthlyBLL
    {
        private readonly SIMmonthlyDAL dal = new SIMmonthlyDAL();

        public List<SIMmonthly> GetSIMinfoInfos(string month, string number) => dal.GetSIMmonthlyInfos(month, number);

        /// <summary>
        /// Takes number before month, the reverse of GetSIMinfoInfos; each is passed on in the
        /// order received.
        /// </summary>
        public List<SIMmonthly> GetSIMMonthlyInfoByNumberAndMonth(string number, string month) => dal.GetSIMMonthlyInfoByNumberAndMonth(number, month);

        public bool UpdateSIMmonthly(SIMmonthly simmonthly) => dal.UpdateSIMMonthly(simmonthly);

        public int AddSIMRecordGetId(SIMmonthly simmonthly) => dal.AddSIMmonthlyRecord(simmonthly, 1);
    }
}
