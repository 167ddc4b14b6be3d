/*
 * Wraps one RingItemDto for the ring list. The constructor precomputes the multi-line info text
 * and the background brush from the DTO flags. It also builds a paint command that draws the
 * build-direction arrow on a Skia surface. The DTO reference is kept for Name, Number, Timestamp
 * and the paint handler, but Info and the brush are not recomputed if the DTO changes later.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using CyveLia.Extensions;
using CyveLia.Resources.Styles;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingItem
{
    private const    int        HeadWidth = 3;
    private const    int        HeadHeight = 3;
    private readonly RingItemDto m_ringItemDto;

    public string Name => m_ringItemDto.Name!;

    public string Number => m_ringItemDto.Number!;

    public string Timestamp => m_ringItemDto.Timestamp!;

    public ICommand PaintSurfaceCommand { get; }

    public string Info { get; }

    public Brush EllipseBackgroundColor { get; }

    public RingItem(RingItemDto ringItemDto)
    {
        m_ringItemDto = ringItemDto;
        // Info starts with the timestamp and gains one line per message: timestamp t with messages
        // a and b gives t\na\nb. While Info is still blank, the message is appended without a
        // newline, so an empty timestamp adds no leading blank line.
        Info = Timestamp;
        if (m_ringItemDto.Infos != null)
        {
            foreach (var info in m_ringItemDto.Infos)
            {
                if (string.IsNullOrWhiteSpace(Info))
                {
                    Info += info.Message!;
                }
                else
                {
                    Info += ("\n" + info.Message);
                }
            }
        }

        // The flags are checked in priority order: an already built ring, then the first next
        // ring, then a TSC warning or inside-machine build. Anything else gets the data grid
        // background.
        if (ringItemDto.IsAlreadyBuilt)
        {
            EllipseBackgroundColor = new SolidColorBrush(PririzoBrushesProvider.RingBuildListReferenceRingBackgroundColor.ToMauiColor());
        }
        else if (ringItemDto.IsFirstNextRing)
        {
            EllipseBackgroundColor = new SolidColorBrush(PririzoBrushesProvider.RingBuildListFirstNextRingBackgroundColor.ToMauiColor());
        }
        else if (ringItemDto.HasTscWarning || ringItemDto.WillBeBuiltInsideMachine)
        {
            EllipseBackgroundColor = new SolidColorBrush(PririzoBrushesProvider.RingBuildListInsideMachineBackgroundColor.ToMauiColor());
        }
        else
        {
            EllipseBackgroundColor = new SolidColorBrush(PririzoBrushesProvider.DataGridBackgroundColor.ToMauiColor());
        }

        PaintSurfaceCommand = new RelayCommand<SKPaintSurfaceEventArgs>(OnPaintSurface);
    }

    private void OnPaintSurface(SKPaintSurfaceEventArgs? args)
    {
        if (args != null)
        {
            SKImageInfo imageInfo = args.Info;
            SKCanvas    canvas    = args.Surface.Canvas;
            canvas.Clear();

            using SKPaint paint = new SKPaint();
            paint.Color         = Colors.Black.ToSKColor();
            paint.IsAntialias   = true;
            paint.Style         = SKPaintStyle.Stroke;
            paint.StrokeWidth   = 10;

            // The arrow spans half the surface width through its centre. Example: a 200x100
            // surface with BuildDirection 0 gives radius 50 and centre (100,50), so the arrow runs
            // from (100,100) to (100,0), pointing up because canvas y grows downward.
            float radius      = imageInfo.Width / 4.0f;
            var   arrowFrom = CalculateDrawPoint(m_ringItemDto.BuildDirection, -radius, imageInfo.Width / 2.0, imageInfo.Height / 2.0);
            var   arrowTo   = CalculateDrawPoint(m_ringItemDto.BuildDirection, radius, imageInfo.Width / 2.0, imageInfo.Height / 2.0);
            canvas.DrawArrow(paint, arrowFrom, arrowTo, HeadWidth, HeadHeight);
        }
    }

    /// <summary>
    /// Subtracting π/2 makes angle 0 point straight up instead of to the right. A negative radius
    /// gives the point on the opposite side of the centre.
    /// </summary>
    private SKPoint CalculateDrawPoint(double angle, float radius, double centerX, double centerY)
    {
        var retCoordinate = CalculateCoordinate(angle - (Math.PI / 2), radius, centerX, centerY);
        return new (
                    (float)retCoordinate.X,
                    (float)retCoordinate.Y
                   );
    }

    private Microsoft.Maui.Graphics.Point CalculateCoordinate(double angle, float radius, double centerX, double centerY)
    {
        var    x      = radius * Math.Cos(angle);
        var    y      = radius * Math.Sin(angle);
        return new (x + centerX, y + centerY);
    }
}
