/*
 * Declares the data of another relocation wizard page: a point identifier, state value and text, a
 * log held as one string, six ExtendedValue<double> values and a running flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    public interface IRelocationWizardPage4Dto : IWizardPageDto
    {
        /// <summary>
        /// Unlike the page 3 contract, PointId is a plain string here.
        /// </summary>
        string PointId { get; set; }
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        string LogList { get; set; }
        ExtendedValue<double> GlobY { get; set; }
        ExtendedValue<double> GlobX { get; set; }
        ExtendedValue<double> GlobZ { get; set; }
        ExtendedValue<double> Chainage { get; set; }
        ExtendedValue<double> OffsetHor { get; set; }
        ExtendedValue<double> OffsetVert { get; set; }
        bool IsMeasurementRunning { get; set; }
    }
}
