/*
 * One ring entry in a ring list payload. RingItem reads it to build its display text, background
 * brush and direction arrow.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingItemDto
{
    public string?                      Number                   { get; set; }
    public string?                      Name                     { get; set; }
    /// <summary>
    /// An angle in radians, fed to Math.Cos and Math.Sin; 0 draws an upward arrow.
    /// </summary>
    public double                       BuildDirection           { get; set; }
    public IEnumerable<InfoWithSeverityDto>? Infos                    { get; set; }
    public string?                      Timestamp                { get; set; }
    public bool                         IsAlreadyBuilt           { get; set; }
    public bool                         IsFirstNextRing          { get; set; }
    public bool                         HasTscWarning            { get; set; }
    public bool                         WillBeBuiltInsideMachine { get; set; }
}
