/*
 * Declares page data with state value and text, a repeatable flag, a log string, a list of
 * ResultElement items and three header texts, all read-write.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    public interface IRelocationWizardPage7Dto : IWizardPageDto
    {
        string MeasurementStateText { get; set; }
        int MeasurementState { get; set; }
        bool IsRepeatable { get; set; }
        string LogList { get; set; }
        IList<ResultElement> ResultList { get; set; }
        string BeforeRelocationHeader { get; set; }
        string AfterRelocationHeader { get; set; }
        string DeviationHeader { get; set; }
    }
}
