using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core.Adapter.Internal;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// TLS on the server's https addresses, with the server's certificate. On the data services' port a connection may
    /// also be plain HTTP (<paramref name="allowPlainHttp"/>): the data service clients speak TLS there, while the
    /// clients' version check (MaintenanceManagerLight, before any certificate is set up) asks the same port in plain
    /// HTTP; a connection whose first byte opens a TLS handshake is served with TLS, any other as plain HTTP.
    /// </summary>
    public class TlsConnectionAdapter : IConnectionAdapter
    {
        /// <summary>
        /// 0x16 is the TLS record type of a handshake, so every TLS ClientHello opens with this
        /// byte. A plain HTTP request opens with the ASCII letter of its method, which is never
        /// 0x16.
        /// </summary>
        private const byte TlsHandshakeRecord = 0x16;

        private readonly X509Certificate2 _certificate;
        private readonly bool _allowPlainHttp;

        public TlsConnectionAdapter(X509Certificate2 certificate, bool allowPlainHttp)
        {
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
            _allowPlainHttp = allowPlainHttp;
        }

        public bool IsHttps => false;

        public async Task<IAdaptedConnection> OnConnectionAsync(ConnectionAdapterContext context)
        {
            // Exactly one byte is read to choose the protocol. A read of 0 means the peer closed
            // the connection before sending anything.
            var first = new byte[1];
            var read = await context.ConnectionStream.ReadAsync(first, 0, 1).ConfigureAwait(false);
            // The byte already read is handed back through ReplayStream, so the TLS handshake or
            // the HTTP parser still sees the whole stream. -1 means there is no byte to hand back.
            var stream = new ReplayStream(context.ConnectionStream, read == 1 ? first[0] : -1);
            if (read != 1 || first[0] != TlsHandshakeRecord)
            {
                if (!_allowPlainHttp)
                {
                    // Without plain HTTP, any other first byte ends the connection here, and so
                    // does a connection closed before its first byte.
                    throw new AuthenticationException("The connection did not open with a TLS handshake.");
                }

                return new AdaptedConnection(stream);
            }

            // The clients present their certificate; it is taken when given.
            var sslStream = new SslStream(stream, false, (sender, certificate, chain, errors) => true);
            // A client certificate is asked for, and only TLS 1.2 is offered. A client that speaks
            // only another version fails at this call.
            await sslStream.AuthenticateAsServerAsync(_certificate, true, SslProtocols.Tls12, false).ConfigureAwait(false);
            // RemoteCertificate is typed as X509Certificate, so it is wrapped when it is not
            // already an X509Certificate2. It is null when the client sent none, and then the
            // feature's ClientCertificate is null.
            context.Features.Set<ITlsConnectionFeature>(new TlsConnectionFeature(sslStream.RemoteCertificate as X509Certificate2
                ?? (sslStream.RemoteCertificate != null ? new X509Certificate2(sslStream.RemoteCertificate) : null)));
            return new AdaptedConnection(sslStream);
        }

        /// <summary>
        /// The client certificate is fixed after the handshake. GetClientCertificateAsync only
        /// returns it and never asks the client again.
        /// </summary>
        private sealed class TlsConnectionFeature : ITlsConnectionFeature
        {
            public TlsConnectionFeature(X509Certificate2 clientCertificate)
            {
                ClientCertificate = clientCertificate;
            }

            public X509Certificate2 ClientCertificate { get; set; }

            public Task<X509Certificate2> GetClientCertificateAsync(CancellationToken cancellationToken) => Task.FromResult(ClientCertificate);
        }

        /// <summary>
        /// Disposing the connection disposes the stream it wraps. An SslStream built with
        /// leaveInnerStreamOpen false also disposes the ReplayStream and, through it, the
        /// connection's stream.
        /// </summary>
        private sealed class AdaptedConnection : IAdaptedConnection
        {
            public AdaptedConnection(Stream stream)
            {
                ConnectionStream = stream;
            }

            public Stream ConnectionStream { get; }

            public void Dispose()
            {
                ConnectionStream.Dispose();
            }
        }

        /// <summary>
        /// The connection's stream with the byte already read in front.
        /// </summary>
        private sealed class ReplayStream : Stream
        {
            private readonly Stream _inner;
            /// <summary>
            /// This holds the pending byte (0 to 255), or -1 once it has been delivered or when
            /// none was read.
            /// </summary>
            private int _first;

            public ReplayStream(Stream inner, int first)
            {
                _inner = inner;
                _first = first;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // The first read returns only the stored byte, even when count asks for more.
                // Callers of a Stream must expect short reads and read again for the rest.
                if (TakeFirst(buffer, offset, count))
                {
                    return 1;
                }

                return _inner.Read(buffer, offset, count);
            }

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                if (TakeFirst(buffer, offset, count))
                {
                    return Task.FromResult(1);
                }

                return _inner.ReadAsync(buffer, offset, count, cancellationToken);
            }

            public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _inner.WriteAsync(buffer, offset, count, cancellationToken);

            public override void Flush() => _inner.Flush();

            public override Task FlushAsync(CancellationToken cancellationToken) => _inner.FlushAsync(cancellationToken);

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _inner.Dispose();
                }

                base.Dispose(disposing);
            }

            private bool TakeFirst(byte[] buffer, int offset, int count)
            {
                // A zero-length read leaves the byte pending, so the next read with room still
                // gets it first.
                if (_first < 0 || count == 0)
                {
                    return false;
                }

                buffer[offset] = (byte)_first;
                _first = -1;
                return true;
            }
        }
    }
}
