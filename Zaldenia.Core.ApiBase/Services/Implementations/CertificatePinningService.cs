using global::System.Linq;
using global::System.Collections.Generic;
using global::System.Security.Cryptography.X509Certificates;
using global::System.Net.Http;
using global::System;
using global::System.Net.Security;
using global::System.Security.Cryptography;
using global::System.Text;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.Services.Implementations;

public class CertificatePinningService : ICertificatePinningService
{
    protected virtual async Task<X509Certificate2> DownloadCertificate(string host, string subject, Func<Task> webAction)
    {
        X509Certificate2 certificate = null;
        HttpClientHandler handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
            {
                // A certificate is captured only when it has no policy errors, its subject
                // contains the given text, and its issuer differs from its subject.
                if (errors == SslPolicyErrors.None && cert.SubjectName.Name != null && cert.SubjectName.Name.Contains(subject) && !IsSelfSigned(cert))
                {
                    certificate = cert;
                    return true; // we return true here, since we only need the certificate
                }

                // Rejecting fails the request, which faults webTask and ends the wait loop below.
                return false;
            }
        };

        using (HttpClient client = new HttpClient(handler))
            try
            {
                Task webTask = client.GetAsync("https://" + host);

                // Polls every 50 ms until the request ends or a certificate has been captured,
                // whichever comes first.
                while (!webTask.IsCompleted && !webTask.IsFaulted && certificate == null)
                    await Task.Delay(50);

                return certificate;
            }
            catch (Exception)
            {
                // we do not have to handle exceptions here
                // since we are only interested in getting the certificate
                // if any exception occurs, we can act pretty much like there was no certificate at all
            }
        return null;
    }

    /// <summary>
    /// Compares the raw encoded subject and issuer names byte for byte.
    /// </summary>
    protected virtual bool IsSelfSigned(X509Certificate2 cert) => cert.SubjectName.RawData.SequenceEqual(cert.IssuerName.RawData);

    /// <summary>
    /// webAction runs only after a matching certificate was seen. Otherwise it is not called and
    /// false is returned.
    /// </summary>
    public async Task<bool> Pin(string host, string subject, Func<Task> webAction)
    {
        X509Certificate2 certificate = await DownloadCertificate(host, subject, webAction);
        if (certificate != null)
            await webAction();
        return certificate != null;
    }
}
