/*
 * Holds one phone-book contact: name, mobile and office numbers, relation, company name, web and
 * email, birthday, notes and a selection flag. Each property setter stores the value and raises
 * PropertyChanged only when it differs from the current one, so a bound list refreshes just the
 * changed value. Fields are private, so every change passes through that check. The Table string
 * is Phone_book, singular against the plural class name, and the key names the PeopleID property.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Models.DModels
{
    //自动转换类名字为数据库的名字
    [Table("Phone_book")]
    [PrimaryKey("PeopleID")]
    public class Phone_books : INotifyPropertyChanged
    {
        /// <summary>
        /// PeopleID is an int and starts at 0, so setting 0 on a new contact raises no event.
        /// </summary>
        private int _peopleID;
        private string _phoneName;
        private string _mobileNumber;
        private string _officeNumber;
        private string _relation;
        private string _companyName;
        private string _companyWeb;
        private string _companyEmail;
        /// <summary>
        /// Birthday is a string, not a date, so its format is whatever callers write; the setter
        /// does no parsing or checking.
        /// </summary>
        private string _birthday;
        private string _notes;
        private bool _isSelected;

        public int PeopleID
        {
            get => _peopleID;
            set
            {
                if (_peopleID != value)
                {
                    _peopleID = value;
                    OnPropertyChanged(nameof(PeopleID));
                }
            }
        }
        public string PhoneName
        {
            get => _phoneName;
            set
            {
                if (_phoneName != value)
                {
                    _phoneName = value;
                    OnPropertyChanged(nameof(PhoneName));
                }
            }
        }
        /// <summary>
        /// Property names here mix styles (PhoneName, Mobile_number, Company_Name); the event
        /// carries each name exactly, so bindings must match that spelling.
        /// </summary>
        public string Mobile_number
        {
            get => _mobileNumber;
            set
            {
                if (_mobileNumber != value)
                {
                    _mobileNumber = value;
                    OnPropertyChanged(nameof(Mobile_number));
                }
            }
        }
        public string Office_number
        {
            get => _officeNumber;
            set
            {
                if (_officeNumber != value)
                {
                    _officeNumber = value;
                    OnPropertyChanged(nameof(Office_number));
                }
            }
        }
        public string Relation
        {
            get => _relation;
            set
            {
                if (_relation != value)
                {
                    _relation = value;
                    OnPropertyChanged(nameof(Relation));
                }
            }
        }
        public string Company_Name
        {
            get => _companyName;
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged(nameof(Company_Name));
                }
            }
        }
        public string Company_web
        {
            get => _companyWeb;
            set
            {
                if (_companyWeb != value)
                {
                    _companyWeb = value;
                    OnPropertyChanged(nameof(Company_web));
                }
            }
        }
        public string Company_email
        {
            get => _companyEmail;
            set
            {
                if (_companyEmail != value)
                {
                    _companyEmail = value;
                    OnPropertyChanged(nameof(Company_email));
                }
            }
        }
        public string Birthday
        {
            get => _birthday;
            set
            {
                if (_birthday != value)
                {
                    _birthday = value;
                    OnPropertyChanged(nameof(Birthday));
                }
            }
        }
        public string Notes
        {
            get => _notes;
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    OnPropertyChanged(nameof(Notes));
                }
            }
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would fill in the calling member's name if a setter called this with no
        /// argument; the setters here pass nameof explicitly, which gives the same string. Called
        /// from any other member with no argument, the name would be that member's, not a
        /// property's.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
