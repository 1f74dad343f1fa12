/*
 * Holds one per-day call tally for a SIM card: counts of outgoing, incoming and missed calls, a
 * total count, total seconds, the stat date, a last-updated stamp and the card's id and number.
 * Setters raise PropertyChanged with the property's name only when the value changes. The Table
 * attribute names SIMdaily and the key is the id property.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// SIM Card
    /// </summary>
    //自动转换类名字为数据库的名字
    [Table("SIMdaily")]
    [PrimaryKey("id")]
    public class SIMdaily : INotifyPropertyChanged
    {
        /// <summary>
        /// All fields are public, so assigning them directly skips the change check and raises no
        /// event; use the properties when a view is bound.
        /// </summary>
        public int _id;
        public int _sim_id;
        public int _outgoing_calls;
        public int _incoming_calls;
        public int _missed_calls;
        /// <summary>
        /// total_calls is stored on its own: no setter recomputes it, so after setting
        /// outgoing_calls 3, incoming_calls 2 and missed_calls 1, total_calls keeps whatever was
        /// last assigned unless the caller sets it to 6.
        /// </summary>
        public int _total_calls;
        /// <summary>
        /// stat_date and last_updated are strings, so the date format is set by whoever fills them;
        /// nothing here parses them.
        /// </summary>
        public string _stat_date;
        /// <summary>
        /// total_seconds is an int count of seconds; the setter does no range check, so any int,
        /// negative included, is stored as given.
        /// </summary>
        public int _total_seconds;
        public string _last_updated;
        /// <summary>
        /// A row carries both _sim_id and _sim_number; nothing here keeps the two consistent with
        /// each other.
        /// </summary>
        public string _sim_number;
        public bool _isSelected;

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

        public int sim_id
        {
            get => _sim_id;
            set
            {
                if (_sim_id != value)
                {
                    _sim_id = value;
                    OnPropertyChanged(nameof(sim_id));
                }
            }
        }
        public int id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(id));
                }
            }
        }
        public int outgoing_calls
        {
            get => _outgoing_calls;
            set
            {
                if (_outgoing_calls != value)
                {
                    _outgoing_calls = value;
                    OnPropertyChanged(nameof(outgoing_calls));
                }
            }
        }
        public int incoming_calls
        {
            get => _incoming_calls;
            set
            {
                if (_incoming_calls != value)
                {
                    _incoming_calls = value;
                    OnPropertyChanged(nameof(incoming_calls));
                }
            }
        }
        public int missed_calls
        {
            get => _missed_calls;
            set
            {
                if (_missed_calls != value)
                {
                    _missed_calls = value;
                    OnPropertyChanged(nameof(missed_calls));
                }
            }
        }
        public int total_calls
        {
            get => _total_calls;
            set
            {
                if (_total_calls != value)
                {
                    _total_calls = value;
                    OnPropertyChanged(nameof(total_calls));
                }
            }
        }

        public string stat_date
        {
            get => _stat_date;
            set
            {
                if (_stat_date != value)
                {
                    _stat_date = value;
                    OnPropertyChanged(nameof(stat_date));
                }
            }
        }
        public string sim_number
        {
            get => _sim_number;
            set
            {
                if (_sim_number != value)
                {
                    _sim_number = value;
                    OnPropertyChanged(nameof(sim_number));
                }
            }
        }
        public int total_seconds
        {
            get => _total_seconds;
            set
            {
                if (_total_seconds != value)
                {
                    _total_seconds = value;
                    OnPropertyChanged(nameof(total_seconds));
                }
            }
        }
        public string last_updated
        {
            get => _last_updated;
            set
            {
                if (_last_updated != value)
                {
                    _last_updated = value;
                    OnPropertyChanged(nameof(last_updated));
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
