using System.ComponentModel;

namespace Talrotro.OfficeTools.LinkManagerUI.Models
{
    /// <summary>
    /// Base of the models: raises PropertyChanged for its own properties, and relays a child
    /// model's change unchanged, with the child as sender, so listeners can tell which object
    /// changed.
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(sender, e);
        }
    }
}
