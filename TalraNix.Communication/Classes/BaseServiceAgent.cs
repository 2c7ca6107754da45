/*
 * Calls REST endpoints through an injected HttpClient and turns each HTTP response into a typed
 * value or a typed exception. Derived service agents either pass a URL and optional bearer token
 * to the Get/Post helpers, or pass a delegate that produces the raw HttpResponseMessage or JSON
 * string. Every path applies the same status gate: 200, 201 and 202 are read as JSON, 401 becomes
 * UnauthorizedException, and anything else becomes UnexpectedException carrying the body or the
 * status name. The "ServiceResult" paths then unwrap an envelope and throw ServiceException when
 * it does not report success, while the "WithoutServiceResult" paths deserialize the body straight
 * into T. Token-taking helpers put the Authorization header on their own request alone, as the client
 * is shared by every agent.
 */
using TalraNix.Communication.Exceptions;
using TalraNix.Communication.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TalraNix.Communication.Classes
{
    /// <summary>
    /// Base class for agents; subclasses reach the HTTP pipeline only through these protected
    /// helpers and the protected client field.
    /// </summary>
    public class BaseServiceAgent : IDisposable
    {
        #region Delegates

        /// <summary>
        /// Produces a complete JSON response body synchronously, to be parsed by the envelope or
        /// plain overloads.
        /// </summary>
        protected delegate string ExecuteServiceMethod();

        protected delegate Task<string> ExecuteServiceMethodAsync();

        /// <summary>
        /// Produces an already-sent HTTP response; the overloads taking it check the status code
        /// before reading any content.
        /// </summary>
        protected delegate HttpResponseMessage HttpExecuteServiceMethod();

        protected delegate Task<HttpResponseMessage> HttpExecuteServiceMethodAsync();

        #endregion Delegates

        #region Fields

        private bool disposed = false;
        /// <summary>
        /// Supplied by the caller and shared by every call on this agent and by other agents, so
        /// the token helpers leave its DefaultRequestHeaders alone.
        /// </summary>
        protected HttpClient _httpClient;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The client is stored as given with no null check; BaseAddress, timeouts and lifetime
        /// stay under the caller's control.
        /// </summary>
        public BaseServiceAgent(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns default(T) for a null or unreadable stream; otherwise reads one JSON value with
        /// a default JsonSerializer and disposes the reader chain, which also closes the stream.
        /// </summary>
        private T DeserializeJsonFromStream<T>(Stream stream)
        {
            if (stream == null || stream.CanRead == false)
                return default(T);

            using (var streamReader = new StreamReader(stream))
            {
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        [Obsolete("Use ExecuteAsync<T>(HttpExecuteServiceMethod) instead")]
        protected T Execute<T>(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            // Blocks on Result, with the work run off the caller's synchronization context (a
            // blocked UI thread could not resume it), so any failure from the async overload
            // reaches the caller wrapped in an AggregateException rather than as the bare typed
            // exception.
            return Task.Run(() => ExecuteAsync<T>(httpExecuteServiceMethod)).Result;
        }

        protected async Task<T> ExecuteAsync<T>(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            // The delegate is invoked synchronously, so any network work it does happens before
            // the first await.
            using HttpResponseMessage response = httpExecuteServiceMethod.Invoke();

            // Only these three codes count as success; for example 204 NoContent falls to the
            // final branch and throws UnexpectedException("NoContent") when its body is empty.
            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                // Wraps the body read in a delegate so the envelope-unwrapping overload below
                // parses it and applies the Success check.
                return await ExecuteAsync<T>(new ExecuteServiceMethodAsync(async () => await response.Content.ReadAsStringAsync()));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                // The raw error body becomes the exception message; an empty body falls back to
                // the enum name, so a bare 404 yields "NotFound".
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        [Obsolete("Use ExecuteGetAsync<T> instead")]
        protected T ExecuteGet<T>(string url, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            return Task.Run(() => ExecuteGetAsync<T>(url, token, timeout)).Result;
        }

        /// <summary>
        /// Sends a GET, then unwraps the body as a ServiceResult envelope; the timeout argument
        /// does not reach the request.
        /// </summary>
        protected async Task<T> ExecuteGetAsync<T>(string url, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            // The token goes on this request alone; with no token no Authorization header is sent.
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (!String.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            using var response = await _httpClient.SendAsync(request);

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                return await ExecuteAsync<T>(new ExecuteServiceMethodAsync(async () => await response.Content.ReadAsStringAsync()));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        [Obsolete("Use ExecutePostAsync<T> instead")]
        protected T ExecutePost<T>(string url, object data, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            return Task.Run(() => ExecutePostAsync<T>(url, data, token, timeout)).Result;
        }

        protected async Task<T> ExecutePostAsync<T>(string url, object data, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            // Newtonsoft serializes a null data argument as the literal JSON null, so the request
            // still has a body.
            var content = new StringContent(JsonConvert.SerializeObject(data));
            // Overrides StringContent's default text/plain type so the server receives the body as
            // application/json.
            content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            if (!String.IsNullOrEmpty(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            using var response = await _httpClient.SendAsync(request);

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                return await ExecuteAsync<T>(new ExecuteServiceMethodAsync(async () => await response.Content.ReadAsStringAsync()));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        [Obsolete("Use Execute<T>(HttpExecuteServiceMethod httpExecuteServiceMethod) instead")]
        protected T Execute<T>(ExecuteServiceMethod executeServiceMethod)
        {
            // Expects the body to be a ServiceResult<T> envelope; T is taken from
            // ServiceResultData only when ServiceResultType is Success.
            var result = JsonConvert.DeserializeObject<ServiceResult<T>>(executeServiceMethod.Invoke());

            if (result.ServiceResultType == ServiceResultType.Success)
            {
                return result.ServiceResultData;
            }
            else
            {
                // Exception details from the envelope take priority; otherwise its message is
                // used, and "JSON ERROR" when that message is null or empty.
                if (result.ServiceException != null)
                    throw new ServiceException(result.ServiceException.ServiceExceptionMessage, result.ServiceException.ErrorCode, null, result.ServiceException.StackTraceString);
                else
                    throw new ServiceException(string.IsNullOrEmpty(result.ServiceResultMessage) ? "JSON ERROR" : result.ServiceResultMessage);
            }
        }

        [Obsolete("Use ExecuteAsync<T>(HttpExecuteServiceMethod httpExecuteServiceMethod) instead")]
        protected async Task<T> ExecuteAsync<T>(ExecuteServiceMethodAsync executeServiceMethod)
        {
            // Same unwrapping as the synchronous version, but awaits the delegate; all Http
            // overloads funnel successful bodies through here.
            var result = JsonConvert.DeserializeObject<ServiceResult<T>>(await executeServiceMethod.Invoke());

            if (result.ServiceResultType == ServiceResultType.Success)
            {
                return result.ServiceResultData;
            }
            else
            {
                if (result.ServiceException != null)
                    throw new ServiceException(result.ServiceException.ServiceExceptionMessage, result.ServiceException.ErrorCode, null, result.ServiceException.StackTraceString);
                else
                    throw new ServiceException(string.IsNullOrEmpty(result.ServiceResultMessage) ? "JSON ERROR" : result.ServiceResultMessage);
            }
        }

        [Obsolete("Use ExecuteAsync(HttpExecuteServiceMethod) instead")]
        protected void Execute(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            // Runs the envelope check with T as object and discards the data, so a failing
            // envelope still throws and any data is accepted.
            Execute<object>(httpExecuteServiceMethod);
        }

        protected async Task ExecuteAsync(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            await ExecuteAsync<object>(httpExecuteServiceMethod);
        }

        [Obsolete("Use ExecuteAsync(HttpExecuteServiceMethod) instead")]
        protected void Execute(ExecuteServiceMethod executeServiceMethod)
        {
            Execute<object>(executeServiceMethod);
        }

        [Obsolete("Use ExecuteWithoutServiceResultAsync<T>(HttpExecuteServiceMethod) instead")]
        protected T ExecuteWithoutServiceResult<T>(ExecuteServiceMethod executeServiceMethod)
        {
            // Parses the body directly as T with no envelope and no success check.
            return JsonConvert.DeserializeObject<T>(executeServiceMethod.Invoke());
        }

        [Obsolete("Use ExecuteWithoutServiceResultAsync<T>(HttpExecuteServiceMethod) instead")]
        protected async Task<T> ExecuteWithoutServiceResultAsync<T>(ExecuteServiceMethodAsync executeServiceMethod)
        {
            return JsonConvert.DeserializeObject<T>(await executeServiceMethod.Invoke());
        }

        protected async Task<T> ExecuteWithoutServiceResultAsync<T>(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            // Mirrors the envelope path's status handling, but a successful body is deserialized
            // straight into T.
            using HttpResponseMessage response = httpExecuteServiceMethod.Invoke();

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        [Obsolete("Use ExecuteWithoutServiceResultAsync<T>(ExecuteServiceMethodAsync) instead")]
        protected void ExecuteWithoutServiceResult(ExecuteServiceMethod executeServiceMethod)
        {
            ExecuteWithoutServiceResult<object>(executeServiceMethod);
        }

        [Obsolete("Use ExecuteWithoutServiceResultAsync<T>(HttpExecuteServiceMethod) instead")]
        protected async Task ExecuteWithoutServiceResultAsync(ExecuteServiceMethodAsync executeServiceMethod)
        {
            await ExecuteWithoutServiceResultAsync<object>(executeServiceMethod);
        }

        protected async Task ExecuteWithoutServiceResultAsync(HttpExecuteServiceMethod httpExecuteServiceMethod)
        {
            // Uses object as T, so any JSON body is accepted; the value is discarded.
            await ExecuteWithoutServiceResultAsync<object>(httpExecuteServiceMethod);
        }

        protected async Task<T> ExecuteWithoutServiceResultAsync<T>(HttpExecuteServiceMethodAsync httpExecuteServiceMethod)
        {
            // Unlike the sibling overload, the delegate itself is awaited, so the request can run
            // asynchronously.
            using HttpResponseMessage response = await httpExecuteServiceMethod.Invoke();

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                // Parses through the plain string-delegate overload, giving the same result as a
                // direct DeserializeObject on the body.
                return await ExecuteWithoutServiceResultAsync<T>(new ExecuteServiceMethodAsync(async () => await response.Content.ReadAsStringAsync()));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        protected T ExecuteGetWithoutServiceResult<T>(string url, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            // Blocks on the async GET, run off the caller's synchronization context; exceptions
            // surface wrapped in an AggregateException.
            return Task.Run(() => ExecuteGetWithoutServiceResultAsync<T>(url, token, timeout)).Result;
        }

        protected async Task<T> ExecuteGetWithoutServiceResultAsync<T>(string url, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (!String.IsNullOrEmpty(token))
            {
                // As in ExecuteGetAsync, the token goes on this request alone.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            using var response = await _httpClient.SendAsync(request);

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                // A 2xx body is returned as T directly, with no envelope and no ServiceResultType
                // check.
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        protected T ExecutePostWithoutServiceResult<T>(string url, object data, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            // Blocks on the async POST, run off the caller's synchronization context; exceptions
            // surface wrapped in an AggregateException.
            return Task.Run(() => ExecutePostWithoutServiceResultAsync<T>(url, data, token, timeout)).Result;
        }

        protected async Task<T> ExecutePostWithoutServiceResultAsync<T>(string url, object data, string token = null, TimeSpan timeout = default(TimeSpan))
        {
            // Content is built before the token is applied, and the same application/json override
            // as ExecutePostAsync is used.
            var content = new StringContent(JsonConvert.SerializeObject(data));
            content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            if (!String.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            using var response = await _httpClient.SendAsync(request);

            if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Created)
            {
                // Deserializes through the string-delegate overload; the outcome matches a direct
                // DeserializeObject<T> on the body.
                return await ExecuteWithoutServiceResultAsync<T>(new ExecuteServiceMethodAsync(async () => await response.Content.ReadAsStringAsync()));
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException();
            }
            else
            {
                string error = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(error))
                {
                    error = response.StatusCode.ToString();
                }
                throw new UnexpectedException(error);
            }
        }

        public void Dispose()
        {
            // Runs managed cleanup, then tells the GC not to call the finalizer, since cleanup has
            // already happened.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BaseServiceAgent()
        {
            // The finalizer runs only when Dispose was never called, and passes false so that
            // overrides skip other managed objects.
            Dispose(false);
        }

        /// <summary>
        /// Overrides should release their own resources and then call this base; the flag makes
        /// repeat calls no-ops, and the injected HttpClient is not disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;
        }

        #endregion Methods
    }
}
