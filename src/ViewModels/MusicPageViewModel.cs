/*
 * Holds four visibility flags for the music page. Each setter stores its value and then raises
 * PropertyChanged with its own property name, so data bindings can follow the change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MusicalBells.ViewModels
{
    public class MusicPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _ArrowsVisible;
        public bool ArrowsVisible
        {
            get { return _ArrowsVisible; }
            set { _ArrowsVisible = value; OnPropertyChanged(); }
        }

        bool _PlayBtnVisible;
        public bool PlayBtnVisible
        {
            get { return _PlayBtnVisible; }
            set { _PlayBtnVisible = value; OnPropertyChanged(); }
        }

        bool _StopBtnVisible;
        public bool StopBtnVisible
        {
            get { return _StopBtnVisible; }
            set { _StopBtnVisible = value; OnPropertyChanged(); }
        }

        bool _ApplauseVisible;
        public bool ApplauseVisible
        {
            get { return _ApplauseVisible; }
            set { _ApplauseVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, for example "PlayBtnVisible". The
        /// event is raised on every set, even when the new value equals the old one.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
