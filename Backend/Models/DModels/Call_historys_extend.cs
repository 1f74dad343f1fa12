/*
 * Holds one call-history row for display, with a category, number, time, talk time, note, sound
 * and phone name, plus an IsSelected flag for list selection. Every setter compares the new value
 * with the stored one and raises PropertyChanged, named after the property, only when they differ;
 * the fields are private, so all changes go through that path. The class has no Table or
 * PrimaryKey attribute, unlike the record classes beside it.
 */
using CommonDLL.CustomAttributes;
using System.ComponentModel;

namespace Models.DModels
{
    public class Call_historys_extend : INotifyPropertyChanged
    {
        private int _callID;
        private string _category;
        private string _number;
        private string _time;
        private string _talkTime;
        private string _note;
        private string _sound;
        private bool _isSelected;
        private string _phoneName;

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

        public int CallID
        {
            get => _callID;
            set
            {
                // CallID is an int, so the default 0 is a real value: setting 0 on a new instance
                // raises no event.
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
        /// The property is Talk_time with an underscore while the field is _talkTime;
        /// PropertyChanged reports Talk_time, so bindings must use that spelling.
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
        /// String comparison is by value, so assigning null over null, or an equal string, raises
        /// nothing, while replacing null with an empty string does raise.
        /// </summary>
        public string Note
        {
            get => _note;
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged(nameof(Note));
                }
            }
        }
        public string Sound
        {
            get => _sound;
            set
            {
                if (_sound != value)
                {
                    _sound = value;
                    OnPropertyChanged(nameof(Sound));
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
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke lets setters run with no subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
