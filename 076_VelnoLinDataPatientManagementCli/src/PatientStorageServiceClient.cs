using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Tools.Extensions.WebApi;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.PatientManagement.Client;

/// <summary>
/// Each method builds its route from ServiceName plus an action segment, for example
/// "PatientStorageService/PatientImage". HttpClient and Serializer come from ClientBase.
/// </summary>
public class PatientStorageServiceClient 
    : ClientBase, 
      IPatientStorageService
{
    private readonly string serviceName;

    public PatientStorageServiceClient(IClientConfiguration configuration, 
        ILoggerService loggerService)
        : base(configuration,
            loggerService)
    {
        // This value is the first segment of every request path, so it must match the route name
        // the service uses.
        serviceName = "PatientStorageService";
    }

    public override string ServiceName => serviceName;

    /// <summary>
    /// Permanently deletes a patient.
    /// </summary>
    /// <param name="patientId">Id of the patient to destroy.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default)
    {
        var blobPath = $"{ServiceName}/DeletePatientPermanently";
        // The query key comes from nameof, so renaming the parameter changes the key the service
        // receives. Here the key is "patientId", while the other calls send "patientGuid".
        var requestPath = QueryHelpers.AddQueryString(blobPath, nameof(patientId), patientId.ToString());

        using var httpRequest = new HttpRequestMessage(HttpMethod.Delete, requestPath);

        // Only the headers are awaited, because the result is taken from the status code alone.
        // The response is still disposed by the using, which frees the connection.
        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves the data path of a specific patient.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to load the data path of.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>Patient data path.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        var blobPath = $"{ServiceName}/PDataPath";
        // Guid.ToString() gives the hyphenated "D" form, for example
        // 00000000-0000-0000-0000-000000000000, and AddQueryString escapes the value.
        var requestPath = QueryHelpers.AddQueryString(blobPath, nameof(patientGuid), patientGuid.ToString());

        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestPath);

        // The whole body is read before GetContentResultAsync deserializes it, so the response can
        // be disposed as soon as this method returns.
        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
        return await response.GetContentResultAsync<PatientPDataPathOperationResultDto>(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Saves a patient.
    /// </summary>
    /// <param name="patientDto">Patient to save.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>Result of saving the patient.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken)
    {
        var apiPath = $"{ServiceName}/SavePatient";

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, apiPath);
        // The DTO is serialized straight into the request content, and the content is disposed
        // together with the request by the using.
        httpRequest.Content = Serializer.SerializeToStreamContent(patientDto);

        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
        return await response.GetContentResultAsync<PatientCompactOperationResultDto>(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Saves an image of a patient.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to save the image to.</param>
    /// <param name="patientImage">The patient's image.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task SavePatientImageAsync(Guid patientGuid, Stream? patientImage, CancellationToken cancellationToken)
    {
        var requestPath = $"{ServiceName}/Save";
        var blobPath = QueryHelpers.AddQueryString(requestPath, nameof(patientGuid), patientGuid.ToString());

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, blobPath);
        // A null image sends the POST with no body. The 131072 argument (128 KiB) is passed to
        // CreateStreamContent, so the image is sent in pieces of that size rather than copied into
        // one buffer first.
        httpRequest.Content = patientImage?.CreateStreamContent(131072);

        // Only the headers are awaited, because no body is read; the status check is all that
        // follows.
        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Soft deletes a patient and all related tables and entires for that patient.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to destroy.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>The result of the operation.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        var apiPath = $"{ServiceName}/Delete";
        var requestPath = QueryHelpers.AddQueryString(apiPath, nameof(patientGuid), patientGuid.ToString());

        // PUT is used for the soft delete. The patient can be brought back with
        // SoftRestorePatientCascadeAsync, unlike DeletePatientPermanentlyAsync.
        using var httpRequest = new HttpRequestMessage(HttpMethod.Put, requestPath);

        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
        return await response.GetContentResultAsync<PatientCompactOperationResultDto>(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Soft restores a patient and all soft deleted tables and entires for that patient.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to restore.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>The result of the operation.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        var apiPath = $"{ServiceName}/Restore";
        var requestPath = QueryHelpers.AddQueryString(apiPath, nameof(patientGuid), patientGuid.ToString());

        using var httpRequest = new HttpRequestMessage(HttpMethod.Put, requestPath);

        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
        return await response.GetContentResultAsync<PatientCompactOperationResultDto>(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Obtains the path to the patient image.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to get the image path for.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>The result of the operation.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<PatientImagePathInfoDto?> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        var apiPath = $"{ServiceName}/PatientImagePath";
        var requestPath = QueryHelpers.AddQueryString(apiPath, nameof(patientGuid), patientGuid.ToString());

        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestPath);

        using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
        // The return type is nullable, but this line does not turn an empty body into null.
        // Whatever GetContentResultAsync returns on failure is passed through unchanged.
        return await response.GetContentResultAsync<PatientImagePathInfoDto>(Serializer).ConfigureAwait(false);
    }

    /// <summary>
    /// Obtains the patient image for a given patient.
    /// </summary>
    /// <param name="patientGuid">Guid of the patient to load the image of.</param>
    /// <param name="cancellationToken">Token to signal cancellation of this action.</param>
    /// <returns>A stream of the requested patient image.</returns>
    /// <exception cref="WebApiException">Thrown if a network level exception occurs.</exception>
    public async Task<Stream?> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        var requestPath = $"{ServiceName}/PatientImage";
        var blobPath = QueryHelpers.AddQueryString(requestPath, nameof(patientGuid), patientGuid.ToString());
        
        // No using here, unlike the other calls: disposing the response would close the stream
        // handed back to the caller.
        var response = await HttpClient.GetAsync(blobPath, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

        // The response is not disposed here on success, because the returned stream reads from its
        // content; the caller owns the stream. It is disposed only when reading the content fails,
        // so a failed load does not leak the connection.
        try
        {
            return await response.GetContentStreamAsync(Serializer).ConfigureAwait(false);
        }
        catch (WebApiException)
        {
            response?.Dispose();
            throw;
        }
    }
}
