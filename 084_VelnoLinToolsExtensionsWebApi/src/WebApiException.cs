/*
 * Carries a failed API call's status code, reason phrase and either its raw body or its parsed
 * problem details. Both short constructors pass a fixed message to the full ones, and those build
 * the exception message from the status, reason and body. For problem details, the body part comes
 * from FormatProblemDetails.
 */
using System;
using System.Text;
using Microsoft.AspNetCore.Mvc;

namespace VelnoLin.Tools.Extensions.WebApi;

/// <summary>
/// Defines an error occurred on the API.
/// </summary>
public class WebApiException :
    Exception
{
    /// <summary>
    /// Stays null when a constructor taking a raw response string was used.
    /// </summary>
    private readonly ProblemDetails problemDetails;

    private readonly string reasonPhrase;

    /// <summary>
    /// Set to an empty string when the problem-details constructor is used.
    /// </summary>
    private readonly string response;

    private readonly int statusCode;

    public WebApiException(int statusCode, string reasonPhrase, string response)
        : this("WebApi error occurred", statusCode, reasonPhrase, response, null) { }

    public WebApiException(int statusCode, string reasonPhrase, ProblemDetails problemDetails)
        : this("WebApi error occurred", statusCode, reasonPhrase, problemDetails, null) { }

    public ProblemDetails ProblemDetails => problemDetails;

    public string ReasonPhrase => reasonPhrase;

    public string Response => response;

    public int StatusCode => statusCode;

    /// <summary>
    /// Emits one labelled line for each of Type, Title, Instance and Detail that isn't null or
    /// whitespace, in that order. Detail is followed by an end marker because it may span several
    /// lines. Null problem details give an empty string.
    /// </summary>
    private static string FormatProblemDetails(ProblemDetails problemDetails)
    {
        StringBuilder stringbuilder;
        if (problemDetails != null)
        {
            stringbuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(problemDetails.Type))
                stringbuilder.AppendLine("Type: " + problemDetails.Type);

            if (!string.IsNullOrWhiteSpace(problemDetails.Title))
                stringbuilder.AppendLine("Title: " + problemDetails.Title);

            if (!string.IsNullOrWhiteSpace(problemDetails.Instance))
                stringbuilder.AppendLine("Instance: " + problemDetails.Instance);

            if (!string.IsNullOrWhiteSpace(problemDetails.Detail))
            {
                stringbuilder.AppendLine("Detail: " + problemDetails.Detail);
                stringbuilder.AppendLine("========== End Detail ==========");
            }

            return stringbuilder.ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// With status 404, reason "Not Found" and response "x", the message reads "WebApi error
    /// occurred", a newline, then "Status: 404; Reason: Not Found; Content: x".
    /// </summary>
    public WebApiException(string message,
            int statusCode,
            string reasonPhrase,
            string response,
            Exception innerException)
        : base(string.Format(message + Environment.NewLine + "Status: {0}; Reason: {1}; Content: {2}", (object)statusCode,
                (object)reasonPhrase, response), innerException)
    {
        this.statusCode = statusCode;
        this.reasonPhrase = reasonPhrase;
        this.response = response;
    }

    /// <summary>
    /// The message's Content part is the formatted problem details, so when problemDetails is null
    /// it ends in "Content: " with nothing after it.
    /// </summary>
    public WebApiException(
            string message,
            int statusCode,
            string reasonPhrase,
            ProblemDetails problemDetails,
            Exception innerException
        )
        : base(string.Format(message + Environment.NewLine + "Status: {0}; Reason: {1}; Content: {2}", (object)statusCode, (object)reasonPhrase, FormatProblemDetails(problemDetails)), innerException)
    {
        this.statusCode = statusCode;
        this.reasonPhrase = reasonPhrase;
        this.response = string.Empty;
        this.problemDetails = problemDetails;
    }
}
