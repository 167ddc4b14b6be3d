/*
 * Shape of the ring list state payload, deserialized by RingListVM.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.RingViewer;

public class RingListDto
{
    public IEnumerable<RingItemDto>? RingItems { get; set; }
}
