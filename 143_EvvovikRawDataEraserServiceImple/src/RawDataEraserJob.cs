/*
 * Wraps one eraser call as a job: the constructor captures the eraser, the category parameters and
 * a logger, and Erase hands the whole parameter list to the eraser in a single call.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using System;
using System.Collections.Generic;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
    public class RawDataEraserJob : IEraserJob
    {
        #region Fields

        private readonly IRawDataEraser _eraser;
        private readonly IList<CategoryEraseParameters> _parameters;
        private readonly ILogger _logger;

        #endregion

        #region Constructor

        public RawDataEraserJob(IRawDataEraser eraser, IList<CategoryEraseParameters> parameters, ILogger logger)
        {
            _eraser = eraser;
            _parameters = parameters;
            _logger = logger;
        }

        #endregion

        #region Methods

        public void Erase()
        {
            try
            {
                _eraser.Erase(_parameters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        #endregion
    }
}
