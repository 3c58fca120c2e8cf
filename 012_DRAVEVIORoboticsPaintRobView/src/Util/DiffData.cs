namespace DRAVEVIO.Robotics.Paint.RobView.Util
{
     /// <summary>
     /// This class holds the data of one text being compared
    /// </summary>
    internal class DiffData
    {
        internal DiffData(int[] initData)
        {
            data = initData;
            Length = initData.Length;
            // Two flags beyond Length: 10 entries allocate 12 flags.
            modified = new bool[Length + 2];
        }

        internal int Length;
        internal int[] data;
        internal bool[] modified;
    }
}
