/*
 * One row of the coordinate list, filled by Json.NET from one element of the GetState array. The
 * view model sorts rows by Identifier or AttributeString and sends IdentifierId when a row is
 * opened. OpenCoordinateCommand is assigned by the view model after deserialization.
 */
using System;
using System.Windows.Input;

namespace CyveLia.ViewModels.Pririzo.CoordinateManager
{
    internal class ListCoordinateDto : IListCoordinateDto
    {
        public long IdentifierId { get; set; }
        public string Identifier { get; set; }
        public double Y { get; set; }
        public double X { get; set; }
        public double Z { get; set; }
        public double? Chainage { get; set; }
        public double? DeviationHz { get; set; }
        public double? DeviationVt { get; set; }
        public string PrismType { get; set; }
        public string AttributeString { get; set; }
        public DateTime CTime { get; set; }
        public DateTime MTime { get; set; }
        public string User { get; set; }
        public bool IsEnabled { get; set; }
        
        public ICommand OpenCoordinateCommand { get; set; }
    }
}
