/*
 * Sizes a button can take: Normal or Large.
 */
namespace IXVAVIO
{
  public enum ButtonSize : int
  {
    Normal,
    Large
  }
}
