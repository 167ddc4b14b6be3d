/*
 * A point in the plane with settable double X and Y coordinates.
 */
namespace CyveLia.Models
{
    public interface ISimplePoint2D
    {
        double X { get; set; }
        double Y { get; set; }
    }
}
