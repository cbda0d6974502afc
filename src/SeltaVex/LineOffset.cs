/*
 * Three line offset modes; Centered is 0, so it is the default.
 */
namespace SeltaVex
{
    public enum LineOffset
    {
        Centered,
        Inner,
        Outer
    }
}
