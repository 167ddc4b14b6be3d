/*
 * Holds the relocation wizard's sixth-page state as plain auto-properties with no logic, on top of
 * the shared WizardPageDto members. It carries the measurement state as text and number, a list of
 * prism measurement items, NfDeviation and log texts, a target-prism-check flag and a Failure
 * flag.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    using CyveLia.ViewModels.Pririzo.OrientationWizard;

    #endregion

    [SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
    public class RelocationWizardPage6Dto : WizardPageDto, IRelocationWizardPage6Dto
    {
        #region Properties

        public string MeasurementStateText
        {
            get;
            set;
        }

        public int MeasurementState
        {
            get;
            set;
        }

        public ObservableCollection<PrismMeasurementListItemDto> PrismList { get; set; }

        public string NfDeviation
        {
            get;
            set;
        }

        public string LogList
        {
            get;
            set;
        }

        public bool IsTargetPrismCheckActive
        {
            get;
            set;
        }

        public bool Failure
        {
            get;
            set;
        }

        #endregion
    }
}
