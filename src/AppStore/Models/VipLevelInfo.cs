/*
 * Bindable VIP level with id, name, prices, status and display strings; every setter goes through
 * SetProperty, so bound views update when a value changes.
 */
using JalleTo;

using Prism.Mvvm;

using FreeSql.DataAnnotations;

namespace AppStore.Models
{
    internal class VipLevelInfo : BindableBase, IBaseInfo
    {
        private int _id;
        /// <summary>
        /// FreeSql uses this attribute to treat id as the table's primary key.
        /// </summary>
        [Column(IsPrimary = true)]
        public int id
        {
            get { return _id; }
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one, so setting the same id again notifies nothing.
            set { SetProperty(ref _id, value); }
        }

        private string _name;
        public string name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private int _price;
        public int price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        private int _discountPrice;
        public int discountPrice
        {
            get { return _discountPrice; }
            set { SetProperty(ref _discountPrice, value); }
        }

        private int _status;
        public int status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Flag for whether to show the discount; nothing here ties it to discountPrice, so callers
        /// must set it themselves.
        /// </summary>
        private bool _bShowDiscount;
        public bool bShowDiscount
        {
            get { return _bShowDiscount; }
            set { SetProperty(ref _bShowDiscount, value); }
        }

        private string _VipDay;
        public string VipDay
        {
            get { return _VipDay; }
            set { SetProperty(ref _VipDay, value); }
        }

        private string _VipPrice;
        public string VipPrice
        {
            get { return _VipPrice; }
            set { SetProperty(ref _VipPrice, value); }
        }
    }
}
