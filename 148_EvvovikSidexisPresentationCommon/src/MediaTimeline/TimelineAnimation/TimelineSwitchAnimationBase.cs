using System;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
  /// <summary>
  /// Basic animation for timeline switch.
  /// </summary>
  public abstract class TimelineSwitchAnimationBase
  {
    /// <summary>
    /// Guards against re-entry and stays true from Play until the in phase completes.
    /// </summary>
    private bool _animationPlaying;

    /// <summary>
    /// Gets or sets the patient session switch action.
    /// </summary>
    public event Action PatientSessionSwitchAction = delegate { };

    /// <summary>
    /// Gets or sets the timeline switch animation completed.
    /// </summary>
    public event Action TimelineSwitchAnimationCompleted = delegate { };


    /// <summary>
    /// Initializes a new instance of the <see cref="TimelineSwitchAnimationBase"/> class.
    /// </summary>
    protected TimelineSwitchAnimationBase()
    {
      _animationPlaying = false;
    }

    /// <summary>
    /// Starts the animation.
    /// </summary>
    public void Play()
    {
      // A second Play while a switch is running is ignored, not queued.
      if (_animationPlaying)
      {
        return;
      }

      _animationPlaying = true;
      // Subclasses must call AnimationOutCompleted when the out phase finishes, or the switch
      // never happens.
      StartAnimationOut();
    }

    /// <summary>
    /// Starts the animation body.
    /// </summary>
    protected abstract void StartAnimationOut();

    /// <summary>
    /// Starts the animation in body.
    /// </summary>
    protected abstract void StartAnimationIn();

    /// <summary>
    /// Called when out animation completed.
    /// </summary>
    /// <param name="sender"> The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    protected void AnimationOutCompleted(object sender, EventArgs e)
    {
      // The session switches between the phases, so the in phase animates the new session's
      // content.
      PatientSessionSwitchAction?.Invoke();
      // Subclasses must call AnimationInCompleted when this ends, or the flag stays set and Play
      // is ignored from then on.
      StartAnimationIn();
    }

    /// <summary>
    /// Called when animation in completed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    protected void AnimationInCompleted(object sender, EventArgs e)
    {
      TimelineSwitchAnimationCompleted?.Invoke();
      // Cleared after the completion event, so a Play from a completion handler is ignored.
      _animationPlaying = false;
    }
  }
}
