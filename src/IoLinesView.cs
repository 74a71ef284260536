namespace IXVAVIO
{
  public enum IoLinesView : int
  {
    Laser,
    Detailed,
    // the simplified (laser only) view is called Basic and Simplified too
    Basic = Laser,
    Simplified = Laser
  }
}
