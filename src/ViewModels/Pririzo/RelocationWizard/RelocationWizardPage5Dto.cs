/*
 * Holds the relocation wizard's fifth-page state as plain settable properties.
 * RelocationWizardPage5VM fills it from a JSON payload with ToObject. From it, the view model
 * copies BacksightPrisms into its own list and pushes IsTwoFaces, NumberSets and UseJoystick into
 * its bound properties. OtherPrisms stays on the DTO, and AddPrismMethod removes items from it.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;

    using CyveLia.Models;
    using CyveLia.ViewModels.Pririzo.OrientationWizard;

    #endregion

    [SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
    public class RelocationWizardPage5Dto : WizardPageDto, IRelocationWizardPage5Dto
    {
        #region Properties

        public string StationID
        {
            get;
            set;
        }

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

        public ObservableCollection<PrismMeasurementListItemDto> BacksightPrisms
        { 
            get; 
            set; 
        }

        public ObservableCollection<PrismMeasurementListItemDto> OtherPrisms
        {
            get;
            set;
        }
        
        public bool IsTwoFaces
        {
            get;
            set;
        }

        /// <summary>
        /// May be null in a payload; the view model reads NumberSets?.Value, so a missing value
        /// becomes a null NumberSets text there.
        /// </summary>
        public ExtendedValue<int> NumberSets
        {
            get;
            set;
        }

        public bool UseJoystick
        {
            get;
            set;
        }

        #endregion
    }
}
