/*
 * Represents one stored call as a bindable object: each setter stores a new value and raises
 * PropertyChanged only when the value differs. The Table and PrimaryKey attributes point BaseDAL
 * at the Call_history table, which fills these properties from columns of the same names, ignoring
 * case.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// 通话记录: one stored call; Time is "yyyy-MM-dd HH:mm:ss", Talk_time "mm:ss".
    /// </summary>
    [Table("Call_history")]
    [PrimaryKey("CallID")]
    public class Call_historys : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below; setting a field directly raises no change
        /// event.
        /// </summary>
        private int _callID;
        private string _category;
        private string _number;
        private string _time;
        private string _talkTime;

        /// <summary>
        /// Add with isGetId 1 sets this after an insert, which also raises the change event.
        /// </summary>
        public int CallID
        {
            get => _callID;
            set
            {
                // Setting the same value again raises nothing, so bound views refresh only on real
                // changes.
                if (_callID != value)
                {
                    _callID = value;
                    OnPropertyChanged(nameof(CallID));
                }
            }
        }
        public string Category
        {
            get => _category;
            set
            {
                if (_category != value)
                {
                    _category = value;
                    OnPropertyChanged(nameof(Category));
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
        /// <summary>
        /// Maps the Talk_time column; its underscore must stay for the name to match.
        /// </summary>
        public string Talk_time
        {
            get => _talkTime;
            set
            {
                if (_talkTime != value)
                {
                    _talkTime = value;
                    OnPropertyChanged(nameof(Talk_time));
                }
            }
        }

        /// <summary>
        /// Raised from every setter, including the reflection writes BaseDAL makes while loading
        /// rows, before any view has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null check means a model with no subscribers can be set freely.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
