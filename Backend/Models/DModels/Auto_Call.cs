/*
 * Defines bindable records for automatic calls and automatic messages, a merge row, and two
 * CsvHelper maps that map a phone name and number by column position. Each record raises
 * PropertyChanged from a property setter only when the new value differs from the stored one, so a
 * bound list shows edits and the IsSelected check state. Auto_Call and Auto_Messages carry Table
 * and PrimaryKey attributes, while Auto_Merge carries none.
 */
using CommonDLL.CustomAttributes;
using CsvHelper.Configuration;
using System;
using System.ComponentModel;
using System.Linq;


namespace Models.DModels
{
    /// <summary>
    /// The key string names the Au_Callid property; the backing field Au_callID differs from it
    /// only in letter case.
    /// </summary>
    [Table("Auto_Call")]
    [PrimaryKey("Au_Callid")]
    public class Auto_Call : INotifyPropertyChanged
    {
        /// <summary>
        /// These fields are public, so code that assigns them directly changes the value without
        /// raising PropertyChanged; go through the properties when a bound view must refresh.
        /// </summary>
        public int Au_callID;
        public string Au_number;
        public string Au_time;
        public string Au_talkTime;
        public string Au_sound;
        public string Au_phoneName;
        public string Au_notes;
        public string Au_status;
        /// <summary>
        /// _isSelected backs IsSelected, a selection flag kept beside the call data; like the other
        /// fields it is public and bypasses notification when written directly.
        /// </summary>
        public bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Only a real change raises the event: setting true twice raises it once, and the
                // string setters below compare by value, so assigning an equal string raises
                // nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        public int Au_Callid
        {
            get => Au_callID;
            set
            {
                if (Au_callID != value)
                {
                    Au_callID = value;
                    OnPropertyChanged(nameof(Au_Callid));
                }
            }
        }

        public string Au_Number
        {
            get => Au_number;
            set
            {
                if (Au_number != value)
                {
                    Au_number = value;
                    OnPropertyChanged(nameof(Au_Number));
                }
            }
        }
        public string Au_Notes
        {
            get => Au_notes;
            set
            {
                if (Au_notes != value)
                {
                    Au_notes = value;
                    OnPropertyChanged(nameof(Au_Notes));
                }
            }
        }
        public string Au_Status
        {
            get => Au_status;
            set
            {
                if (Au_status != value)
                {
                    Au_status = value;
                    OnPropertyChanged(nameof(Au_Status));
                }
            }
        }
        public string Au_Time
        {
            get => Au_time;
            set
            {
                if (Au_time != value)
                {
                    Au_time = value;
                    OnPropertyChanged(nameof(Au_Time));
                }
            }
        }
        /// <summary>
        /// Property Au_Talktime and field Au_talkTime differ only in letter case, and the event
        /// carries the property's name, so bindings must use Au_Talktime.
        /// </summary>
        public string Au_Talktime
        {
            get => Au_talkTime;
            set
            {
                if (Au_talkTime != value)
                {
                    Au_talkTime = value;
                    OnPropertyChanged(nameof(Au_Talktime));
                }
            }
        }
        public string Au_Sound
        {
            get => Au_sound;
            set
            {
                if (Au_sound != value)
                {
                    Au_sound = value;
                    OnPropertyChanged(nameof(Au_Sound));
                }
            }
        }
        public string Au_PhoneName
        {
            get => Au_phoneName;
            set
            {
                if (Au_phoneName != value)
                {
                    Au_phoneName = value;
                    OnPropertyChanged(nameof(Au_PhoneName));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes the given name straight through; the null-conditional call lets setters run with
        /// no subscribers attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
    
    /// <summary>
    /// Keeps only an id, number, phone name and selection flag; its fields are public like
    /// Auto_Call's, so direct writes skip notification.
    /// </summary>
    public class Auto_Merge : INotifyPropertyChanged
    {
        public int au_ID;
        public string au_number;
        public string au_phoneName;
        public bool _isSelected;

        /// <summary>
        /// Assigns through the properties, so each argument passes the change check, but no handler
        /// can be attached yet, so nothing is raised. With no arguments, au_number and au_phoneName
        /// become empty strings, not null, while Au_Id stays 0 and IsSelected false.
        /// </summary>
        public Auto_Merge(int id = 0, string number = "", string phoneName = "", bool isSelected = false)
        {
            Au_Id = id;
            Au_Number = number;
            Au_PhoneName = phoneName;
            IsSelected = isSelected;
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
        public int Au_Id
        {
            get => au_ID;
            set
            {
                if (au_ID != value)
                {
                    au_ID = value;
                    OnPropertyChanged(nameof(Au_Id));
                }
            }
        }

        public string Au_Number
        {
            get => au_number;
            set
            {
                if (au_number != value)
                {
                    au_number = value;
                    OnPropertyChanged(nameof(Au_Number));
                }
            }
        }
        public string Au_PhoneName
        {
            get => au_phoneName;
            set
            {
                if (au_phoneName != value)
                {
                    au_phoneName = value;
                    OnPropertyChanged(nameof(Au_PhoneName));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Maps by position, not header name: field 0 of a record goes to Au_PhoneName and field 1 to
    /// Au_Number. No other member is mapped, so Au_Callid, time, notes and the rest keep their
    /// defaults on read. For a row "Home,12345", Au_PhoneName is Home and Au_Number is 12345.
    /// </summary>
    public class AutoCallMap : ClassMap<Auto_Call>
    {
        public AutoCallMap()
        {
            Map(m => m.Au_PhoneName).Index(0);
            Map(m => m.Au_Number).Index(1);
        }
    }
    /// <summary>
    /// Same two-column layout for Auto_Messages; content and time are not mapped, so an imported
    /// message has only a phone name and number.
    /// </summary>
    public class AuMessageMap : ClassMap<Auto_Messages>
    {
        public AuMessageMap()
        {
            Map(m => m.Au_PhoneName).Index(0);
            Map(m => m.Au_Number).Index(1);
        }
    }
    /// <summary>
    /// The table string is Auto_Message, singular, while the class is Auto_Messages; the key names
    /// the Au_MessageId property.
    /// </summary>
    [Table("Auto_Message")]
    [PrimaryKey("Au_MessageId")]
    public class Auto_Messages : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike Auto_Call, the fields here are private, so every change goes through a setter and
        /// raises PropertyChanged when the value differs.
        /// </summary>
        private int Au_messageId;
        private string Au_number;
        private string Au_content;
        private string Au_time;
        private string Au_phoneName;
        private bool _isSelected;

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
        public int Au_MessageId
        {
            get => Au_messageId;
            set
            {
                if (Au_messageId != value)
                {
                    Au_messageId = value;
                    OnPropertyChanged(nameof(Au_MessageId));
                }
            }
        }
        public string Au_Number
        {
            get => Au_number;
            set
            {
                if (Au_number != value)
                {
                    Au_number = value;
                    OnPropertyChanged(nameof(Au_Number));
                }
            }
        }
        public string Au_Content
        {
            get => Au_content;
            set
            {
                if (Au_content != value)
                {
                    Au_content = value;
                    OnPropertyChanged(nameof(Au_Content));
                }
            }
        }
        public string Au_Time
        {
            get => Au_time;
            set
            {
                if (Au_time != value)
                {
                    Au_time = value;
                    OnPropertyChanged(nameof(Au_Time));
                }
            }
        }
        public string Au_PhoneName
        {
            get => Au_phoneName;
            set
            {
                if (Au_phoneName != value)
                {
                    Au_phoneName = value;
                    OnPropertyChanged(nameof(Au_PhoneName));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
