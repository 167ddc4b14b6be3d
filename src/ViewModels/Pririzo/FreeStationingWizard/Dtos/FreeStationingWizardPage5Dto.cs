/*
 * Property-only data for page 5 of the free stationing wizard. FreeStationingWizardPage5VM
 * deserializes it from a JSON broadcast and copies its two prism lists into its own observable
 * collections.
 */
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard.Dtos;

public class FreeStationingWizardPage5Dto : WizardPageDto, IFreeStationingWizardPage5Dto
{
    public string MeasurementStateText { get; set; }

    public int MeasurementState { get; set; }

    public bool IsMeasurementRunning { get; set; }

    public string LogList { get; set; }

    public IList<CheckablePointIdAndPrismUsageType> NewPrisms { get; set; }

    public IList<CheckablePointId> BacksightPrisms { get; set; }

    public bool ShowBacksightPrismList { get; set; }
}
