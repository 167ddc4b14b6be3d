using System.CodeDom.Compiler;
using Maui.DataGrid;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using CyveLia.UIControls;
using CyveLia.ViewModels.Service;

namespace CyveLia
{
  [XamlFilePath("App.xaml")]
  public partial class App : Application
  {
    [GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    private void InitializeComponent()
    {
      var resourceDictionary = new ResourceDictionary();

      var applicationBackgroundColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f);
      var elvinexOrange = new Color(0.9764706f, 0.7254902f, 0.101960786f, 1f);
      var menuBackground = new Color(0.2f, 0.2f, 0.2f, 1f);
      var wizardBackground = new Color(1f, 1f, 1f, 1f);
      resourceDictionary.Add("ApplicationBackgroundColor", applicationBackgroundColor);
      resourceDictionary.Add("ElvinexOrange", elvinexOrange);
      resourceDictionary.Add("MenuBackground", menuBackground);
      resourceDictionary.Add("WizardBackground", wizardBackground);

      var defaultFontSize = new OnIdiom<double> { Tablet = 24.0, Phone = 12.0 };
      resourceDictionary.Add("DefaultFontSize", defaultFontSize);
      var largeFontSize = new OnIdiom<double> { Tablet = 28.0, Phone = 14.0 };
      resourceDictionary.Add("LargeFontSize", largeFontSize);
      var heightRequestForLogList = new OnIdiom<double> { Tablet = 250.0, Phone = 100.0 };
      resourceDictionary.Add("HeightRequestForLogListForWizards", heightRequestForLogList);
      var dataGridRowHeight = new OnIdiom<int> { Tablet = 62, Phone = 32 };
      resourceDictionary.Add("DataGridRowHeightForWizards", dataGridRowHeight);

      var gridStyle = new Style(typeof(Grid));
      gridStyle.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 6.0 });
      gridStyle.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 6.0 });
      resourceDictionary.Add(gridStyle);

      var frameStyle = new Style(typeof(Frame));
      frameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 15f });
      frameStyle.Setters.Add(new Setter { Property = Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, Value = new Thickness(0.0, 3.0, 0.0, 0.0) });
      frameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
      resourceDictionary.Add(frameStyle);

      var switchInGridStyle = new Style(typeof(Switch));
      switchInGridStyle.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.0 });
      resourceDictionary.Add("SwitchInGrid", switchInGridStyle);

      resourceDictionary.Add("Locator", new ViewModelLocator());

      var groupContainerMargin = default(Thickness);
      groupContainerMargin.Left = 10.0;
      groupContainerMargin.Top = 6.0;
      groupContainerMargin.Right = 10.0;
      groupContainerMargin.Bottom = 6.0;
      resourceDictionary.Add("GroupContainerMargin", groupContainerMargin);

      var labelStyle = new Style(typeof(Label));
      labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add(labelStyle);

      var entryStyle = new Style(typeof(Entry));
      entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add(entryStyle);

      var pickerStyle = new Style(typeof(Picker));
      pickerStyle.Setters.Add(new Setter { Property = Picker.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add(pickerStyle);

      var buttonStyle = new Style(typeof(Button));
      buttonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = largeFontSize });
      resourceDictionary.Add(buttonStyle);

      var smallFontSize = new OnIdiom<double> { Tablet = 22.0, Phone = 10.0 };
      resourceDictionary.Add("SmallFontSize", smallFontSize);
      var smallStyle = new Style(typeof(Label));
      smallStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallFontSize });
      resourceDictionary.Add("Small", smallStyle);

      var wizardButtonFontSize = new OnIdiom<double> { Tablet = 24.0, Phone = 11.0 };
      resourceDictionary.Add("WizardButtonFontSize", wizardButtonFontSize);
      var wizardButtonFontStyle = new Style(typeof(Label));
      wizardButtonFontStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = wizardButtonFontSize });
      wizardButtonFontStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
      resourceDictionary.Add("WizardButtonFont", wizardButtonFontStyle);

      var defaultStyle = new Style(typeof(Label));
      defaultStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add("Default", defaultStyle);

      var defaultBoldStyle = new Style(typeof(Label));
      defaultBoldStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = defaultFontSize });
      defaultBoldStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
      resourceDictionary.Add("DefaultBold", defaultBoldStyle);

      var largeStyle = new Style(typeof(Label));
      largeStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = largeFontSize });
      resourceDictionary.Add("Large", largeStyle);

      var largeAndBoldStyle = new Style(typeof(Label));
      largeAndBoldStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = largeFontSize });
      largeAndBoldStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
      resourceDictionary.Add("LargeAndBold", largeAndBoldStyle);

      var measurementLogStyle = new Style(typeof(Label));
      measurementLogStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add("MeasurementLogStyle", measurementLogStyle);

      var xLargeFontSize = new OnIdiom<double> { Tablet = 36.0, Phone = 16.0 };
      resourceDictionary.Add("XLargeFontSize", xLargeFontSize);
      var xLargeStyle = new Style(typeof(Label));
      xLargeStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = xLargeFontSize });
      resourceDictionary.Add("XLarge", xLargeStyle);

      var gridHeaderStyle = new Style(typeof(Label));
      gridHeaderStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = defaultFontSize });
      gridHeaderStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
      gridHeaderStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(6.0, 0.0, 6.0, 0.0) });
      gridHeaderStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
      gridHeaderStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
      gridHeaderStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = menuBackground });
      gridHeaderStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
      resourceDictionary.Add("GridHeaderStyle", gridHeaderStyle);

      var gridHeaderSmallStyle = new Style(typeof(Label));
      gridHeaderSmallStyle.BasedOn = gridHeaderStyle;
      gridHeaderSmallStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallFontSize });
      gridHeaderSmallStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
      gridHeaderSmallStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(2.0, 0.0, 2.0, 0.0) });
      resourceDictionary.Add("GridHeaderSmallStyle", gridHeaderSmallStyle);

      var paletteCollection = new PaletteCollection();
      paletteCollection.Add(applicationBackgroundColor);
      var dataGridStyle = new Style(typeof(global::Maui.DataGrid.DataGrid));
      dataGridStyle.Setters.Add(new Setter { Property = global::Maui.DataGrid.DataGrid.HeaderLabelStyleProperty, Value = gridHeaderSmallStyle });
      dataGridStyle.Setters.Add(new Setter { Property = global::Maui.DataGrid.DataGrid.HeaderBackgroundProperty, Value = applicationBackgroundColor });
      dataGridStyle.Setters.Add(new Setter { Property = global::Maui.DataGrid.DataGrid.RowsBackgroundColorPaletteProperty, Value = paletteCollection });
      resourceDictionary.Add(dataGridStyle);

      var borderlessPickerStyle = new Style(typeof(BorderlessPicker));
      borderlessPickerStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
      borderlessPickerStyle.Setters.Add(new Setter { Property = Picker.TextColorProperty, Value = menuBackground });
      borderlessPickerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
      borderlessPickerStyle.Setters.Add(new Setter { Property = Picker.FontSizeProperty, Value = defaultFontSize });
      resourceDictionary.Add(borderlessPickerStyle);

      var defaultCellTemplate = new DataTemplate(LoadDefaultCellTemplate);
      resourceDictionary.Add("DefaultCellTemplateForDatagrid", defaultCellTemplate);
      var firstCellTemplate = new DataTemplate(LoadFirstCellTemplate);
      resourceDictionary.Add("FirstCellTemplateForDatagrid", firstCellTemplate);

      Resources = resourceDictionary;
    }
  }
}
