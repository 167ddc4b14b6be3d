/*
 * Adds a Z coordinate to the 2D point; X and Y are set by the base constructor.
 */
namespace CyveLia.Models
{
    public class SimplePoint3D : SimplePoint2D
    {
        public double Z { get; set; }

        public SimplePoint3D(double x, double y, double z) : base(x, y)
        {
            Z = z;
        }
    }
}
