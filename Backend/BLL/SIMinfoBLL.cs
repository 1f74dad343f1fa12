using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:SIM卡绑定
    /// </summary>
    public class SIMinfoBLL
    {
        private readonly SIMinfoDAL dal = new SIMinfoDAL();

        public List<SIMinfo> GetSIMinfoInfos(string keywords) => dal.GetSIMInfos(keywords);

        /// <summary>
        /// null for an empty ICCID, as the DAL gives it.
        /// </summary>
        public List<SIMinfo> GetsiminfoByIccid(string iccid) => dal.GetSimInfoByIccid(iccid);

        public string UpdateSIMRecord(SIMinfo siminfo) => dal.UpdateSIMRecord(siminfo) ? "Y" : "N";

        public int AddSIMRecordGetId(SIMinfo siminfo) => dal.AddSIMRecord(siminfo, 1);
    }
}
