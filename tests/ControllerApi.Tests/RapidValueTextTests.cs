using System;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Xunit;

namespace ControllerApi.Tests
{
    /// <summary>
    /// The RAPID value text parser that the data types fill themselves from.
    /// </summary>
    public class RapidValueTextTests
    {
        [Fact]
        public void AnUnclosedAggregateEndingInANestedBracketIsRefused()
        {
            Exception thrown = null;
            var parse = new Thread(() =>
            {
                try { new DataParser("[1,[2,3]").Parse(); }
                catch (Exception e) { thrown = e; }
            });
            parse.Start();
            bool ended = parse.Join(5000);
            if (!ended) parse.Abort();

            Assert.True(ended, "the parser did not stop at the end of the text");
            Assert.IsType<FormatException>(thrown);
        }
    }
}
