namespace DRAVEVIO.Robotics.Controllers
{
    using System;

    /// <summary>Specifies additional tasks the factory can perform</summary>
    [Flags]
    enum ArgumentStringChecks
    {
        /// <summary>Nothing happens.</summary>
        None = 0,

        /// <summary>Verifies that string is not empty.</summary>
        Empty = 1,

        /// <summary>Verifies that string is not null.</summary>
        Null = 2,

        /// <summary>Verifies both null and empty.</summary>
        All = 3,
    }
} // namespace DRAVEVIO.Robotics.Controllers
