/*
 * Plain record pairing a declaration's position extent with that of its value.
 */
namespace RobotStudio.Services.RobApi
{
  public class RobSymbolDeclarationExtent
  {
    public RobPosExt DeclarationRange;
    public RobPosExt ValueRange;
  }
}
