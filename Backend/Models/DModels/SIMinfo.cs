/*
 * Holds one SIM card's record: id, ICCID, number, carrier, total call time and total call count,
 * plus a selection flag for lists. Each setter raises PropertyChanged with the property's name
 * only when the value differs; the fields are public, so direct writes to them raise nothing. The
 * Table attribute names SIMinfo and the key is the id property.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// SIM Card
    /// </summary>
    //自动转换类名字为数据库的名字
    [Table("SIMinfo")]
    [PrimaryKey("id")]
    public class SIMinfo : INotifyPropertyChanged
    {
        public int _id;
        /// <summary>
        /// iccid and sim_number are strings, so leading zeros and digit runs longer than an int can
        /// hold are kept as written.
        /// </summary>
        public string _iccid;
        public string _sim_number;
        public string _carrier;
        /// <summary>
        /// _sim_total_time and _sim_total_calls are stored values; nothing here sums them from
        /// SIMdaily or SIMmonthly rows, so callers must keep them current.
        /// </summary>
        public int _sim_total_time;
        public int _sim_total_calls;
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
        public string iccid
        { 
            get => _iccid; 
            set
            {
                // String comparison is by value; replacing null with an empty string raises an
                // event, replacing an equal string does not.
                if(_iccid != value)
                {
                    _iccid = value;
                    OnPropertyChanged(nameof(iccid));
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
        public string carrier 
        {
            get => _carrier;
            set
            {
                if (_carrier != value)
                {
                    _carrier = value;
                    OnPropertyChanged(nameof(carrier));
                }
            }
        }
        public int sim_total_time
        {
            get => _sim_total_time;
            set
            {
                if (_sim_total_time != value)
                {
                    _sim_total_time = value;
                    OnPropertyChanged(nameof(sim_total_time));
                }
            }
        }
        public int sim_total_calls
        {
            get =>_sim_total_calls;
            set
            {
                if (_sim_total_calls != value)
                {
                    _sim_total_calls = value;
                    OnPropertyChanged(nameof(sim_total_calls));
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
