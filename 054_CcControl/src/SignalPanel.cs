/*
 * Lays out children along a horizontal time axis, converting times to pixels as time divided by
 * BlockSize, multiplied by PixelsPerBlock. Each child carries attached StartTime and EndTime
 * values. Measure asks for a width covering the whole sequence. Arrange gives each child a
 * rectangle at its start position, spanning its duration and the full panel height. Children whose
 * content is a TimeSegment are padded and centred on their start time, and very narrow children
 * get a minimum width.
 */
using System.Windows;
using System.Windows.Controls;
using CcControl.ViewModel;

namespace CcControl
{
    public class SignalPanel : Panel
    {
        /// <summary>
        /// Default double.MinValue marks a time as unset; changing it on a child re-arranges the
        /// panel.
        /// </summary>
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.RegisterAttached(
                "EndTime",
                typeof(double),
                typeof(SignalPanel),
                new FrameworkPropertyMetadata(
                    double.MinValue,
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange
                ));

        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.RegisterAttached(
                "StartTime",
                typeof(double),
                typeof(SignalPanel),
                new FrameworkPropertyMetadata(
                    double.MinValue,
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange
                ));


        /// <summary>
        /// BlockSize and SequenceEndTime re-measure the panel because they change its desired
        /// width; PixelsPerBlock uses plain metadata and does not by itself invalidate layout.
        /// </summary>
        public static readonly DependencyProperty BlockSizeProperty =
            DependencyProperty.Register("BlockSize",
                                            typeof(double), typeof(SignalPanel),
                                            new FrameworkPropertyMetadata(0.5,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty SequenceEndTimeProperty =
            DependencyProperty.Register("SequenceEndTime",
                                            typeof(double), typeof(SignalPanel),
                                            new FrameworkPropertyMetadata(5.0,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty PixelsPerBlockProperty =
            DependencyProperty.Register("PixelsPerBlock",
                                            typeof(int), typeof(SignalPanel),
                                            new PropertyMetadata(25));

        public int PixelsPerBlock
        {
            get { return (int)GetValue(PixelsPerBlockProperty); }
            set { SetValue(PixelsPerBlockProperty, value); }
        }

        public double SequenceEndTime
        {
            get { return (double)GetValue(SequenceEndTimeProperty); }
            set { SetValue(SequenceEndTimeProperty, value); }
        }

        public double StartTime
        {
            get { return (double)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public double EndTime
        {
            get { return (double)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public double BlockSize
        {
            get { return (double)GetValue(BlockSizeProperty); }
            set { SetValue(BlockSizeProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }

            // Height 0 leaves the height to the container; e.g. SequenceEndTime 5, BlockSize 0.5
            // and 25 pixels per block request 250 pixels.
            return new Size(
                (SequenceEndTime / BlockSize) * PixelsPerBlock, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                ArrangeChild(child, finalSize);
            }
            return finalSize; // Returns the final Arranged size
        }

        private void ArrangeChild(UIElement child, Size finalSize)
        {
            // Time at the right edge of the panel, used when a child has a start but no positive
            // end time.
            double endTimeScreen = (finalSize.Width / PixelsPerBlock) * BlockSize;

            double startTime = GetStartTime(child);
            double endTime = GetEndTime(child);

            bool setTmSignal = false;
            if (child is ContentPresenter)
            {
                ContentPresenter cp = child as ContentPresenter;
                if (cp.Content is TimeSegment)
                {
                    
                    // Flagged so this child is padded and centred on its start time further down.
                    setTmSignal = true;
                }
            }

            double startPos = (startTime / BlockSize) * PixelsPerBlock;

            double width = 0;
            // A start above -0.1, which includes 0, counts as set; an unset start
            // (double.MinValue) takes the else branch.
            if (startTime > -0.1)
            {
                if (endTime > 0)
                {
                    // E.g. start 1, end 2, BlockSize 0.5, 25 pixels per block: ((2 - 1) / 0.5) *
                    // 25 = 50 pixels.
                    width = ((endTime - startTime) / BlockSize) * PixelsPerBlock;
                }
                else
                {
                    // No positive end stretches the child to the right edge; with panel width 250
                    // the edge is time 5, so start 1 gives ((5 - 1) / 0.5) * 25 = 200 pixels.
                    width = ((endTimeScreen - startTime) / BlockSize) * PixelsPerBlock;
                }
            }
            else
            {
                // Without a start the child spans from time 0 to its end time; its start position
                // is hugely negative and is clamped to 0 below.
                width = (endTime / BlockSize) * PixelsPerBlock;
            }

            if (setTmSignal)
            {
                //Off set SetTmSignals so they fit around the sgriptt
                width += 5;
                // Shifting left by half the width centres the child on its start time; e.g. start
                // 1 and end 1 give width 0 + 5 = 5 and position 50 - 2.5 = 47.5.
                startPos -= (width/2);
            }

            // Keeps every child from being placed left of the panel.
            if (startPos < 0)
                startPos = 0;

            // A child that measured exactly one pixel wide keeps that width whatever its time
            // span.
            if (child.DesiredSize.Width == 1)
            {
                child.Arrange(new Rect(startPos, 0, 1, finalSize.Height));
                return;
            }       
            // Zero or negative spans still get two pixels so they stay visible.
            if (width < 1)
            {
                child.Arrange(new Rect(startPos, 0, 2, finalSize.Height));
                return;
            }

            child.Arrange(new Rect(startPos, 0, width, finalSize.Height));
        }

        public static double GetStartTime(DependencyObject obj)
        {
            return (double)obj.GetValue(StartTimeProperty);
        }

        public static double GetEndTime(DependencyObject obj)
        {
            return (double)obj.GetValue(EndTimeProperty);
        }

        public static void SetEndTime(DependencyObject obj, double value)
        {
            obj.SetValue(EndTimeProperty, value);
        }

        public static void SetStartTime(DependencyObject obj, double value)
        {
            obj.SetValue(StartTimeProperty, value);
        }
    }
}
