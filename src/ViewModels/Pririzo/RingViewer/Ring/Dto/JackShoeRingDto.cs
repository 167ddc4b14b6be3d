/*
 * Groups the jack shoe entries with a flag for whether they are shown.
 */
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

public class JackShoeRingDto
{
    public bool IsVisible { get; set; }
    public IEnumerable<JackShoeDto> JackShoesDto { get; set; }
}
