/*
 * Holds six integer jog values, one per axis. The array is only created in the constructor, so
 * ToString can always index six entries.
 */
using System;
 
namespace RobotStudio.Services.RobApi
{
    /// <summary>Represents a joint jogging vector.</summary>
    public class RobJogVector {
        public int[] Axis { get; private set; }
        public RobJogVector() {
            this.Axis = new int[ 6 ];
        }

        public override string ToString() {
            return String.Format( "[{0},{1},{2},{3},{4},{5}]", Axis[0], Axis[1], Axis[2], Axis[3], Axis[4], Axis[5] );
        }
    }
}
