/*
 * Builds this wizard page's view tree in code rather than XAML. A step label sits on top, and
 * below it either the measurement state and log panel or the prism lists is shown: the measurement
 * panel binds to ShowMeasurementView and the prism lists to its inverse. Wizard buttons sit
 * beneath, in a column FlexLayout.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Maui.DataGrid;
using Microsoft.Maui.Layouts;
using DataGridColumn = Maui.DataGrid.DataGridColumn;
using Button = Microsoft.Maui.Controls.Button;
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using Grid = Microsoft.Maui.Controls.Grid;
using FlexLayout = Microsoft.Maui.Controls.FlexLayout;
using DataGrid = Maui.DataGrid.DataGrid;
using CyveLia.UIControls;
using CyveLia.Extensions;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

public partial class FreeStationingWizardPage5 : ContentView
{
    /// <summary>
    /// Resources is assigned first because GetResource checks it before application resources, and
    /// the InverseBoolConverter used later comes from there. The state icon shows the grey info
    /// image unless MeasurementState is "1" or "2".
    /// </summary>
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "InverseBoolConverter", new InverseBoolConverter() }
        };
        BackgroundColor = GetResource<Color>("WizardBackground");
        SetBinding(BindingContextProperty, new Binding("FreeStationingWizardPage5VM", source: GetResource<object>("Locator")));

        var stepLabel = new WizardStepLabel();
        Grid.SetRow(stepLabel, 0);
        stepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, "FreeStationingWizardPage5Dto.PositionDescription");
        stepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, "FreeStationingWizardPage5Dto.CurrentPageTitle");

        var measurementStateIcon = new Image
        {
            Style = new Style(typeof(Image))
            {
                Triggers =
                {
                    new DataTrigger(typeof(Image))
                    {
                        Binding = new Binding("FreeStationingWizardPage5Dto.MeasurementState"),
                        Value = "2",
                        Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("off") } }
                    },
                    new DataTrigger(typeof(Image))
                    {
                        Binding = new Binding("FreeStationingWizardPage5Dto.MeasurementState"),
                        Value = "1",
                        Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("on") } }
                    }
                },
                Setters = { new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("info_small_grey186") } }
            }
        };

        var measurementStateLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center
        };
        measurementStateLabel.SetBinding(Label.TextProperty, "FreeStationingWizardPage5Dto.MeasurementStateText");

        var waitingIndicator = new ActivityIndicator { HeightRequest = 24d };
        waitingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsWaitingData");
        waitingIndicator.SetBinding(IsVisibleProperty, "IsWaitingData");

        var measurementStateFrame = new Frame
        {
            BorderColor = GetResource<Color>("ElvinexOrange"),
            Content = new StackLayout
            {
                Margin = new Thickness(7, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children = { measurementStateIcon, measurementStateLabel, waitingIndicator }
            }
        };
        Grid.SetRow(measurementStateFrame, 0);

        var logLabel = new Label { Style = GetResource<Style>("MeasurementLogStyle") };
        logLabel.SetBinding(Label.TextProperty, "FreeStationingWizardPage5Dto.LogList");

        var logFrame = new Frame
        {
            Padding = new Thickness(6, 2, 0, 2),
            BorderColor = GetResource<Color>("ApplicationBackgroundColor"),
            Content = new ScrollView { Content = logLabel }
        };
        Grid.SetRow(logFrame, 1);

        var measurementGrid = new Grid
        {
            Margin = GetResource<Thickness>("GroupContainerMargin"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children = { measurementStateFrame, logFrame }
        };
        Grid.SetRow(measurementGrid, 1);
        measurementGrid.SetBinding(IsVisibleProperty, "ShowMeasurementView");

        var newPrismsHeader = new Label
        {
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.NewPrismsHeader"),
            Style = GetResource<Style>("LargeAndBold"),
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = GetResource<Thickness>("GroupContainerMargin")
        };
        Grid.SetRow(newPrismsHeader, 0);

        var newPrismsGrid = new DataGrid
        {
            HeightRequest = 200d,
            RowHeight = GetResource<OnIdiom<int>>("DataGridRowHeightForWizards"),
            BorderColor = GetResource<Color>("ApplicationBackgroundColor"),
            Columns =
            {
                new DataGridColumn
                {
                    PropertyName = ".",
                    HorizontalContentAlignment = LayoutOptions.StartAndExpand,
                    Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
                    Width = new GridLength(2, GridUnitType.Star),
                    CellTemplate = new DataTemplate(CreateNewPrismIdCell)
                },
                new DataGridColumn
                {
                    Width = GridLength.Star,
                    Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.PointType"),
                    SortingEnabled = false,
                    CellTemplate = new DataTemplate(CreateNewPrismTypeCell)
                }
            }
        };
        newPrismsGrid.SetBinding(DataGrid.ItemsSourceProperty, "NewPrismList");

        var newPrismsFrame = new Frame
        {
            BackgroundColor = GetResource<Color>("ApplicationBackgroundColor"),
            Padding = new Thickness(2, 6),
            Content = newPrismsGrid
        };
        Grid.SetRow(newPrismsFrame, 1);

        var measureAnotherPrismButton = new Button
        {
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.MeasureAnotherPrismButton"),
            Style = GetResource<Style>("WizardButtonFont"),
            HorizontalOptions = LayoutOptions.End,
            Padding = new Thickness(8, 0),
            BackgroundColor = Colors.Gainsboro,
            CornerRadius = 15,
            TextColor = GetResource<Color>("MenuBackground")
        };
        Grid.SetRow(measureAnotherPrismButton, 2);
        measureAnotherPrismButton.SetBinding(Button.CommandProperty, "MeasureAnotherPrismCommand");

        var backsightPrismsHeader = new Label
        {
            Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.DirectionControlWizard.Page1.TitlePrismList"),
            Style = GetResource<Style>("LargeAndBold"),
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = GetResource<Thickness>("GroupContainerMargin")
        };
        Grid.SetRow(backsightPrismsHeader, 3);
        backsightPrismsHeader.SetBinding(IsVisibleProperty, "ShowBacksightPrismList");

        var backsightPrismsGrid = new DataGrid
        {
            HeightRequest = 200d,
            RowHeight = GetResource<OnIdiom<int>>("DataGridRowHeightForWizards"),
            BorderColor = GetResource<Color>("ApplicationBackgroundColor"),
            Columns =
            {
                new DataGridColumn
                {
                    PropertyName = ".",
                    HorizontalContentAlignment = LayoutOptions.StartAndExpand,
                    Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID"),
                    Width = new GridLength(2, GridUnitType.Star),
                    CellTemplate = new DataTemplate(CreateBacksightPrismIdCell)
                },
                new DataGridColumn
                {
                    Width = GridLength.Star,
                    Title = GetText("CyveLia.Core.Modules.Navigation.Assistants.FreeStationing.Page5.BacksightPrismToRemove"),
                    SortingEnabled = false,
                    CellTemplate = new DataTemplate(CreateBacksightPrismRemoveCell)
                }
            }
        };
        backsightPrismsGrid.SetBinding(DataGrid.ItemsSourceProperty, "PrismList");

        var backsightPrismsFrame = new Frame
        {
            BackgroundColor = GetResource<Color>("ApplicationBackgroundColor"),
            Padding = new Thickness(2, 6),
            Content = backsightPrismsGrid
        };
        Grid.SetRow(backsightPrismsFrame, 4);
        backsightPrismsFrame.SetBinding(IsVisibleProperty, "ShowBacksightPrismList");

        var prismsGrid = new Grid
        {
            Margin = GetResource<Thickness>("GroupContainerMargin"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children = { newPrismsHeader, newPrismsFrame, measureAnotherPrismButton, backsightPrismsHeader, backsightPrismsFrame }
        };

        var prismsScrollView = new ScrollView { Content = prismsGrid };
        Grid.SetRow(prismsScrollView, 1);
        prismsScrollView.SetBinding(IsVisibleProperty, new Binding("ShowMeasurementView", converter: GetResource<IValueConverter>("InverseBoolConverter")));

        var pageGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Children = { stepLabel, measurementGrid, prismsScrollView }
        };

        var pageScrollView = new ScrollView { Content = pageGrid };
        FlexLayout.SetGrow(pageScrollView, 1f);
        FlexLayout.SetBasis(pageScrollView, new FlexBasis(0.9f, true));

        var wizardButtons = new WizardButtons { Margin = new Thickness(0, 4, 0, 0) };
        FlexLayout.SetAlignSelf(wizardButtons, FlexAlignSelf.Stretch);

        Content = new FlexLayout
        {
            Margin = GetResource<Thickness>("GroupContainerMargin"),
            Direction = FlexDirection.Column,
            Children = { pageScrollView, wizardButtons }
        };
    }

    /// <summary>
    /// Point ID cell of the new prisms grid, in the grey frame the prism grids use for their first
    /// column.
    /// </summary>
    private object CreateNewPrismIdCell() => CreatePointIdCell();

    /// <summary>
    /// Usage cell of the new prisms grid: the prism's usage type as text.
    /// </summary>
    private object CreateNewPrismTypeCell() => PrismGridCells.Text(GetResource<OnIdiom<double>>("DefaultFontSize"), "PrismUsageAsString");

    /// <summary>
    /// Shares CreatePointIdCell with the new prisms grid, so both ID columns look the same.
    /// </summary>
    private object CreateBacksightPrismIdCell() => CreatePointIdCell();

    /// <summary>
    /// "To remove" cell of the backsight prisms grid: a switch bound to the row's IsChecked.
    /// </summary>
    private object CreateBacksightPrismRemoveCell() => PrismGridCells.Toggle("IsChecked");

    private Frame CreatePointIdCell() => PrismGridCells.PointId(GetResource<OnIdiom<double>>("DefaultFontSize"), "PointId");

    private T GetResource<T>(string key)
    {
        // Page-level keys shadow application-wide keys with the same name.
        if (Resources.TryGetValue(key, out var value))
            return (T)value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return (T)value;
        // A missing key throws here instead of returning a default value.
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }

    private static string GetText(string key) =>
        (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(new XamlServiceProvider());
}
