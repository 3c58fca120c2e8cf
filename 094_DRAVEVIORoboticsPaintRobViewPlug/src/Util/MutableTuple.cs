namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    /// <summary>
    /// A tuple with 4 elements. Two of the elements can be mutable.
    /// </summary>
    public class MutableTuple<T, T2, T3, T4> : MutableTuple<T, T2, T3>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MutableTuple{T, T2, T3, T4}"/> class.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        /// <param name="fourth">The fourth.</param>
        public MutableTuple(T first, T2 second, T3 third, T4 fourth)
            : base(first, second, third)
        {
            // Only the fourth element is added here, and it has a public setter; the first three
            // are stored by the base tuple.
            this.Fourth = fourth;
        }

        /// <summary>
        /// Gets or sets the fourth.
        /// </summary>
        /// <value>The fourth.</value>
        public T4 Fourth { get; set; }
    }
}
