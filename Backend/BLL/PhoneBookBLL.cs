using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:电话簿. "Y" means the rows were deleted.
    /// </summary>
    public class PhoneBookBLL
    {
        private readonly PhoneBookDAL dal = new PhoneBookDAL();

        /// <summary>
        /// "" gives every contact, a number its contact (a substring of any column matches).
        /// </summary>
        public List<Phone_books> GetStoreInfos(string keywords) => dal.GetPhoneBooks(keywords);

        public int AddPhoneBookGetId(Phone_books phoneBook) => dal.AddPhoneBook(phoneBook, 1);

        public bool UpdatePhoneBook(Phone_books phoneBook) => dal.UpdatePhoneBook(phoneBook);

        public string LogicDeletePhoneId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";
    }
}
