/*
 * Declares an empty internal type that has no members or behavior.
 */
namespace DRAVEVIO.Robotics.Paint.IPS.Base {
  class Board {
  }
}
