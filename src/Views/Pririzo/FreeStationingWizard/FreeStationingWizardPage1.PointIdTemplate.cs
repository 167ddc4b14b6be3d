/*
 * Builds the data template for the point ID grid column, sizing its cells from the DefaultFontSize
 * resource resolved for the current device idiom.
 */
using Microsoft.AspNet.SignalR.Client;
using System.Linq.Expressions;
using CyveLia.Models;
using CyveLia.Extensions;
using DLToolkit.Maui.Controls;
using Maui.DataGrid;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

public partial class FreeStationingWizardPage1 : ContentView
{
    private DataTemplate CreatePointIdTemplate()
    {
        // The factory runs for each created cell, so the font size is looked up again every time.
        return new DataTemplate(() => PrismGridCells.PointId(GetDefaultFontSize(), "PointID"));
    }

    private double GetDefaultFontSize()
    {
        // A value in this view's own resources wins over the application-wide one.
        if (Resources.TryGetValue("DefaultFontSize", out var fontSize))
            return (OnIdiom<double>)fontSize;

        return (OnIdiom<double>)Application.Current.Resources["DefaultFontSize"];
    }
}
