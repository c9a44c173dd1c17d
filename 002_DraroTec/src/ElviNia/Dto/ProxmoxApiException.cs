/*
 * Carries the HTTP status and response text of a failed Proxmox VE API request. The wrapping
 * constructor sets neither, so StatusCode stays 0 and Body stays null.
 */
using System;
using System.Net;

namespace ElviNia.Dto;

/// <summary>Fehler einer Proxmox-VE-API-Anfrage (HTTP-Status und Antworttext).</summary>
public class ProxmoxApiException : Exception
{
    public ProxmoxApiException(HttpStatusCode statusCode, string body, string message)
        : base(message)
    {
        StatusCode = statusCode;
        Body = body;
    }

    public ProxmoxApiException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>HTTP-Status der Antwort.</summary>
    public HttpStatusCode StatusCode { get; }

    /// <summary>Antworttext, soweit vorhanden.</summary>
    public string Body { get; }
}
