/*
 * Rebuilds a list of SegmentNameVM objects on each ProcessDto call, replacing the previous list.
 * When visible, it asks each one to draw with the same paint-surface arguments, in DTO order.
 */
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class SegmentedRingNamesVM : RingSubControlBase
  {
    #region Fields

    private readonly List<SegmentNameVM> m_segmentNames = new List<SegmentNameVM>();
    
    #endregion

    #region Properties

    public bool IsVisible { get; set; }

    #endregion

    #region Methods

    public void ProcessDto(SegmentedRingNamesDto segmentedRingNamesDto)
    {
      m_segmentNames.Clear();

      IsVisible = segmentedRingNamesDto.IsVisible;
      // The DTO and its SegmentNames collection must both be non-null. An empty collection simply
      // leaves nothing to draw.
      foreach (SegmentNameDto segmentNameDto in segmentedRingNamesDto.SegmentNames)
      {
        SegmentNameVM segmentNameVM = new SegmentNameVM();
        segmentNameVM.ProcessDto(segmentNameDto);
        
        m_segmentNames.Add(segmentNameVM);
      }
    }

    protected override void DrawControl()
    {
      if (!IsVisible)
        return;
      
      foreach (SegmentNameVM segmentNameVM in m_segmentNames)
        segmentNameVM.Draw(m_args);
    }

    #endregion
  }
}
