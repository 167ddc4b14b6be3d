/*
 * Holds one prism row of the wizard grids, filled from the server's JSON and bound to the screen.
 * The five switches raise PropertyChanged through SetProperty only when their value changes, and
 * the page models listen for this to send edits. The remaining properties are plain values with no
 * notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// A row of the wizards' prism grids. Changes of the switches are notified, so the owning list
    /// can send them to the server.
    /// </summary>
    public class PrismMeasurementListItemDto : ObservableObject
    {
        private bool m_isToBeMeasured;
        private bool m_isToBeSaved;
        private bool m_isSelected;
        private bool m_isMeasuredFirst;
        private bool m_isChecked;

        public bool IsToBeMeasured
        {
            get => m_isToBeMeasured;
            set => SetProperty(ref m_isToBeMeasured, value);
        }

        public bool IsToBeSaved
        {
            get => m_isToBeSaved;
            set => SetProperty(ref m_isToBeSaved, value);
        }

        public bool IsSelected
        {
            get => m_isSelected;
            set => SetProperty(ref m_isSelected, value);
        }

        public bool IsMeasuredFirst
        {
            get => m_isMeasuredFirst;
            set => SetProperty(ref m_isMeasuredFirst, value);
        }

        public bool IsChecked
        {
            get => m_isChecked;
            set => SetProperty(ref m_isChecked, value);
        }

        /// <summary>
        /// Changing these does not notify bound views, so they keep showing what the reply set;
        /// each deviation text has its own validity flag.
        /// </summary>
        public string PointID { get; set; }
        public int Status { get; set; }
        public string DeviationX { get; set; }
        public bool DeviationXValid { get; set; }
        public string DeviationY { get; set; }
        public bool DeviationYValid { get; set; }
        public string DeviationZ { get; set; }
        public bool DeviationZValid { get; set; }
        public string HCorrection { get; set; }
        public bool HCorrectionValid { get; set; }
        public string QCorrection { get; set; }
        public string SCorrection { get; set; }
        public string PrismType { get; set; }
        public string RingNumber { get; set; }
    }
}
