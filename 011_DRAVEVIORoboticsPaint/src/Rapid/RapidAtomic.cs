namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// Marks a type as atomic, with no members to descend into, unlike composite data types.
    /// </summary>
    public class RapidAtomic : DataType
    {
        /// <summary>Create a new RapidAtomic instance</summary>
        /// <param name="rapid">Reference to the Rapid program</param>
        /// <param name="name">Data type name</param>
        internal RapidAtomic(Rapid rapid, string name)
            : base(rapid, name)
        {
        }
    }
}
