/*
 * Turns a jack-shoe ring DTO into one JackShoeVM per entry and, when visible, has each of them
 * draw onto the same paint surface. Nothing is drawn until ProcessDto runs, because IsVisible
 * starts false and the list starts empty.
 */
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class JackShoeRingVM : RingSubControlBase
  {
    #region Fields

    private readonly List<JackShoeVM> m_jackShoes = new List<JackShoeVM>();
    #endregion

    #region Properties

    public bool IsVisible { get; set; }
    
    #endregion

    #region Methods

    public void ProcessDto(JackShoeRingDto jackShoeRingDto)
    {
      // Clearing first means each call replaces the previous set rather than adding to it.
      m_jackShoes.Clear();

      IsVisible = jackShoeRingDto.IsVisible;
      foreach (JackShoeDto jackShoeDto in jackShoeRingDto.JackShoesDto) {
        JackShoeVM jackShoeVM = new JackShoeVM();
        jackShoeVM.ProcessDto(jackShoeDto);

        m_jackShoes.Add(jackShoeVM);
      }
    }

    protected override void DrawControl()
    {
      if (!IsVisible)
        return;
      
      foreach (JackShoeVM jackShoeVM in m_jackShoes)
        jackShoeVM.Draw(m_args);
    }

    #endregion
  }
}
