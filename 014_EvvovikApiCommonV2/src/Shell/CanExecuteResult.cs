using System.Windows.Input;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Represents the result of an can execute query.
    /// </summary>
    public class CanExecuteResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CanExecuteResult" /> class.
        /// </summary>
        /// <param name="canExecute">If set to true the command can execute.</param>
        /// <param name="requeryTimeSpan">The requery time span defines if the command's can execute gets called again automatically. If set to RequeryTimeSpan.Never then it is up to the responsible plugin to call CommandManager.InvalidateRequerySuggested(). Note that you can not subscribe to the CanExecuteChanged event of the command. Hence it might not be obvious that it is required to call CommandManager.InvalidateRequerySuggested().</param>
        /// <returns>An instance of the <see cref="CanExecuteResult"/> class.</returns>
        public CanExecuteResult(bool canExecute, RequeryTimeSpan requeryTimeSpan = RequeryTimeSpan.Never)
        {
            // With the default of Never the command is not queried again until the plugin calls
            // CommandManager.InvalidateRequerySuggested.
            CanExecute = canExecute;
            RequeryTimeSpan = requeryTimeSpan;
        }

        /// <summary>
        /// If set to true the command can execute.
        /// </summary>
        public bool CanExecute { get; private set; }

        /// <summary>
        /// Defines the requery time span of the command. By default <see cref="RequeryTimeSpan.Never"/> is taken.
        /// </summary>
        public RequeryTimeSpan RequeryTimeSpan { get; private set; }
    }
}
