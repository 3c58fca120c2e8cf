/*
 * These xUnit tests cover ParetoDataCollection. Each test fills a collection spanning the last day
 * with ParetoData entries built from an index, an error count, a severity and a source name. It
 * then calls UpdateIndices after the adds and before any query. The tests check totals, distinct
 * source counts, per-index error counts, cumulative percentages and index lists. The filter tests
 * set Filter after UpdateIndices and query without calling it again, so the filter takes effect at
 * query time.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto.Tests
{
    public class ParetoDataCollectionTest
    {
        [Fact]
        public void TotalErrorCount()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }
            target.UpdateIndices();
            // Five entries of 5 each give a total of 25.
            Assert.Equal(errorCount * 5, target.TotalErrorCount);
        }

        [Fact]
        public void NumberOfSources()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }
            target.UpdateIndices();
            // All five indices share the source "Test", so only one distinct source is counted.
            Assert.Equal(1, target.GetNumberOfSources());
        }

        [Fact]
        public void GetErrorCountForSource()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();

            Assert.Equal(2, target.GetNumberOfSources());
            Assert.Equal(10 * errorCount, target.TotalErrorCount);

            // The per-source overload returns one value per index, counting only the entries of
            // that source: five slots of 5, even though "Test1" holds the same indices.
            IList<int> result = target.GetErrorCount("Test");

            Assert.Equal(5, result.Count);

            for (int i = 0; i < 5; ++i)
            {
                Assert.Equal(errorCount, result[i]);
            }
        }

        [Fact]
        public void GetErrorCount()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();
            Assert.Equal(2, target.GetNumberOfSources());
            Assert.Equal(10 * errorCount, target.TotalErrorCount);

            // Without a source, the counts of both sources are summed per index, giving 5 + 5 = 10
            // in each of the five slots.
            IList<int> result = target.GetErrorCount();

            Assert.Equal(5, result.Count);

            for (int i = 0; i < 5; ++i)
            {
                Assert.Equal(errorCount * 2, result[i]);
            }
        }

        [Fact]
        public void GetPercentage()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();
            Assert.Equal(2, target.GetNumberOfSources());
            Assert.Equal(10 * errorCount, target.TotalErrorCount);

            IList<double> result = target.GetPercentage();
            Assert.Equal(5, result.Count);

            double step = 0;
            for (int i = 0; i < 5; ++i)
            {
                step += 20;

                // Each index holds 10 of the 50 errors, so the cumulative percentages climb by 20:
                // 20, 40, 60, 80, 100.
                Assert.Equal(step, result[i]);
            }
        }

        [Fact]
        public void GetPercentageWithFilter()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();

            List<IEventLogMessageFilter> filters = new List<IEventLogMessageFilter>();
            // Filtering "Test" at indices 1 and 2 removes two entries of 5. The total drops from
            // 50 to 40, while both sources still count.
            filters.Add(new MessageFilter("Test", 1));
            filters.Add(new MessageFilter("Test", 2));
            target.Filter = filters;

            Assert.Equal(2, target.GetNumberOfSources());
            Assert.Equal(8 * errorCount, target.TotalErrorCount);

            IList<double> result = target.GetPercentage();
            Assert.Equal(5, result.Count);

            // The remaining per-index totals are 5, 5, 10, 10 and 10 for indices 1 to 5.
            // Accumulated from the largest down, they give 10/40 = 25, 20/40 = 50, 30/40 = 75,
            // 35/40 = 87.5 and 40/40 = 100. This shows that the percentages follow descending
            // count, not index order.
            double[] expected = new double[]{25,50,75,100*7.0/8.0, 100}; 

            for (int i = 0; i < 5; ++i)
            {
                Assert.Equal(expected[i], result[i]);
            }
        }

        [Fact]
        public void GetIndices()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();
            Assert.Equal(5, target.GetIndices().Count);

            int index = 1;
            foreach (int result in target.GetIndices())
            {
                // With every index totalling 10, the test expects the indices back as 1 to 5 in
                // order.
                Assert.Equal(index++, result);
            }
        }

        [Fact]
        public void GetErrorCountWithDifferentNumberOnSources()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            target.Add(new ParetoData(1, 5, Severity.Error, "Test"));
            target.Add(new ParetoData(2, 5, Severity.Error, "Test1"));

            target.UpdateIndices();
            // Each source has an entry at only one index, yet both per-source lists get a slot for
            // each of the two indices in the collection.
            Assert.Equal(2, target.Count);
            Assert.Equal(2, target.GetIndices().Count);
            Assert.Equal(2, target.GetErrorCount("Test").Count);
            Assert.Equal(2, target.GetErrorCount("Test1").Count);
        }

        [Fact]
        public void GetErrorCountOnSourceWhenHaveSameNumber()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            target.Add(new ParetoData(1, 6, Severity.Error, "Test"));
            target.Add(new ParetoData(1, 4, Severity.Info, "Test"));
            target.Add(new ParetoData(3, 4, Severity.Info, "Test"));
            target.Add(new ParetoData(2, 5, Severity.Error, "Test1"));
            target.Add(new ParetoData(3, 5, Severity.Error, "Test1"));

            target.UpdateIndices();
            Assert.Equal(3, target.GetIndices().Count);

            IList<int> result = target.GetErrorCount("Test");
            Assert.Equal(3, result.Count);

            // Index 1 sums "Test" entries of 6 and 4 regardless of severity, giving 10. The index
            // totals are 10 for index 1, 9 for index 3 and 5 for index 2, so the descending order
            // is 1, 3, 2. "Test" contributes 10, 4 and 0 in that order.
            Assert.Equal(10, result[0]);
            Assert.Equal(4, result[1]);
            Assert.Equal(0, result[2]);
        }

        [Fact]
        public void GetErrorCountWithFilter()
        {
            ParetoDataCollection target = new ParetoDataCollection(DateTime.Now.AddDays(-1), DateTime.Now);
            int errorCount = 5;

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test"));
            }

            for (int i = 1; i <= 5; ++i)
            {
                target.Add(new ParetoData(i, errorCount, Severity.Error, "Test1"));
            }

            target.UpdateIndices();

            List<IEventLogMessageFilter> filters = new List<IEventLogMessageFilter>();
            filters.Add(new MessageFilter("Test", 1));
            filters.Add(new MessageFilter("Test", 2));
            target.Filter = filters;

            Assert.Equal(2, target.GetNumberOfSources());
            Assert.Equal(8 * errorCount, target.TotalErrorCount);

            IList<int> result = target.GetErrorCount("Test");
            Assert.Equal(5, result.Count);
            // After filtering, indices 3 to 5 total 10 and indices 1 and 2 total 5, so 3 to 5 come
            // first. "Test" then reads 5, 5, 5 there and 0 at the filtered indices.
            int[] expected = new int[]{errorCount, errorCount, errorCount, 0, 0}; 

            for (int i = 0; i < 5; ++i)
            {
                Assert.Equal(expected[i], result[i]);
            }
        }
    }
}
