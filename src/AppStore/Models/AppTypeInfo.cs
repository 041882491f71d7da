/*
 * The five plain properties are filled by deserialization and raise no change notification. The
 * display properties use Prism's SetProperty, which raises PropertyChanged only when the value
 * actually changes. That way, bound views update when the view model fills them after binding.
 */
using Prism.Mvvm;

namespace AppStore.Models
{
    /// <summary>
    /// A series of apps; the display members are filled by the main view model.
    /// </summary>
    public class AppTypeInfo : BindableBase
    {
        /// <summary>
        /// Changes to these after binding never reach the view.
        /// </summary>
        public int id { get; set; }
        public int chargeUnit { get; set; }
        public int chargeType { get; set; }
        public int price { get; set; }
        public int type { get; set; }

        private string _name;
        public string name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private bool _bShowBuySeries;
        public bool bShowBuySeries
        {
            get { return _bShowBuySeries; }
            set { SetProperty(ref _bShowBuySeries, value); }
        }

        private string _show_price;
        public string show_price
        {
            get { return _show_price; }
            set { SetProperty(ref _show_price, value); }
        }

        private string _buySeriesText;
        public string buySeriesText
        {
            get { return _buySeriesText; }
            set { SetProperty(ref _buySeriesText, value); }
        }

        private bool _bShowSeriesVipInfo;
        public bool bShowSeriesVipInfo
        {
            get { return _bShowSeriesVipInfo; }
            set { SetProperty(ref _bShowSeriesVipInfo, value); }
        }

        private string _seriesVipInfo;
        public string seriesVipInfo
        {
            get { return _seriesVipInfo; }
            set { SetProperty(ref _seriesVipInfo, value); }
        }
    }
}
