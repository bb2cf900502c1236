using System.Threading;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.PatientManagement.Model
{
  public partial class PatientManagementModel : ISupportShutdown
  {
    /// <summary>
    /// Cancelled when the application shuts down (the container-built model is told so), so the
    /// work of the patient management screens stops and its failures are not reported any more.
    /// </summary>
    static readonly CancellationTokenSource s_shutdownCts = new CancellationTokenSource();

    /// <summary>
    /// The source cancelled when the application shuts down.
    /// </summary>
    internal static CancellationTokenSource ShutdownCts => s_shutdownCts;

    /// <summary>
    /// Cancels <see cref="ShutdownCts"/>: no new work is started.
    /// </summary>
    public void BeginStopNotificationAndEvents()
    {
      s_shutdownCts.Cancel();
    }

    /// <inheritdoc />
    public void EndStopNotificationAndEvents()
    {
    }
  }
}
