/*
 * Holds one app type together with its apps, a flag and an id as bindable properties; each setter
 * raises a change notification only when the new value differs from the stored one.
 */
using AppStore.Models;
using JalleTo;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace AppStore.ViewModels
{
    public class GroupedItems : BindableBase, IBaseInfo
    {
        private AppTypeInfo _appTypeInfo;
        private ObservableCollection<AppInfo> _appInfos;
        private bool _bShowBuySeries;
        private int _id;
        public AppTypeInfo appTypeInfo
        {
            get { return _appTypeInfo; }
            set
            {
                if (Equals(_appTypeInfo, value))
                {
                    return;
                }
                _appTypeInfo = value;
                OnPropertyChanged(nameof(appTypeInfo));
            }
        }

        public ObservableCollection<AppInfo> appInfos
        {
            get { return _appInfos; }
            set
            {
                // Only assigning a different collection raises this notification; adding or
                // removing apps in the same collection is reported by the collection itself.
                if (Equals(_appInfos, value))
                {
                    return;
                }
                _appInfos = value;
                OnPropertyChanged(nameof(appInfos));
            }
        }

        public bool bShowBuySeries
        {
            get { return _bShowBuySeries; }
            set
            {
                if (_bShowBuySeries == value)
                {
                    return;
                }
                _bShowBuySeries = value;
                OnPropertyChanged(nameof(bShowBuySeries));
            }
        }

        public int id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                {
                    return;
                }
                _id = value;
                OnPropertyChanged(nameof(id));
            }
        }

    }
}
