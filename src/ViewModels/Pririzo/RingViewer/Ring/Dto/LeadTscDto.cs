/*
 * Holds a visibility flag for the whole group, plus a visibility flag and an angle each for the
 * Tsc, Lead and Weight values.
 */
namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class LeadTscDto
{
    public bool IsVisible { get; set; }
    public bool IsTscVisible { get; set; }
    public double TscAngle { get; set; }
    public bool IsLeadVisible { get; set; }
    public double LeadAngle { get; set; }
    public bool IsWeightVisible { get; set; }
    public double WeightAngle { get; set; }
}
