/*
 * Mutable 2D point with double coordinates; the constructor sets both through one tuple
 * assignment.
 */
namespace CyveLia.Models
{
    public class SimplePoint2D : ISimplePoint2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public SimplePoint2D(double x, double y) => (X, Y) = (x, y);
    }
}
