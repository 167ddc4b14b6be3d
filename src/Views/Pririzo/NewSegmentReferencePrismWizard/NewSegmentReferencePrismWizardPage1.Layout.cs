/*
 * Builds this wizard page's layout in code. The BindingContext is bound to a view-model property
 * of the "Locator" resource, and every other binding path resolves against that view model.
 * AimManually drives visibility: it shows the measurement-state frame and the joystick option, and
 * the InverseBoolConverter hides the position frame. Each validation image comes from
 * CreateValidationImage.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.Extensions;
using CyveLia.UIControls;

namespace CyveLia.Views.Pririzo.NewSegmentReferencePrismWizard
{
    public partial class NewSegmentReferencePrismWizardPage1 : ContentView
    {
        /// <summary>
        /// Local resources are registered first because FindResource later reads
        /// InverseBoolConverter and ColumnWidthForLabel from this dictionary. The label column is
        /// 140 wide on tablets and 90 on phones.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            Resources = resourceDictionary;
            resourceDictionary.Add("InverseBoolConverter", new InverseBoolConverter());
            resourceDictionary.Add("ColumnWidthForLabel", (GridLength)new OnIdiom<GridLength> { Tablet = new GridLength(140), Phone = new GridLength(90) });
            BackgroundColor = (Color)FindResource("WizardBackground");
            SetBinding(BindingContextProperty, new Binding("NewSegmentReferencePrismWizardPage1VM", source: FindResource("Locator")));

            Grid rootGrid = new Grid
            {
                Margin = (Thickness)FindResource("GroupContainerMargin"),
                Padding = new Thickness(3)
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());

            WizardStepLabel wizardStepLabel = new WizardStepLabel();
            Grid.SetRow(wizardStepLabel, 0);
            Grid.SetColumnSpan(wizardStepLabel, 2);
            wizardStepLabel.SetBinding(WizardStepLabel.StepCountTextProperty, "NewSegmentReferencePrismWizardPage1Dto.PositionDescription");
            wizardStepLabel.SetBinding(WizardStepLabel.StepNameTextProperty, "NewSegmentReferencePrismWizardPage1Dto.CurrentPageTitle");
            rootGrid.Children.Add(wizardStepLabel);

            Frame measurementStateFrame = new Frame { Margin = new Thickness(0, 6, 0, 6) };
            Grid.SetRow(measurementStateFrame, 1);
            Grid.SetColumn(measurementStateFrame, 0);
            Grid.SetColumnSpan(measurementStateFrame, 2);
            measurementStateFrame.BorderColor = (Color)FindResource("ElvinexOrange");
            measurementStateFrame.SetBinding(VisualElement.IsVisibleProperty, "AimManually");

            StackLayout measurementStateLayout = new StackLayout
            {
                Margin = new Thickness(7, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            Style resultImageStyle = new Style(typeof(Image));
            DataTrigger stateOffTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("NewSegmentReferencePrismWizardPage1Dto.MeasurementState"),
                Value = "2"
            };
            stateOffTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("off") });
            resultImageStyle.Triggers.Add(stateOffTrigger);
            DataTrigger stateOnTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("NewSegmentReferencePrismWizardPage1Dto.MeasurementState"),
                Value = "1"
            };
            stateOnTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("on") });
            resultImageStyle.Triggers.Add(stateOnTrigger);
            resultImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("info_small_grey186") });
            Image resultImage = new Image { Style = resultImageStyle };
            measurementStateLayout.Children.Add(resultImage);

            Label resultMessage = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            resultMessage.SetBinding(Label.TextProperty, "NewSegmentReferencePrismWizardPage1Dto.MeasurementStateText");
            measurementStateLayout.Children.Add(resultMessage);

            ActivityIndicator activityIndicator = new ActivityIndicator { HeightRequest = 24 };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsWaitingData");
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsWaitingData");
            measurementStateLayout.Children.Add(activityIndicator);

            measurementStateFrame.Content = measurementStateLayout;
            rootGrid.Children.Add(measurementStateFrame);

            StackLayout pointLayout = new StackLayout();
            Grid.SetRow(pointLayout, 2);
            Grid.SetColumn(pointLayout, 0);
            Grid.SetColumnSpan(pointLayout, 2);

            Grid pointGrid = new Grid();
            pointGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            pointGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            pointGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            pointGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pointGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)FindResource("ColumnWidthForLabel") });
            pointGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Label pointLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            Grid.SetRow(pointLabel, 0);
            Grid.SetColumn(pointLabel, 0);
            pointLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PointID");
            pointLabel.Style = (Style)FindResource("Large");
            pointGrid.Children.Add(pointLabel);

            Grid pointIdGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(pointIdGrid, 0);
            Grid.SetColumn(pointIdGrid, 1);
            pointIdGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            pointIdGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            RoundedEntry pointIdEntry = new RoundedEntry { HorizontalTextAlignment = TextAlignment.Start };
            Grid.SetColumn(pointIdEntry, 0);
            pointIdEntry.SetBinding(Entry.TextProperty, "PointId");
            pointIdGrid.Children.Add(pointIdEntry);

            Image pointIdErrorImage = CreateValidationImage("NewSegmentReferencePrismWizardPage1Dto.PointId");
            Grid.SetColumn(pointIdErrorImage, 1);
            pointIdErrorImage.Margin = new Thickness(3);
            pointIdGrid.Children.Add(pointIdErrorImage);
            pointGrid.Children.Add(pointIdGrid);

            Label prismTypeLabel = new Label();
            Grid.SetRow(prismTypeLabel, 1);
            Grid.SetColumn(prismTypeLabel, 0);
            prismTypeLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.PrismType");
            prismTypeLabel.Style = (Style)FindResource("Large");
            prismTypeLabel.VerticalTextAlignment = TextAlignment.Center;
            pointGrid.Children.Add(prismTypeLabel);

            Frame prismTypeFrame = new Frame { BackgroundColor = Colors.Gainsboro };
            Grid.SetRow(prismTypeFrame, 1);
            Grid.SetColumn(prismTypeFrame, 1);

            BorderlessPicker prismTypePicker = new BorderlessPicker { HorizontalOptions = LayoutOptions.CenterAndExpand };
            prismTypePicker.FontSize = (OnIdiom<double>)FindResource("DefaultFontSize");
            prismTypePicker.SetBinding(Picker.ItemsSourceProperty, "NewSegmentReferencePrismWizardPage1Dto.AvailablePrismTypes");
            prismTypePicker.TextColor = (Color)FindResource("MenuBackground");
            prismTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedPrismType");
            prismTypePicker.ItemDisplayBinding = new Binding("Value");
            prismTypePicker.BackgroundColor = Colors.Transparent;
            prismTypeFrame.Content = prismTypePicker;
            pointGrid.Children.Add(prismTypeFrame);

            Label ringNumberLabel = new Label();
            Grid.SetRow(ringNumberLabel, 2);
            Grid.SetColumn(ringNumberLabel, 0);
            ringNumberLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.RingNumber");
            ringNumberLabel.Style = (Style)FindResource("Large");
            ringNumberLabel.VerticalTextAlignment = TextAlignment.Center;
            pointGrid.Children.Add(ringNumberLabel);

            Grid ringNumberGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(ringNumberGrid, 2);
            Grid.SetColumn(ringNumberGrid, 1);
            ringNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            ringNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            RoundedEntry ringNumberEntry = new RoundedEntry
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Keyboard = Keyboard.Numeric
            };
            Grid.SetColumn(ringNumberEntry, 0);
            ringNumberEntry.SetBinding(Entry.TextProperty, "RingNumber");
            ringNumberGrid.Children.Add(ringNumberEntry);

            Image ringNumberErrorImage = CreateValidationImage("NewSegmentReferencePrismWizardPage1Dto.RingNumber");
            Grid.SetColumn(ringNumberErrorImage, 1);
            ringNumberErrorImage.Margin = new Thickness(3);
            ringNumberGrid.Children.Add(ringNumberErrorImage);
            pointGrid.Children.Add(ringNumberGrid);

            pointLayout.Children.Add(pointGrid);
            rootGrid.Children.Add(pointLayout);

            Grid aimManuallyGrid = new Grid();
            Grid.SetRow(aimManuallyGrid, 3);
            Grid.SetColumn(aimManuallyGrid, 0);
            Grid.SetColumnSpan(aimManuallyGrid, 2);
            aimManuallyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            aimManuallyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            Label aimManuallyLabel = new Label();
            Grid.SetRow(aimManuallyLabel, 0);
            Grid.SetColumn(aimManuallyLabel, 0);
            aimManuallyLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.AimPrismManually");
            aimManuallyLabel.Style = (Style)FindResource("Large");
            aimManuallyLabel.VerticalTextAlignment = TextAlignment.Center;
            aimManuallyLabel.VerticalOptions = LayoutOptions.Center;
            aimManuallyGrid.Children.Add(aimManuallyLabel);

            Switch aimManuallySwitch = new Switch { HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(aimManuallySwitch, 0);
            Grid.SetColumn(aimManuallySwitch, 1);
            aimManuallySwitch.SetBinding(Switch.IsToggledProperty, "AimManually");
            aimManuallyGrid.Children.Add(aimManuallySwitch);
            rootGrid.Children.Add(aimManuallyGrid);

            Frame positionFrame = new Frame();
            positionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AimManually", converter: (IValueConverter)FindResource("InverseBoolConverter")));
            Grid.SetRow(positionFrame, 4);
            Grid.SetColumn(positionFrame, 0);
            Grid.SetColumnSpan(positionFrame, 2);
            positionFrame.BorderColor = (Color)FindResource("ApplicationBackgroundColor");

            Grid positionGrid = new Grid { Margin = new Thickness(4) };
            positionGrid.RowDefinitions.Add(new RowDefinition());
            positionGrid.RowDefinitions.Add(new RowDefinition());
            positionGrid.RowDefinitions.Add(new RowDefinition());
            positionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            positionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

            Label chainageLabel = new Label();
            Grid.SetRow(chainageLabel, 0);
            Grid.SetColumn(chainageLabel, 0);
            chainageLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.Chainage");
            chainageLabel.Style = (Style)FindResource("Large");
            chainageLabel.VerticalTextAlignment = TextAlignment.Center;
            chainageLabel.VerticalOptions = LayoutOptions.Center;
            positionGrid.Children.Add(chainageLabel);

            Grid chainageGrid = CreatePositionGrid(0, "PosChainage", "NewSegmentReferencePrismWizardPage1Dto.NumberFormatPosChainage", "NewSegmentReferencePrismWizardPage1Dto.PosChainage");
            positionGrid.Children.Add(chainageGrid);

            Label horizontalDeviationLabel = new Label();
            Grid.SetRow(horizontalDeviationLabel, 1);
            Grid.SetColumn(horizontalDeviationLabel, 0);
            horizontalDeviationLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.HorizontalDeviation");
            horizontalDeviationLabel.Style = (Style)FindResource("Large");
            horizontalDeviationLabel.VerticalTextAlignment = TextAlignment.Center;
            horizontalDeviationLabel.VerticalOptions = LayoutOptions.Center;
            positionGrid.Children.Add(horizontalDeviationLabel);

            Grid horizontalDeviationGrid = CreatePositionGrid(1, "PosHor", "NewSegmentReferencePrismWizardPage1Dto.NumberFormatPosHor", "NewSegmentReferencePrismWizardPage1Dto.PosHor");
            positionGrid.Children.Add(horizontalDeviationGrid);

            Label verticalDeviationLabel = new Label();
            Grid.SetRow(verticalDeviationLabel, 2);
            Grid.SetColumn(verticalDeviationLabel, 0);
            verticalDeviationLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.VerticalDeviation");
            verticalDeviationLabel.Style = (Style)FindResource("Large");
            verticalDeviationLabel.VerticalTextAlignment = TextAlignment.Center;
            verticalDeviationLabel.VerticalOptions = LayoutOptions.Center;
            positionGrid.Children.Add(verticalDeviationLabel);

            Grid verticalDeviationGrid = CreatePositionGrid(2, "PosVert", "NewSegmentReferencePrismWizardPage1Dto.NumberFormatPosVert", "NewSegmentReferencePrismWizardPage1Dto.PosVert");
            positionGrid.Children.Add(verticalDeviationGrid);

            positionFrame.Content = positionGrid;
            rootGrid.Children.Add(positionFrame);

            Grid optionsGrid = new Grid();
            Grid.SetRow(optionsGrid, 5);
            Grid.SetColumn(optionsGrid, 0);
            Grid.SetColumnSpan(optionsGrid, 2);
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            Label useJoystickLabel = new Label();
            Grid.SetRow(useJoystickLabel, 0);
            useJoystickLabel.SetBinding(VisualElement.IsVisibleProperty, "AimManually");
            Grid.SetColumn(useJoystickLabel, 0);
            useJoystickLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.UseJoystick");
            useJoystickLabel.Style = (Style)FindResource("Large");
            optionsGrid.Children.Add(useJoystickLabel);

            Switch useJoystickSwitch = new Switch();
            useJoystickSwitch.SetBinding(VisualElement.IsVisibleProperty, "AimManually");
            Grid.SetRow(useJoystickSwitch, 0);
            Grid.SetColumn(useJoystickSwitch, 1);
            useJoystickSwitch.HorizontalOptions = LayoutOptions.End;
            useJoystickSwitch.SetBinding(Switch.IsToggledProperty, "UseJoystick");
            optionsGrid.Children.Add(useJoystickSwitch);

            Label twoFacesLabel = new Label { VerticalTextAlignment = TextAlignment.End };
            twoFacesLabel.Style = (Style)FindResource("Large");
            Grid.SetRow(twoFacesLabel, 1);
            Grid.SetColumn(twoFacesLabel, 0);
            twoFacesLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.TwoFaces");
            optionsGrid.Children.Add(twoFacesLabel);

            Switch twoFacesSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(twoFacesSwitch, 1);
            Grid.SetColumn(twoFacesSwitch, 1);
            twoFacesSwitch.SetBinding(Switch.IsToggledProperty, "IsTwoFaces");
            optionsGrid.Children.Add(twoFacesSwitch);

            Label numberSetsLabel = new Label { VerticalTextAlignment = TextAlignment.End };
            numberSetsLabel.Style = (Style)FindResource("Large");
            Grid.SetRow(numberSetsLabel, 2);
            Grid.SetColumn(numberSetsLabel, 0);
            numberSetsLabel.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Common.NumberSets");
            optionsGrid.Children.Add(numberSetsLabel);

            StackLayout numberSetsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(numberSetsLayout, 2);
            Grid.SetColumn(numberSetsLayout, 1);

            RoundedEntry numberSetsEntry = new RoundedEntry
            {
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric
            };
            numberSetsEntry.SetBinding(Entry.TextProperty, "NumberSets");
            numberSetsEntry.WidthRequest = 50;
            numberSetsLayout.Children.Add(numberSetsEntry);

            Image numberSetsErrorImage = CreateValidationImage("NewSegmentReferencePrismWizardPage1Dto.NumberSets");
            numberSetsLayout.Children.Add(numberSetsErrorImage);
            optionsGrid.Children.Add(numberSetsLayout);
            rootGrid.Children.Add(optionsGrid);

            Label warningMessage = new Label { VerticalTextAlignment = TextAlignment.End };
            Grid.SetRow(warningMessage, 6);
            Grid.SetColumn(warningMessage, 0);
            Grid.SetColumnSpan(warningMessage, 2);
            warningMessage.Text = GetText("CyveLia.Core.Modules.Navigation.Assistants.Relocation.PleaseHideTargetPrism");
            warningMessage.Style = (Style)FindResource("Large");
            rootGrid.Children.Add(warningMessage);

            WizardButtons wizardButtons = new WizardButtons();
            Grid.SetRow(wizardButtons, 7);
            Grid.SetColumn(wizardButtons, 0);
            Grid.SetColumnSpan(wizardButtons, 2);
            rootGrid.Children.Add(wizardButtons);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds the value cell of one position row in column 1: a bound entry takes 75 of 100
        /// star parts, a number-format label takes 25, and the error image is auto-sized.
        /// </summary>
        private Grid CreatePositionGrid(int row, string valuePath, string numberFormatPath, string fieldPath)
        {
            Grid grid = new Grid();
            Grid.SetRow(grid, row);
            Grid.SetColumn(grid, 1);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            RoundedEntry entry = new RoundedEntry();
            entry.SetBinding(Entry.TextProperty, valuePath);
            Grid.SetColumn(entry, 0);
            grid.Children.Add(entry);

            Label numberFormatLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            numberFormatLabel.SetBinding(Label.TextProperty, numberFormatPath);
            Grid.SetColumn(numberFormatLabel, 1);
            numberFormatLabel.BackgroundColor = (Color)FindResource("ApplicationBackgroundColor");
            grid.Children.Add(numberFormatLabel);

            Image errorImage = CreateValidationImage(fieldPath);
            Grid.SetColumn(errorImage, 2);
            grid.Children.Add(errorImage);

            return grid;
        }

        private Image CreateValidationImage(string fieldPath)
        {
            Image image = new Image { Source = ImageSource.FromFile("off") };
            // The image shows only while the field's IsValid is false, and tapping it passes that
            // field's ValidationError to ShowInfoCommand.
            image.SetBinding(VisualElement.IsVisibleProperty, new Binding(fieldPath + ".IsValid", converter: (IValueConverter)FindResource("InverseBoolConverter")));

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ShowInfoCommand");
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, fieldPath + ".ValidationError");
            image.GestureRecognizers.Add(tapGestureRecognizer);

            return image;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, then in the application's, and returns null
        /// when neither holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        private static string GetText(string key)
        {
            return (string)((IMarkupExtension)new TextResourceExtension { Text = key }).ProvideValue(null);
        }
    }
}
