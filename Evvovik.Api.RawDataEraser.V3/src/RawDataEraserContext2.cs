using System;
using System.Collections.Generic;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.Api.RawDataEraser.V3
{
    /// <summary>
    /// The second version of the eraser context: the services of <see cref="IRawDataEraserContext"/>
    /// plus the media summaries, logging and the host's service container. A plug-in written for
    /// this version casts the context it is initialized with to this interface.
    /// </summary>
    public interface IRawDataEraserContext2 : IRawDataEraserContext
    {
        IMediaSummaryGatewayFacade MediaSummaryGateway { get; }

        ILoggerFacade LoggerService { get; }

        IOwsContainerFacade Container { get; }
    }

    /// <summary>
    /// The media of a patient as the host's media summaries list them.
    /// </summary>
    public interface IMediaSummaryGatewayFacade
    {
        /// <summary>
        /// The guids of the patient's complete media.
        /// </summary>
        IList<Guid> GetMediaGuidsOfPatient(Guid patientGuid);
    }

    /// <summary>
    /// Writes to the host's eraser log.
    /// </summary>
    public interface ILoggerFacade
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Resolves further host services.
    /// </summary>
    public interface IOwsContainerFacade
    {
        T Resolve<T>();
    }
}
