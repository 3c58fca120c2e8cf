/*
 * Generic void callback delegates that take a sender and up to five typed values, so events can be
 * declared without a custom delegate type for each signature.
 */
namespace DRAVEVIO.Robotics.Paint
{
    public delegate void Handler();

    /// <summary>
    /// IStorage declares its events as Handler&lt;TextRange&gt; and Handler&lt;TextRange,
    /// TextRange&gt;, so the first argument need not be the raising object; there it carries a
    /// changed range.
    /// </summary>
    public delegate void Handler<TSender>(TSender sender);

    public delegate void Handler<TSender, TValue>(TSender sender, TValue value);

    public delegate void Handler<TSender, TValue1, TValue2>(TSender sender, TValue1 value1, TValue2 value2);

    public delegate void Handler<TSender,
                                 TValue1,
                                 TValue2,
                                  TValue3>(TSender sender, TValue1 value1, TValue2 value2, TValue3 value3);

    public delegate void Handler<TSender, TValue1, TValue2, TValue3, TValue4>(
        TSender sender, TValue1 value1, TValue2 value2, TValue3 value3, TValue4 value4);

    public delegate void Handler<TSender, TValue1, TValue2, TValue3, TValue4, TValue5>(
        TSender sender, TValue1 value1, TValue2 value2, TValue3 value3, TValue4 value4, TValue5 value5);
}
