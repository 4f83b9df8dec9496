/*
 * Five placement values: a center plus the four sides.
 */
namespace QuadeRia.Controls.Charting
{
    public enum Edge
    {
        Center, Left, Top, Right, Bottom
    }
}
