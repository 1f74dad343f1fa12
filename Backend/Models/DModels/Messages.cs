/*
 * Defines two message shapes: Messages, tagged with a Message table and key attribute, and
 * Messages_extend, which repeats the same four values and adds a phone name and an IsSelected flag
 * for list views. Both keep private fields and raise PropertyChanged from each setter only when
 * the new value differs, naming the changed property. Nothing here copies between the two types,
 * so any conversion from a stored message to an extended row is done by callers.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    /// <summary>
    /// The key string Messageid differs only in letter case from the MessageId property.
    /// </summary>
    [Table("Message")]
    [PrimaryKey("Messageid")]
    public class Messages : INotifyPropertyChanged
    {
        private int _messageId;
        private string _number;
        private string _content;
        /// <summary>
        /// Timestamp is kept as a string, so ordering or comparing messages by time depends on the
        /// text format callers store.
        /// </summary>
        private string _timestamp;

        public int MessageId
        {
            get => _messageId;
            set
            {
                // MessageId starts at 0, so assigning 0 to a fresh instance raises no event.
                if (_messageId != value)
                {
                    _messageId = value;
                    OnPropertyChanged(nameof(MessageId));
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
        public string Content
        {
            get => _content;
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged(nameof(Content));
                }
            }
        }
        public string Timestamp
        {
            get => _timestamp;
            set
            {
                if (_timestamp != value)
                {
                    _timestamp = value;
                    OnPropertyChanged(nameof(Timestamp));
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
    /// Carries no Table or PrimaryKey attribute; its MessageId, Number, Content and Timestamp names
    /// match Messages, so copying between the two is a member-by-member assignment.
    /// </summary>
    public class Messages_extend : INotifyPropertyChanged
    {
        private int _messageId;
        private string _number;
        private string _content;
        private string _timestamp;
        private bool _isSelected;
        private string _phoneName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Toggling selection raises the event once per actual change; setting false on a
                // new row raises nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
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
        public int MessageId
        {
            get => _messageId;
            set
            {
                if (_messageId != value)
                {
                    _messageId = value;
                    OnPropertyChanged(nameof(MessageId));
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
        public string Content
        {
            get => _content;
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged(nameof(Content));
                }
            }
        }
        public string Timestamp
        {
            get => _timestamp;
            set
            {
                if (_timestamp != value)
                {
                    _timestamp = value;
                    OnPropertyChanged(nameof(Timestamp));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the name explicitly; every setter passes nameof of its own property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
