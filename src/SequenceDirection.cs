/*
 * Direction of a sequence: none, increasing or decreasing.
 */
namespace IXVAVIO
{
  public enum SequenceDirection : int
  {
    kNone,
    kIncreasing,
    kDecreasing
  }
}
