/*
 * Owns the full ring picture. ProcessDto hands each part of a RingUcDto to its sub view model,
 * then raises PaintSurfaceRedraw. The paint command clears the canvas and lets every part draw
 * itself. Each part sizes itself from the same canvas width, so all parts share one centre and
 * radius.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp.Views.Maui;
using CyveLia.Extensions;
using CyveLia.Resources.Styles;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class RingUCVM : ObservableObject
  {
    #region Fields

    private Brush m_drawingOuterBackground;
    private bool m_primaryRingClearanceVisible;
    private double               m_height;
    
    #endregion
    
    #region Events and Delegates

    public event Action PaintSurfaceRedraw;

    #endregion

    #region Properties

    public double Height
    {
      get => m_height;
      set => SetProperty(ref m_height, value);
    }

    public Brush DrawingOuterBackground
    {
      get => m_drawingOuterBackground;
      set => SetProperty(ref m_drawingOuterBackground, value);
    }          
    public ICommand PaintSurfaceCommand { get; }

    public bool PrimaryRingClearanceVisible
    {
      get => m_primaryRingClearanceVisible;
      set => SetProperty(ref m_primaryRingClearanceVisible, value);
    }

    private readonly RingVM m_ringVM1 = new RingVM();
    private readonly RingVM m_ringVM2 = new RingVM();

    private readonly JackShoeRingVM m_jackShoeRingVM = new JackShoeRingVM();
    private readonly SegmentedRingNamesVM m_segmentedRingNamesVM = new SegmentedRingNamesVM();
    private readonly LeadTscVM m_leadTscVM = new LeadTscVM();
    private readonly ReferenceRingNameVM m_referenceRingNameVM = new ReferenceRingNameVM();
    
    public NextRingsVM NextRingsVM { get; } = new NextRingsVM();

    #endregion

    #region Constructors

    public RingUCVM()
    {
      DrawingOuterBackground = new SolidColorBrush(Colors.Transparent);
      PaintSurfaceCommand    = new RelayCommand<SKPaintSurfaceEventArgs>(OnPaintSurface);
    }

    #endregion

    #region Methods

    /// <summary>
    /// The height is set to the given width, which keeps the drawing area square.
    /// </summary>
    public void SetSize(double width)
    {
      Height = width;
    }

    public void ProcessDto(RingUcDto ringUcDto)
    {
      // A null DTO is ignored entirely, including the redraw request.
      if (ringUcDto == null)
        return;
      
      m_ringVM1.ProcessDto(ringUcDto.Ring1Dto);

      m_leadTscVM.ProcessDto(ringUcDto.LeadTscDto);

      m_ringVM2.ProcessDto(ringUcDto.Ring2Dto);
      NextRingsVM.ProcessDto(ringUcDto.NextRingsDto);
      m_referenceRingNameVM.ProcessDto(ringUcDto.ReferenceRingNameDto);
      m_jackShoeRingVM.ProcessDto(ringUcDto.JackShoeRingDto);
      m_segmentedRingNamesVM.ProcessDto(ringUcDto.SegmentedRingNamesDto);

      PrimaryRingClearanceVisible = ringUcDto.PrimaryRingClearanceVisible;

      // The not-allowed colour is only ever set here; nothing restores the default, so it stays
      // for later DTOs on the same instance.
      if (ringUcDto.IsForReportButNotAllowedRing)
        m_ringVM1.RingColor = PririzoBrushesProvider.RingBuildListRingSequenceNotAllowedBackground;

      // Raised last so that a redraw sees every part already updated. Nothing is raised when no
      // handler is attached.
      PaintSurfaceRedraw?.Invoke();
    }

    private void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
      // Clear with no colour resets the canvas to transparent, so nothing from the previous paint
      // remains.
      args.Surface.Canvas.Clear();
      
      // Order matters because later parts paint over earlier ones: the first ring is the bottom
      // layer and the segment names are on top.
      m_ringVM1.Draw(args);
      m_leadTscVM.Draw(args);
      m_ringVM2.Draw(args);
      NextRingsVM.Draw(args);
      m_referenceRingNameVM.Draw(args);
      m_jackShoeRingVM.Draw(args);
      m_segmentedRingNamesVM.Draw(args);
    }

    #endregion
  }
}
