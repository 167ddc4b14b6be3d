/*
 * State for the TSC reference ring: the four values at top, right, bottom and left, a visibility
 * flag for the position after regrip, and the nested ring control DTO.
 */
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class TscReferenceRingDto
{
    public ExtendedValue<double?> TscTop                     { get; set; }
    public ExtendedValue<double?> TscRight                   { get; set; }
    public ExtendedValue<double?> TscBottom                  { get; set; }
    public ExtendedValue<double?> TscLeft                    { get; set; }
    public bool                   IsNewPositionAfterRegripVisible { get; set; }
    public RingUcDto?             RingUcDto                  { get; set; }
}
