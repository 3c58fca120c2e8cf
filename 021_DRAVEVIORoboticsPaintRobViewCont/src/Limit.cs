/*
 * Describes a drawable limit setting: a fill color with a matching SolidBrush, a float value, an
 * enable flag, a line dash style and an outline color. Limit keeps these as freely settable
 * properties. The three subclasses only preset the constructor arguments, and all of them start
 * disabled with a dashed style and the same outline color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
    public class Limit
    {
        Color m_Color;
        /// <summary>
        /// The only constructor assigns every field, so these initializers are always overwritten
        /// during construction.
        /// </summary>
        float m_Value = (float)10.0;
        bool m_Enable;
        DashStyle m_DashStyle = DashStyle.Dash;
        /// <summary>
        /// The constructor and the Color setter rebuild this brush from m_Color, so the two match
        /// unless Brush is assigned directly.
        /// </summary>
        Brush m_Brush;
        Color m_OutlineColor = Color.FromArgb(188, 165, 0);

        public Limit(Color color, float val, bool enable, DashStyle style, Color outlineColor)
        {
            m_Color = color;
            m_Value = val;
            m_Enable = enable;
            m_DashStyle = style;
            m_OutlineColor = outlineColor;
            this.m_Brush = new SolidBrush(m_Color);
        }

        /// <summary>
        /// Setting Brush leaves Color unchanged, and a later Color assignment replaces this brush
        /// with a new SolidBrush.
        /// </summary>
        public Brush Brush
        {
            get
            {
                return m_Brush;
            }
            set
            {
                m_Brush = value;
            }
        }

        public float Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        public bool Enable
        {
            get
            {
                return m_Enable;
            }
            set
            {
                m_Enable = value;
            }
        }

        public DashStyle DashStyle
        {
            get
            {
                return m_DashStyle;
            }
            set
            {
                m_DashStyle = value;
            }
        }

        public Color OutlineColor
        {
            get
            {
                return m_OutlineColor;
            }
            set
            {
                m_OutlineColor = value;
            }
        }

        public Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
                this.m_Brush = new SolidBrush(m_Color);
            }
        }
    }

    /// <summary>
    /// Presets the value to 10, using the same fill color as RelLimit.
    /// </summary>
    public class AbsLimit : Limit
    {
        public AbsLimit()
            : base(Color.FromArgb(255, 251, 119), 10.0f, false, DashStyle.Dash, Color.FromArgb(188, 165, 0))
        {
        }
    }

    /// <summary>
    /// Presets the value to 30 and is otherwise identical to AbsLimit.
    /// </summary>
    public class RelLimit : Limit
    {
        public RelLimit()
            : base(Color.FromArgb(255, 251, 119), 30.0f, false, DashStyle.Dash, Color.FromArgb(188, 165, 0))
        {
        }
    }
    /// <summary>
    /// Differs from the other presets in both its fill color, (255, 210, 10), and its value, 50.
    /// </summary>
    public class WarnLimit : Limit
    {
        public WarnLimit()
            : base(Color.FromArgb(255, 210, 10), 50.0f, false, DashStyle.Dash, Color.FromArgb(188, 165, 0))
        {
        }
    }
}
