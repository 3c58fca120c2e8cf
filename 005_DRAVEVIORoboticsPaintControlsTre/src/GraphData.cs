/*
 * Bundles a digital document, an analog document and a list of analog axes for one graph. All
 * three start null and are read and replaced through plain properties.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class GraphData
    {
        private DigitalDocument       m_digitalDocument = null;
        private AnalogDocument        m_analogDocument = null;
        private List<AnalogAxis> m_axes = null;

	    public DigitalDocument DigitalDocument
	    {
		    get { return m_digitalDocument;}
		    set { m_digitalDocument = value;}
	    }

	    public AnalogDocument AnalogDocument
	    {
		    get { return m_analogDocument;}
		    set { m_analogDocument = value;}
	    }

	    /// <summary>
	    /// The list is held by reference, so a caller that changes it after setting it also changes
	    /// what this object sees.
	    /// </summary>
	    public List<AnalogAxis> Axes
	    {
		    get { return m_axes;}
		    set { m_axes = value;}
	    }

        public List<Signal> GetAllSignals()
        {
            List<Signal> signals = new List<Signal>();

            return signals;
        }
    }
}
