/*
 * One window on NorroniaTaskbar: the window itself and whether it is the active one. IsActived
 * raises PropertyChanged, so the taskbar's label style can show the active window.
 */
using System.ComponentModel;
using System.Windows;

namespace QuadeRia.Controls
{
    public class ChildWindowInfo : INotifyPropertyChanged
    {
        private bool _isActived;

        public event PropertyChangedEventHandler PropertyChanged;

        public Window Window { get; set; }

        public bool IsActived
        {
            get { return _isActived; }
            set
            {
                if (_isActived == value)
                    return;
                _isActived = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsActived"));
            }
        }
    }
}
