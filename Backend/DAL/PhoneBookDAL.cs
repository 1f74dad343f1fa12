/*
 * Reads and writes Phone_book contacts. It searches nine columns for a keyword, inserts a contact,
 * and updates one by PeopleID. Insert and update cover the same nine columns, so a field added to
 * the model must be added to the insert list, the update parameters and the SET clause together.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Models.DModels;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Phone_book
    /// </summary>
    public class PhoneBookDAL : ListDAL<Phone_books>
    {
        public List<Phone_books> GetPhoneBooks(string keywords)
        {
            // Birthday and Notes are searched as text too, so a keyword like "12" matches numbers,
            // birthdays and notes alike.
            return GetModelListByKeywords(keywords, "  (PhoneName like @keywords or Mobile_number like @keywords or Office_number like @keywords or Relation like @keywords or Company_Name like @keywords " +
                "or Company_web like @keywords or Company_email like @keywords or Birthday like @keywords or Notes like @keywords) ");
        }

        public bool UpdatePhoneBook(Phone_books phoneBook)
        {
            // The names here must match the placeholders in the SET clause below; a missing one
            // leaves that placeholder unbound.
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@PhoneName", phoneBook.PhoneName),
            new SQLiteParameter("@Mobile_number", phoneBook.Mobile_number),
            new SQLiteParameter("@Office_number", phoneBook.Office_number),
            new SQLiteParameter("@Relation", phoneBook.Relation),
            new SQLiteParameter("@Company_Name", phoneBook.Company_Name),
            new SQLiteParameter("@Company_web", phoneBook.Company_web),
            new SQLiteParameter("@Company_email", phoneBook.Company_email),
            new SQLiteParameter("@Birthday", phoneBook.Birthday),
            new SQLiteParameter("@Notes", phoneBook.Notes),
            new SQLiteParameter("@PeopleID", phoneBook.PeopleID)
            };
            // All nine columns are written from the model, so a caller must pass a fully loaded
            // contact, not only the fields that changed.
            string sql = "UPDATE Phone_book SET PhoneName = @PhoneName, Mobile_number = @Mobile_number, Office_number = @Office_number, Relation = @Relation, " +
                         "Company_Name = @Company_Name, Company_web = @Company_web, Company_email = @Company_email, Birthday = @Birthday, Notes = @Notes WHERE PeopleID = @PeopleID";
            // False when no row has that PeopleID.
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters) > 0;
        }

        public int AddPhoneBook(Phone_books phoneBook, int IsGetId)
        {
            // PeopleID is left out, so the database assigns it; IsGetId 1 returns it and sets it
            // on the model.
            return Add(phoneBook, "PhoneName,Mobile_number,Office_number,Relation,Company_Name,Company_web,Company_email,Birthday,Notes", IsGetId);
        }
    }
}
