// Job: log in with a token (launch-token reply, JWT claims decoded by UserTokenParser, Scholar account rules).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    // TokenLoginCommand itself does not load here (its base uses WPF types); its reply handler is
    // followed step by step: RESTService.HttpGetToken, then the claims and AccountType rules.
    [Collection("Reader state")]
    public class TokenLoginTests
    {
        [Fact]
        public void LaunchTokenReplyGivesTheAccountItsTokenCarries()
        {
            // The payload carries both an eLibrary authType and a userId. According to the theory
            // cases below, that combination is the one that gives "instUser".
            string token = Jwt("{\"sub\":\"Riverside Library\",\"userId\":\"4711\",\"institutionId\":\"12\",\"firstName\":\"Renée?\",\"authType\":\"eLibrary\",\"exp\":1893456000}");

            AuthResponse_ScholarJParser reply = FetchToken(HttpStatusCode.OK,
                "{\"status\":\"200\",\"data\":{\"token\":\"" + token + "\",\"refreshToken\":\"r1\"}}");

            // On success, the server's own status string "200" is kept unchanged.
            Assert.Equal("200", reply.STATUS);
            Assert.Equal("r1", reply.Data.REFRESHTOKEN);
            // ParseUserInfoFromToken returns the payload's JSON text, and the claims are then
            // deserialised from it as the login handler does.
            Scholar_Token_Parser claims = JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(reply.Data.TOKEN));
            Assert.Equal("instUser", AccountType.ScholarAccounttype(claims));
            Assert.True(AccountType.ScholarBussinessmodel(claims));
            Assert.Equal("4711", claims.USERID);
            Assert.Equal("12", claims.InstitutionId);
            Assert.Equal("Renée?", claims.FirstName);
            Assert.Equal(1893456000, claims.EXP);
        }

        [Fact]
        public void RefusedNonceComesBackAsStatusZeroWithTheServerMessage()
        {
            AuthResponse_ScholarJParser reply = FetchToken(HttpStatusCode.BadRequest,
                "{\"status\":\"400\",\"error\":{\"code\":\"E40\",\"message\":\"Launch token expired\"}}");

            // On a 400 reply, STATUS becomes "0" instead of the server's "400", while the message
            // is still taken from the error object.
            Assert.Equal("0", reply.STATUS);
            Assert.Equal("Launch token expired", reply.Error.Message);
        }

        [Theory]
        [InlineData(null, "4711", "normal", false)]
        [InlineData("eLibrary", null, "inst", true)]
        public void AccountTypeAndBusinessModelFollowTheClaims(string authType, string userId, string type, bool elibrary)
        {
            // Each optional claim is appended only when it is given, so an absent claim is a
            // missing key rather than a JSON null.
            string payload = "{\"sub\":\"Riverside Library\",\"institutionId\":\"12\""
                + (authType == null ? "" : ",\"authType\":\"" + authType + "\"")
                + (userId == null ? "" : ",\"userId\":\"" + userId + "\"") + "}";

            Scholar_Token_Parser claims = JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(Jwt(payload)));

            Assert.Equal(type, AccountType.ScholarAccounttype(claims));
            Assert.Equal(elibrary, AccountType.ScholarBussinessmodel(claims));
        }

        // A 12-byte payload needs no padding (the job's token does); a form-decoded token has its
        // '+' turned into spaces.
        [Theory]
        [InlineData("{\"sub\":\"ab\"}", false)]
        [InlineData("{\"sub\":\">>>\"}", true)]
        public void PayloadIsDecodedWhateverItsPaddingOrFormDecoding(string payload, bool formDecoded)
        {
            // The first payload is 12 bytes, which is 16 Base64 characters with no "=". The second
            // is 13 bytes: its standard Base64 keeps its two "=" and contains a "+" that is turned
            // into a space here.
            string segment = formDecoded
                ? Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).Replace('+', ' ')
                : Base64Url(payload);

            // The first and last segments are fixed text; only the middle segment is decoded and
            // compared.
            Assert.Equal(payload, UserTokenParser.Instance.ParseUserInfoFromToken("e30." + segment + ".c2ln"));
        }

        [Fact]
        public void KeyWithoutSegmentsDecodesToNothing()
        {
            // A value with no dots has no payload segment and gives an empty string.
            Assert.Equal("", UserTokenParser.Instance.ParseUserInfoFromToken("opaque-session-key"));
        }

        // A server that refuses every TLS handshake gives no reply at all: the login must end as a
        // failure with the exception's message, not loop or throw.
        [Fact]
        public void HandshakeThatKeepsFailingComesBackAsStatusZero()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Every connection is closed as soon as it is accepted, so each TLS handshake
                // fails. The loop ends when listener.Stop makes AcceptTcpClient throw.
                try { while (true) listener.AcceptTcpClient().Close(); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                AuthResponse_ScholarJParser reply = null;
                RESTService.GetTokenCompletedEvent_Scholar handler = r => reply = r;
                RESTService.Instance.GetTokenCompletedEventScholar += handler;
                // The request runs on a pool task, so if it loops or hangs, the ten-second wait
                // fails the test instead of blocking it.
                var get = Task.Run(() => RESTService.Instance.HttpGetToken("https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/account/v1/launchToken/n1"));
                Assert.True(get.Wait(10000));
                // RESTService.Instance is shared across tests, so the handler is removed before
                // the asserts can throw.
                RESTService.Instance.GetTokenCompletedEventScholar -= handler;
                // A failed fetch returns an empty string, and the status and the exception's
                // message reach the caller only through the event.
                Assert.Equal("", get.Result);
                Assert.Equal("0", reply.STATUS);
                Assert.False(string.IsNullOrEmpty(reply.Error.Message));
            }
            finally
            {
                listener.Stop();
            }
        }

        static string Base64Url(string text)
        {
            // This is Base64url: trailing "=" is removed, "+" becomes "-" and "/" becomes "_".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        static string Jwt(string payload)
        {
            // Only the payload varies; the header and signature segments are fixed text.
            return Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + Base64Url(payload) + ".c2lnbmF0dXJl";
        }

        // Serves one reply on 127.0.0.1 and returns what HttpGetToken raised for it.
        static AuthResponse_ScholarJParser FetchToken(HttpStatusCode status, string body)
        {
            var listener = ServeOnce(status, body, out string url, out Thread server);

            AuthResponse_ScholarJParser reply = null;
            RESTService.GetTokenCompletedEvent_Scholar handler = r => reply = r;
            RESTService.Instance.GetTokenCompletedEventScholar += handler;
            try
            {
                // HttpGetToken is called synchronously, so the event has already been raised (or
                // not) by the time it returns.
                RESTService.Instance.HttpGetToken(url + "account/v1/launchToken/n1");
            }
            finally
            {
                // Detaching the handler in finally keeps a later test's reply from being written
                // into this one's variable, even if the call throws.
                RESTService.Instance.GetTokenCompletedEventScholar -= handler;
                listener.Close();
                server.Join(5000);
            }
            return reply;
        }

        // Answers one request on a free port of 127.0.0.1 with the status and body; url is the listener's root.
        internal static HttpListener ServeOnce(HttpStatusCode status, string body, out string url, out Thread server)
        {
            // Binding port 0 makes the system pick a free port. The probe is stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            server = new Thread(() =>
            {
                try
                {
                    // The server thread handles exactly one request and then ends. Any exception,
                    // including the one caused by closing an unused listener, is swallowed.
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = (int)status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            return listener;
        }
    }
}
