/*
 * Places each child as a one-pixel-wide vertical line at the x position of its attached
 * StartTime2. It uses the same conversion as SignalPanel: time divided by BlockSize2 gives blocks,
 * multiplied by PixelsPerBlock2 gives pixels. Measure reports a width covering SequenceEndTime2,
 * or zero when that time is negative. Arrange gives every child the full panel height.
 */
using System.Windows;
using System.Windows.Controls;

namespace CcControl
{
    public class TimePanel : Panel
    {
        /// <summary>
        /// Unlike SignalPanel's attached times, the unset default here is double.MaxValue; changes
        /// re-arrange the parent panel.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty2 =
            DependencyProperty.RegisterAttached(
                "StartTime2",
                typeof(double),
                typeof(TimePanel),
                new FrameworkPropertyMetadata(
                    double.MaxValue,
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange));


        /// <summary>
        /// BlockSize2 and SequenceEndTime2 re-measure the panel; PixelsPerBlock2 has plain metadata
        /// and does not.
        /// </summary>
        public static readonly DependencyProperty BlockSizeProperty2 =
            DependencyProperty.Register("BlockSize2",
                                            typeof(double), typeof(TimePanel),
                                            new FrameworkPropertyMetadata(0.5,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty SequenceEndTimeProperty2 =
            DependencyProperty.Register("SequenceEndTime2",
                                            typeof(double), typeof(TimePanel),
                                            new FrameworkPropertyMetadata(5.0,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty PixelsPerBlockProperty2 =
            DependencyProperty.Register("PixelsPerBlock2",
                                            typeof(int), typeof(TimePanel),
                                            new PropertyMetadata(25));

        public int PixelsPerBlock2
        {
            get { return (int)GetValue(PixelsPerBlockProperty2); }
            set { SetValue(PixelsPerBlockProperty2, value); }
        }

        public double SequenceEndTime2
        {
            get { return (double)GetValue(SequenceEndTimeProperty2); }
            set { SetValue(SequenceEndTimeProperty2, value); }
        }

        public double StartTime2
        {
            get { return (double)GetValue(StartTimeProperty2); }
            set { SetValue(StartTimeProperty2, value); }
        }
                
        public double BlockSize2
        {
            get { return (double)GetValue(BlockSizeProperty2); }
            set { SetValue(BlockSizeProperty2, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }

            // A negative end time, such as -1, collapses the panel to zero size.
            if (SequenceEndTime2 < 0)
            {
                return new Size(0,0);
            }
            
            // E.g. SequenceEndTime2 5 with the defaults gives (5 / 0.5) * 25 = 250 pixels.
            return new Size(
                (SequenceEndTime2 / BlockSize2) * PixelsPerBlock2, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                ArrangeChild(child, finalSize.Height);
            }
            // Takes all the space offered, whatever the children are.
            return new Size(finalSize.Width, finalSize.Height); // Returns the final Arranged size
        }

        private void ArrangeChild(UIElement child, double elementHeight)
        {
            double startTime = GetStartTime2(child);

            // E.g. start 1.25 with BlockSize2 0.5 and 25 pixels per block lands at x 62.5.
            double startPos = (startTime / BlockSize2) * PixelsPerBlock2;

            // Negative times are pinned to the left edge.
            if (startPos < 0)
                startPos = 0;

            // Every child gets a fixed one-pixel width, so only its start time matters.
            child.Arrange(new Rect(startPos, 0, 1, elementHeight));
        }

        public static double GetStartTime2(DependencyObject obj)
        {
            return (double)obj.GetValue(StartTimeProperty2);
        }

        public static void SetStartTime2(DependencyObject obj, double value)
        {
            obj.SetValue(StartTimeProperty2, value);
        }
    }
}
