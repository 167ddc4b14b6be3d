namespace CyveLia.ViewModels.Pririzo.FreeStationingWizard;

/// <summary>
/// What a newly measured prism is used as.
/// </summary>
public enum PrismUsageType
{
    Backsight = 0,
    SegmentReference = 1
}
