/*
 * Holds a DataGrid column's header text, visibility, width value and width unit as bindable
 * properties, with each setter storing the value and then calling NotifyPropertyChanged with its
 * own property name. It can be filled from an existing column and turned back into a
 * DataGridLength. DataGridController.SetDataGridColumnDisplayInfo reads Visible, Width and
 * UnitType from it to apply them to a grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalleTo
{
    public class ColumnDisplayInfo : NotifyPropertyClass
    {       
        private string _header;

        public string Header
        {
            get { return _header; }
            set { _header = value; NotifyPropertyChanged(nameof(Header)); }
        }

        private bool _visible;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; NotifyPropertyChanged(nameof(Visible)); }
        }

        private double _width;

        public double Width
        {
            get { return _width; }
            set { _width = value; NotifyPropertyChanged(nameof(Width)); }
        }

        private DataGridLengthUnitType _unitType;

        public DataGridLengthUnitType UnitType
        {
            get { return _unitType; }
            set { _unitType = value; NotifyPropertyChanged(nameof(UnitType)); }
        }

        /// <summary>
        /// Lists every DataGridLengthUnitType value, such as Auto, Pixel and Star, so a selector
        /// bound to UnitType can offer all of them.
        /// </summary>
        public Array UnitItems => Enum.GetValues(typeof(DataGridLengthUnitType));

        public ColumnDisplayInfo()
        {

        }

        public ColumnDisplayInfo(DataGridColumn column)
        {
            Header = column.Header.ToString();
            // Only Visibility.Visible maps to true, so Hidden and Collapsed both become false.
            Visible = column.Visibility == Visibility.Visible;
            // Width keeps only the number, and UnitType keeps its meaning, e.g. 2 with Star or 120
            // with Pixel.
            Width = column.Width.Value;
            UnitType = column.Width.UnitType;
        }

        public DataGridLength GetDataGridLength()
        {
            return new DataGridLength(Width, UnitType);
        }
    }
}
