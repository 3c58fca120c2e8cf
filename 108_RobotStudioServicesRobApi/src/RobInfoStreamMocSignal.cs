/*
 * Describes one signal of the mechanical unit named by MechUnit, with axis, sample rate and log
 * period defaulting to -1, 1 and 1. Equality covers all five values, so separately built but
 * identical requests match each other, for example as dictionary keys. Type is a public writable
 * field, unlike the other members.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public class RobInfoStreamMocSignal
    {
        public RobInfoStreamMocSignal(string mechUnit, RobInfoStreamMocSignalType type, int axis = -1, int sampleRate = 1, int logPeriod = 1)
        {
            MechUnit = mechUnit;
            Type = type;
            Axis = axis;
            SampleRate = sampleRate;
            LogPeriod = logPeriod;
        }

        public string MechUnit { get; private set; }
        public RobInfoStreamMocSignalType Type;
        public int Axis { get; private set; }
        public int SampleRate { get; private set; }
        public int LogPeriod { get; private set; }

        public override bool Equals(object obj)
        {
            // Compares all five fields; null or a non-signal argument gives false.
            var o = obj as RobInfoStreamMocSignal;
            if (o == null) return false;
            return MechUnit == o.MechUnit && Type == o.Type && Axis == o.Axis && SampleRate == o.SampleRate && LogPeriod == o.LogPeriod;
        }

        public override int GetHashCode()
        {
            // Hashes the same five values that Equals compares. XOR lets swapped values collide,
            // for example SampleRate 2 with LogPeriod 5 versus 5 with 2, which is allowed for a
            // hash.
            return MechUnit.GetHashCode() ^ Type.GetHashCode() ^ Axis.GetHashCode() ^ SampleRate.GetHashCode() ^ LogPeriod.GetHashCode();
        }
    }
}
