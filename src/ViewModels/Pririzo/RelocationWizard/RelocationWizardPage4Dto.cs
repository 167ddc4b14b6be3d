/*
 * Holds the state of the relocation wizard's fourth page as plain auto-properties with no logic of
 * their own, on top of the shared WizardPageDto members. It carries a point id, the measurement
 * state as both text and number, a log text and a running flag. It also carries global X/Y/Z
 * coordinates, chainage and horizontal and vertical offsets, each wrapped as ExtendedValue<double>
 * rather than a bare double.
 */
namespace CyveLia.ViewModels.Pririzo.RelocationWizard
{
    #region Using Directives

    using CyveLia.Models;

    #endregion

    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly while the interface
    /// it implements is what the rest of the code can depend on.
    /// </summary>
    class RelocationWizardPage4Dto : WizardPageDto, IRelocationWizardPage4Dto
    {
        #region Properties

        public string PointId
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

        public string LogList
        {
            get;
            set;
        }

        /// <summary>
        /// GlobY is declared before GlobX, so member order here does not follow axis order.
        /// </summary>
        public ExtendedValue<double> GlobY
        {
            get;
            set;
        }

        public ExtendedValue<double> GlobX
        {
            get;
            set;
        }

        public ExtendedValue<double> GlobZ
        {
            get;
            set;
        }

        public ExtendedValue<double> Chainage
        {
            get;
            set;
        }

        public ExtendedValue<double> OffsetHor
        {
            get;
            set;
        }

        public ExtendedValue<double> OffsetVert
        {
            get;
            set;
        }

        public bool IsMeasurementRunning
        {
            get;
            set;
        }

        #endregion
    }
}
