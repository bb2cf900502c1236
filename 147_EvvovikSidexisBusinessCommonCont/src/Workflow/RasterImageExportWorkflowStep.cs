/*
 * Immutable payload for raster image export, plus the workflow step that hands it to a worker
 * obtained from a factory delegate at perform time. Unlike the e-mail step, the parameterless
 * CanPerform always returns false and the parameterless Perform does nothing, so only the payload
 * overloads do work. CanPerform(payload) requires only at least one export item and never consults
 * the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class RasterImageExportPayload
    {
        public RasterImageExportPayload(IEnumerable<IRasterImageExportItem> exportItems, bool anonymize, string exportDirectory,
            CodecFileFormat codecFileFormat, bool waitForCompletion = false)
        {
            // The sequence is stored as passed, so CanPerform's Any and the worker each enumerate
            // it separately.
            ExportItems = exportItems;
            Anonymize = anonymize;
            ExportDirectory = exportDirectory;
            CodecFileFormat = codecFileFormat;
            WaitForCompletion = waitForCompletion;
        }
        public IEnumerable<IRasterImageExportItem> ExportItems { get; private set; }

        public bool Anonymize { get; private set; }

        public string ExportDirectory { get; private set; }

        public CodecFileFormat CodecFileFormat { get; private set; }

        public bool WaitForCompletion { get; private set; }
    }

    public class RasterImageExportWorkfowStep : IWorkflowStep<RasterImageExportPayload>
    {
        /// <summary>
        /// Invoked only inside Perform(payload), so no worker is requested when only CanPerform is
        /// called.
        /// </summary>
        private readonly Func<IRasterImageExportWorker> _rasterImageExportWorker;

        public event Action<object, EventArgs> CanPerformChanged;


        public RasterImageExportWorkfowStep(Func<IRasterImageExportWorker> rasterImageExportWorker)
        {
            _rasterImageExportWorker = rasterImageExportWorker;
        }

        protected void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }

        #region Implementation of IWorkflowStep

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return false;
        }

        public void Perform()
        {
        }

        public void OnTerminated()
        {
        }

        #endregion

        #region Implementation of IWorkflowStep<in RasterImageExportPayload>

        public bool CanPerform(RasterImageExportPayload rasterImageExportPayload)
        {
            // A null payload or null ExportItems throws here; an empty sequence gives false.
            return rasterImageExportPayload.ExportItems.Any();
        }

        public void Perform(RasterImageExportPayload rasterImageExportPayload)
        {
            // The factory is invoked on every Perform, and no CanPerform check happens first, so
            // an empty payload still reaches the worker.
            _rasterImageExportWorker().ExportItems(rasterImageExportPayload);
        }

        #endregion
    }
}
