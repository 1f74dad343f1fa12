/*
 * Defines two bindable recording types whose setters raise PropertyChanged only when a value
 * actually changes. Recordings maps the Recording table: BaseDAL fills its properties from columns
 * of the same names, ignoring case, and writes the new RecordID back after an insert.
 * Recordings_extend repeats the same six fields and adds a contact name and a selection flag,
 * values for showing and choosing rows in a list.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// 录音记录: one recorded call; Time is "yyyy-MM-dd HH:mm:ss", Duration "mm:ss".
    /// </summary>
    [Table("Recording")]
    [PrimaryKey("RecordID")]
    public class Recordings : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below; writing a field directly raises no change
        /// event.
        /// </summary>
        private int _recordID;
        private string _recordName;
        private string _number;
        private string _time;
        private string _duration;
        private string _filePath;

        /// <summary>
        /// BaseDAL.Add sets this after an insert with isGetId 1, so a bound list shows the new key
        /// right away.
        /// </summary>
        public int RecordID
        {
            get => _recordID;
            set
            {
                // Skipping equal values keeps a reload that brings the same data from raising
                // events.
                if (_recordID != value)
                {
                    _recordID = value;
                    OnPropertyChanged(nameof(RecordID));
                }
            }
        }
        public string RecordName
        {
            get => _recordName;
            set
            {
                if (_recordName != value)
                {
                    _recordName = value;
                    OnPropertyChanged(nameof(RecordName));
                }
            }
        }
        public string Number
        {
            get => _number;
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged(nameof(Number));
                }
            }
        }
        /// <summary>
        /// Stored as "yyyy-MM-dd HH:mm:ss" text; RecordingDAL compares its first ten characters
        /// with the search dates, so a different format breaks date filtering.
        /// </summary>
        public string Time
        {
            get => _time;
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged(nameof(Time));
                }
            }
        }
        /// <summary>
        /// Held as text, so the keyword search can match part of it.
        /// </summary>
        public string Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }
        /// <summary>
        /// Inserted by AddRecording and searched by no query.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged(nameof(FilePath));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every setter, with the name taken from nameof so a rename keeps the event and
        /// the property in step.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means setters work when nothing is bound.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Recording row with the contact's name and a selection flag for the list; it carries no
    /// table attribute.
    /// </summary>
    public class Recordings_extend : INotifyPropertyChanged
    {
        /// <summary>
        /// The first six fields mirror Recordings; a field added to one type has to be added to the
        /// other by hand.
        /// </summary>
        private int _recordID;
        private string _recordName;
        private string _number;
        private string _time;
        private string _duration;
        private string _filePath;
        /// <summary>
        /// Neither field has a column in the Recording table.
        /// </summary>
        private string _phoneName;
        private bool _isSelected;

        public int RecordID
        {
            get => _recordID;
            set
            {
                if (_recordID != value)
                {
                    _recordID = value;
                    OnPropertyChanged(nameof(RecordID));
                }
            }
        }
        public string RecordName
        {
            get => _recordName;
            set
            {
                if (_recordName != value)
                {
                    _recordName = value;
                    OnPropertyChanged(nameof(RecordName));
                }
            }
        }
        public string Number
        {
            get => _number;
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged(nameof(Number));
                }
            }
        }
        public string Time
        {
            get => _time;
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged(nameof(Time));
                }
            }
        }
        public string Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged(nameof(FilePath));
                }
            }
        }
        /// <summary>
        /// Holds the contact name for the number; no shown code fills it.
        /// </summary>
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
        /// Raises its event like every other property, so a checkbox bound to it and the model stay
        /// in step.
        /// </summary>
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

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check lets a model exist and change before any view subscribes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
