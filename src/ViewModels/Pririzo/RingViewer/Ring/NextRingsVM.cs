/*
 * Builds one NextRingVM per DTO entry and orders them by first name. When visible, it draws them
 * in that order, so later labels paint over earlier ones.
 */
using System.Collections.Generic;
using System.Linq;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class NextRingsVM : RingSubControlBase
  {
    #region Properties

    public   bool             IsVisible { get; set; }
    public List<NextRingVM> NextRings { get; private set; } = new List<NextRingVM>();

    #endregion

    #region Methods

    public void ProcessDto(NextRingsDto nextRingsDto)
    {
      IsVisible = nextRingsDto.IsVisible;

      NextRings.Clear();
      foreach (NextRingDto nextRingDto in nextRingsDto.NextRings)
      {
        NextRingVM nextRingVM = new NextRingVM();
        nextRingVM.ProcessDto(nextRingDto);

        NextRings.Add(nextRingVM);
      }

      // OrderBy is stable, so entries with equal first names keep their DTO order. After sorting,
      // the property holds a new list.
      NextRings = NextRings.OrderBy(x => x.Name1).ToList();
    }

    protected override void DrawControl()
    {
      if (!IsVisible)
        return;
      
      foreach (NextRingVM nextRingVM in NextRings)
        nextRingVM.Draw(m_args);
    }

    #endregion
  }
}
