using Prism.Mvvm;

namespace AppStore.Models
{
    /// <summary>
    /// An entry of the user menu; index says which action it runs.
    /// </summary>
    public class UserComboListItem : BindableBase
    {
        public int index { get; set; }

        private string _name;
        public string name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
    }
}
