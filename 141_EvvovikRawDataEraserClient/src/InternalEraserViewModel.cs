/*
 * Runs erasure through its own IEraser instead of the IRawDataEraserService passed to RunNow. The
 * constructor records whether that eraser supports backup, and that flag decides whether the
 * run-now switch can be turned off.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Services.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using System;

namespace Evvovik.RawDataEraser.Client
{
    public class InternalEraserViewModel : EraserDatagramViewModel
    {
        readonly IEraser eraser;

        public InternalEraserViewModel(IEraser eraser, EraserDatagram eraserDatagram) : base(eraserDatagram)
        {
            Assertion.NotNull(eraser, () => eraser);
            this.eraser = eraser;
            this.IsInternalEraser = true;
            // Backup support is queried once, at construction.
            SupportsBackup = eraser.SupportsBackup();
        }

        public IEraser Eraser => eraser;

        public override void RunNow(bool isBackupEnabled, string backupPath, Guid categoryGuid, IRawDataEraserService rawDateEraser)
        {
            // The service argument is ignored. The setting for the category comes from
            // GetEraserSetting and goes to the eraser together with the backup options.
            Eraser.RunNow(isBackupEnabled, backupPath, this.GetEraserSetting(categoryGuid));
        }

        /// <summary>
        /// Without backup support, any requested value is replaced by true, so run-now stays
        /// enabled. With backup support, the value passes through unchanged.
        /// </summary>
        protected override void SetIsRunNowEnabled(bool value)
        {
            //Backup is working
            if(SupportsBackup)
                base.SetIsRunNowEnabled(value);
            else
            {
                //Internal eraser should be enabled
                value = true;
                base.SetIsRunNowEnabled(value);
            }
        }
    }
}
