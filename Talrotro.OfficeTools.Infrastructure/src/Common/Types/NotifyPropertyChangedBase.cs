using System.ComponentModel;

namespace Talrotro.OfficeTools.Infrastructure.Common.Types
{
    /// <summary>
    /// Base of bindable objects: raises PropertyChanged for the name given.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
