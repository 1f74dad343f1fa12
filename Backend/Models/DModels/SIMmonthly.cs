/*
 * Holds one per-month call tally for a SIM card, with the same counters, seconds, last-updated
 * stamp, SIM id and number as SIMdaily but a stat_month string where that class has stat_date.
 * Setters raise PropertyChanged with the property's name only when the value changes. The Table
 * attribute names SIMmonthly and the key is the id property.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// SIM Card
    /// </summary>
    //自动转换类名字为数据库的名字
    [Table("SIMmonthly")]
    [PrimaryKey("id")]
    public class SIMmonthly : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields are public; writing them directly changes state without the change check or any
        /// event.
        /// </summary>
        public int _id;
        public int _sim_id;
        public int _outgoing_calls;
        public int _incoming_calls;
        public int _missed_calls;
        /// <summary>
        /// total_calls is a separate stored value, not derived from the three counters; setting
        /// missed_calls from 0 to 2 leaves total_calls untouched.
        /// </summary>
        public int _total_calls;
        /// <summary>
        /// stat_month is text, so the month format and how it lines up with SIMdaily's stat_date
        /// are decided by callers.
        /// </summary>
        public string _stat_month;
        /// <summary>
        /// total_seconds is an int, whose maximum of 2,147,483,647 seconds is about 68 years of
        /// talk time, so a monthly sum stays far below it.
        /// </summary>
        public int _total_seconds;
        public string _last_updated;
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
        /// <summary>
        /// id starts at 0, so assigning 0 to a new row raises nothing.
        /// </summary>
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

        public string stat_month
        {
            get => _stat_month;
            set
            {
                if (_stat_month != value)
                {
                    _stat_month = value;
                    OnPropertyChanged(nameof(stat_month));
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

        /// <summary>
        /// The null-conditional invoke means setters work before any handler is attached, as during
        /// construction or loading.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
