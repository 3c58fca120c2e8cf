using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
  /// <summary>
  /// LabelTextTransform is used to transform a color from one color to another by 
  /// use of the methods
  /// </summary>
  class LabelTextTransform
  {
    #region members

    private Color m_start;      //start color
    private Color m_goal;       //goal color
    private int m_steps;        //number of steps to transform in
    private int m_currentStep;  //current step of transform

    #endregion members

    /// <summary>
    /// Creates a new LabelTextTransform with start and goal colors and number of steps
    /// </summary>
    /// <param name="start">The start color</param>
    /// <param name="goal">The goal color</param>
    /// <param name="steps">The number of steps between the start and goal color</param>
    public LabelTextTransform( Color start, Color goal, int steps )
    {
      m_start = start;
      m_goal = goal;
      m_steps = steps;
    }

    /// <summary>
    /// Reset the transform back to the start step
    /// </summary>
    public void Reset()
    {
      m_currentStep = 0;
    }

    /// <summary>
    /// Performs one transformation step
    /// </summary>
    /// <returns></returns>
    public bool Transform()
    {
      // Steps run from 0 to m_steps inclusive; returns false once the goal step is reached, which
      // lets a timer loop stop.
      if ( m_currentStep < m_steps )
      {
        m_currentStep++;
        return true;
      }
      else
      {
        //we have come to the last step
        return false;
      }
    }

    /// <summary>
    /// Retrieves the transformed color at the current step.
    /// </summary>
    /// <returns>The transformed color</returns>
    public Color GetColor()
    {
      // Nothing changes until past the midpoint; with 10 steps, steps 0 to 5 return the start
      // colour and step 8 is 3/5 of the way to the goal. The divisor is the number of steps in the
      // second half, so the last step lands exactly on the goal.
      if ( m_currentStep > m_steps/2 ) //second half of transform, start to goal
      {
        // Integer division truncates each channel toward the start; with start R 0, goal R 255, 10
        // steps and step 7, R is 0 + 2*255/5 = 102.
        int r = m_start.R + ( m_currentStep - m_steps/2 ) * ( m_goal.R - m_start.R ) / (m_steps - m_steps / 2);
        int g = m_start.G + ( m_currentStep - m_steps/2 ) * ( m_goal.G - m_start.G ) / (m_steps - m_steps / 2);
        int b = m_start.B + ( m_currentStep - m_steps/2 ) * ( m_goal.B - m_start.B ) / (m_steps - m_steps / 2);

        return Color.FromArgb( r, g, b );

      }
      else  //first half of transform, start color
      {
        // Alpha is dropped here and in the second half, so the result is always opaque.
        return Color.FromArgb( m_start.R, m_start.G, m_start.B );
      }
    }

    /// <summary>
    /// Retrieves the new font style for the ending step of the transform
    /// </summary>
    /// <param name="font">The input font fo convert</param>
    /// <returns>The transformed font</returns>
    /// <remarks>if we are at the end point we change the font to bold</remarks>
    public Font GetFont(Font font)
    {
      // Bold until the midpoint, then regular; with 10 steps, steps 0 to 4 give bold and 5 onward
      // regular, one step before the colour starts to move.
      if ( m_currentStep < m_steps/2 ) // font started bold
      {
        // A new Font is created on every call, so the caller owns it and must dispose it.
        return new Font( font, FontStyle.Bold );
      }
      else // switch to regular
      {
        return new Font( font, FontStyle.Regular );
      }
    }

  }
}
