namespace IXVAVIO
{
  public enum IoLinesView : int
  {
    Laser,
    Detailed
  }
}
