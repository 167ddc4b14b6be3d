// Stand-in for the DLToolkit FlowListView library, which no package registry here serves: only the members this app calls.
using System.Collections;
using System.Collections.Specialized;

namespace DLToolkit.Maui.Controls.FlowListView;

/// <summary>
/// A ListView that lays <see cref="FlowItemsSource"/> out in rows of <see cref="FlowColumnCount"/> items. Its
/// ItemsSource is the list of rows (each a list of items, the last one possibly shorter), and each row's cell
/// is a Grid of that many equal columns holding one view from <see cref="FlowColumnTemplate"/> per item, with
/// the item as BindingContext. Rows are rebuilt when the items, their collection, the count or the template
/// change.
/// </summary>
public class FlowListView : ListView
{
    public static readonly BindableProperty FlowItemsSourceProperty =
        BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged((IList)n));

    public static readonly BindableProperty FlowColumnTemplateProperty =
        BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

    public static readonly BindableProperty FlowColumnCountProperty =
        BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
            propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

    private INotifyCollectionChanged m_observedItems;

    public FlowListView()
    {
        SelectionMode = ListViewSelectionMode.None;
        ItemTemplate = new DataTemplate(CreateRowCell);
    }

    /// <summary>
    /// The items to lay out. An <see cref="INotifyCollectionChanged"/> list is followed.
    /// </summary>
    public IList FlowItemsSource
    {
        get => (IList)GetValue(FlowItemsSourceProperty);
        set => SetValue(FlowItemsSourceProperty, value);
    }

    /// <summary>
    /// Draws one item.
    /// </summary>
    public DataTemplate FlowColumnTemplate
    {
        get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
        set => SetValue(FlowColumnTemplateProperty, value);
    }

    /// <summary>
    /// Items per row; less than 1 counts as 1.
    /// </summary>
    public int FlowColumnCount
    {
        get => (int)GetValue(FlowColumnCountProperty);
        set => SetValue(FlowColumnCountProperty, value);
    }

    private void OnFlowItemsSourceChanged(IList items)
    {
        if (m_observedItems is not null)
        {
            m_observedItems.CollectionChanged -= OnItemsChanged;
            m_observedItems = null;
        }

        if (items is INotifyCollectionChanged observed)
        {
            m_observedItems = observed;
            observed.CollectionChanged += OnItemsChanged;
        }

        BuildRows();
    }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

    private void BuildRows()
    {
        if (FlowItemsSource is null)
        {
            ItemsSource = null;
            return;
        }

        int columns = Math.Max(1, FlowColumnCount);
        var rows = new List<List<object>>();
        foreach (object item in FlowItemsSource)
        {
            if (rows.Count == 0 || rows[^1].Count == columns)
            {
                rows.Add(new List<object>(columns));
            }

            rows[^1].Add(item);
        }

        ItemsSource = rows;
    }

    private ViewCell CreateRowCell()
    {
        var grid = new Grid { ColumnSpacing = 0 };
        var cell = new ViewCell { View = grid };
        cell.BindingContextChanged += (sender, e) => FillRow(grid, cell.BindingContext as IList);
        return cell;
    }

    private void FillRow(Grid grid, IList row)
    {
        grid.Clear();
        grid.ColumnDefinitions.Clear();
        int columns = Math.Max(1, FlowColumnCount);
        for (int i = 0; i < columns; i++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        }

        if (row is null)
        {
            return;
        }

        for (int i = 0; i < row.Count && i < columns; i++)
        {
            object item = row[i];
            DataTemplate template = FlowColumnTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }

            if (template?.CreateContent() is View view)
            {
                view.BindingContext = item;
                grid.Add(view, i, 0);
            }
        }
    }
}
