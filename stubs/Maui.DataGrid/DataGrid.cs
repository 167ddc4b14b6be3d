// Stand-in for the Maui.DataGrid library, which no package registry here serves: only the members this app calls.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Maui.DataGrid;

/// <summary>
/// A table: a header row with each column's Title, then one row per item of <see cref="ItemsSource"/> with a
/// cell from each column's CellTemplate. The content is a Grid holding the header Grid (row 0) and a ScrollView
/// (row 1) whose VerticalStackLayout holds one Grid per item, so a page's rows can be found and read. Rows are
/// rebuilt whenever the items, the columns or a setting change.
/// </summary>
[ContentProperty(nameof(Columns))]
public class DataGrid : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

    public static readonly BindableProperty HeaderLabelStyleProperty =
        BindableProperty.Create(nameof(HeaderLabelStyle), typeof(Style), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b).Rebuild());

    public static readonly BindableProperty HeaderBackgroundProperty =
        BindableProperty.Create(nameof(HeaderBackground), typeof(Color), typeof(DataGrid), Colors.White,
            propertyChanged: (b, o, n) => ((DataGrid)b).Rebuild());

    public static readonly BindableProperty RowsBackgroundColorPaletteProperty =
        BindableProperty.Create(nameof(RowsBackgroundColorPalette), typeof(IColorProvider), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b).Rebuild());

    public static readonly BindableProperty RowHeightProperty =
        BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(DataGrid), 40,
            propertyChanged: (b, o, n) => ((DataGrid)b).Rebuild());

    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DataGrid), Colors.Black,
            propertyChanged: (b, o, n) => ((DataGrid)b).Rebuild());

    private readonly Grid m_frame;
    private readonly Grid m_header;
    private readonly VerticalStackLayout m_rows;
    private INotifyCollectionChanged m_observedItems;

    public DataGrid()
    {
        m_header = new Grid { ColumnSpacing = 1 };
        m_rows = new VerticalStackLayout { Spacing = 1 };
        m_frame = new Grid
        {
            RowSpacing = 1,
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        m_frame.Add(m_header, 0, 0);
        m_frame.Add(new ScrollView { Content = m_rows }, 0, 1);
        Content = m_frame;

        var columns = new ObservableCollection<DataGridColumn>();
        columns.CollectionChanged += OnColumnsChanged;
        Columns = columns;
        Rebuild();
    }

    /// <summary>
    /// The items; one row each. An <see cref="INotifyCollectionChanged"/> source is followed.
    /// </summary>
    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// The columns, left to right. Each gets the grid's BindingContext.
    /// </summary>
    public ObservableCollection<DataGridColumn> Columns { get; }

    public Style HeaderLabelStyle
    {
        get => (Style)GetValue(HeaderLabelStyleProperty);
        set => SetValue(HeaderLabelStyleProperty, value);
    }

    public Color HeaderBackground
    {
        get => (Color)GetValue(HeaderBackgroundProperty);
        set => SetValue(HeaderBackgroundProperty, value);
    }

    /// <summary>
    /// Gives each row's background colour; none leaves rows uncoloured.
    /// </summary>
    public IColorProvider RowsBackgroundColorPalette
    {
        get => (IColorProvider)GetValue(RowsBackgroundColorPaletteProperty);
        set => SetValue(RowsBackgroundColorPaletteProperty, value);
    }

    public int RowHeight
    {
        get => (int)GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }

    /// <summary>
    /// The colour of the lines between header, rows and cells.
    /// </summary>
    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        foreach (var column in Columns)
        {
            SetInheritedBindingContext(column, BindingContext);
        }
    }

    private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
    {
        if (m_observedItems is not null)
        {
            m_observedItems.CollectionChanged -= OnItemsChanged;
            m_observedItems = null;
        }

        if (newItems is INotifyCollectionChanged observed)
        {
            m_observedItems = observed;
            observed.CollectionChanged += OnItemsChanged;
        }

        Rebuild();
    }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems is not null)
        {
            foreach (DataGridColumn column in e.OldItems)
            {
                column.PropertyChanged -= OnColumnPropertyChanged;
            }
        }

        if (e.NewItems is not null)
        {
            foreach (DataGridColumn column in e.NewItems)
            {
                SetInheritedBindingContext(column, BindingContext);
                column.PropertyChanged += OnColumnPropertyChanged;
            }
        }

        Rebuild();
    }

    private void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The header follows Title through its binding; every other setting changes the cells.
        if (e.PropertyName != DataGridColumn.TitleProperty.PropertyName
            && e.PropertyName != BindingContextProperty.PropertyName)
        {
            Rebuild();
        }
    }

    /// <summary>
    /// Every change of items, columns or a setting throws away all header labels and row grids and
    /// builds them again, and every row is created at once inside a ScrollView. The library instead
    /// shows its rows through a CollectionView that adds and removes rows as the collection
    /// changes, so a cell view here does not outlive the next change.
    /// </summary>
    private void Rebuild()
    {
        // Columns is still null while the base constructor sets defaults.
        if (Columns is null)
        {
            return;
        }

        m_frame.BackgroundColor = BorderColor;

        m_header.Clear();
        SetColumnDefinitions(m_header);
        m_header.BackgroundColor = HeaderBackground;
        for (int i = 0; i < Columns.Count; i++)
        {
            // The header is a plain Label with no tap handling, so tapping a title sorts nothing
            // here. In the library, tapping the header of a column with SortingEnabled sorts the
            // rows.
            var title = new Label { Style = HeaderLabelStyle, BackgroundColor = HeaderBackground };
            title.SetBinding(Label.TextProperty, new Binding(nameof(DataGridColumn.Title), source: Columns[i]));
            m_header.Add(title, i, 0);
        }

        m_rows.Clear();
        if (ItemsSource is null)
        {
            return;
        }

        int rowIndex = 0;
        foreach (object item in ItemsSource)
        {
            // A row here takes no taps and has no selected state. In the library, rows can be
            // selected, and the selected row is then drawn in its selection colour.
            var row = new Grid { HeightRequest = RowHeight, ColumnSpacing = 1 };
            SetColumnDefinitions(row);
            if (RowsBackgroundColorPalette is not null)
            {
                row.BackgroundColor = RowsBackgroundColorPalette.GetColor(rowIndex, item);
            }

            for (int i = 0; i < Columns.Count; i++)
            {
                row.Add(CreateCell(Columns[i], item), i, 0);
            }

            m_rows.Add(row);
            rowIndex++;
        }
    }

    private void SetColumnDefinitions(Grid grid)
    {
        grid.ColumnDefinitions.Clear();
        foreach (var column in Columns)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(column.Width));
        }
    }

    private View CreateCell(DataGridColumn column, object item)
    {
        object value = column.GetCellValue(item);
        DataTemplate template = column.CellTemplate;
        if (template is DataTemplateSelector selector)
        {
            template = selector.SelectTemplate(value, this);
        }

        if (template?.CreateContent() is not View cell)
        {
            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding("."));
            cell = label;
        }

        cell.BindingContext = value;
        if (column.IsSet(DataGridColumn.HorizontalContentAlignmentProperty))
        {
            cell.HorizontalOptions = column.HorizontalContentAlignment;
        }

        return cell;
    }
}
