// Stand-in for Apache HttpClient/HttpMime/HttpCore (org.apache.http.*) as com.milefen.msp.cpdb.lfasr's HttpUtil calls it:
// form and multipart POSTs handed on to System.Net.Http.HttpClient. Transport failures surface as
// java.io.IOException, as in HttpClient.
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace org.apache.http
{
    public interface HttpEntity { }
    public interface HttpResponse { HttpEntity getEntity(); }
    public interface NameValuePair { string getName(); string getValue(); }

    public static class Consts { public static readonly Encoding UTF_8 = new UTF8Encoding(false); }

    /// <summary>An entity is an HttpContent here.</summary>
    public class ContentEntity : java.lang.Object, HttpEntity
    {
        internal readonly HttpContent content;
        internal ContentEntity(HttpContent content) { this.content = content; }

        internal static Exception Io(Exception e)
        {
            return e is ThreadInterruptedException ? e : new java.io.IOException(e.GetBaseException().Message);
        }
    }
}

namespace org.apache.http.message
{
    public class BasicNameValuePair : java.lang.Object, NameValuePair
    {
        private readonly string name, value;
        public BasicNameValuePair(string name, string value) { this.name = name; this.value = value; }
        public string getName() { return name; }
        public string getValue() { return value; }
    }
}

namespace org.apache.http.client.entity
{
    public class UrlEncodedFormEntity : ContentEntity
    {
        /// <summary>
        /// The charset argument is ignored in this stub, unlike Apache, which encodes the
        /// parameters with it.
        /// </summary>
        public UrlEncodedFormEntity(java.util.List parameters, string charset)
            : base(new FormUrlEncodedContent(Pairs(parameters))) { }

        private static System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> Pairs(java.util.List parameters)
        {
            for (var i = parameters.iterator(); i.hasNext();)
            {
                var p = (NameValuePair)i.next();
                yield return new System.Collections.Generic.KeyValuePair<string, string>(p.getName(), p.getValue());
            }
        }
    }
}

namespace org.apache.http.client.methods
{
    public interface HttpUriRequest { }
    public interface CloseableHttpResponse : HttpResponse, java.io.Closeable { }

    public class HttpPost : java.lang.Object, HttpUriRequest
    {
        internal readonly string url;
        internal HttpEntity entity;
        public HttpPost(string url) { this.url = url; }
        public void setEntity(HttpEntity entity) { this.entity = entity; }
    }
}

namespace org.apache.http.entity
{
    public sealed class ContentType : java.lang.Object
    {
        public static readonly ContentType APPLICATION_OCTET_STREAM = new ContentType("application/octet-stream", null);
        internal readonly MediaTypeHeaderValue header;

        private ContentType(string mimeType, Encoding charset)
        {
            header = new MediaTypeHeaderValue(mimeType) { CharSet = charset?.WebName };
        }

        public static ContentType create(string mimeType, Encoding charset) { return new ContentType(mimeType, charset); }
    }
}

namespace org.apache.http.entity.mime.content
{
    public interface ContentBody { }

    public abstract class AbstractContentBody : java.lang.Object, ContentBody
    {
        internal HttpContent content;
        internal string filename;
    }

    public class ByteArrayBody : AbstractContentBody
    {
        public ByteArrayBody(byte[] data, entity.ContentType contentType, string filename)
        {
            content = new ByteArrayContent(data);
            content.Headers.ContentType = contentType.header;
            this.filename = filename;
        }
    }

    public class StringBody : AbstractContentBody
    {
        public StringBody(string text, entity.ContentType contentType)
        {
            content = new ByteArrayContent(Encoding.GetEncoding(contentType.header.CharSet ?? "us-ascii").GetBytes(text));
            content.Headers.ContentType = contentType.header;
        }
    }
}

namespace org.apache.http.entity.mime
{
    using org.apache.http.entity.mime.content;

    public class MultipartEntityBuilder : java.lang.Object
    {
        private readonly MultipartFormDataContent form = new MultipartFormDataContent();

        public static MultipartEntityBuilder create() { return new MultipartEntityBuilder(); }

        public MultipartEntityBuilder addPart(string name, ContentBody body)
        {
            var b = (AbstractContentBody)body;
            if (b.filename == null) form.Add(b.content, name);
            else form.Add(b.content, name, b.filename);
            return this;
        }

        public HttpEntity build() { return new ContentEntity(form); }
    }
}

namespace org.apache.http.impl.client
{
    using org.apache.http.client.methods;

    public static class HttpClients
    {
        public static CloseableHttpClient createDefault() { return new CloseableHttpClient(); }
    }

    public class CloseableHttpClient : java.lang.Object, IDisposable
    {
        private readonly HttpClient client = new HttpClient();

        public CloseableHttpResponse execute(HttpUriRequest request)
        {
            // Only HttpPost is accepted here; any other request type fails this cast, while
            // Apache's client executes any HttpUriRequest.
            var post = (HttpPost)request;
            try
            {
                var response = client.PostAsync(post.url, ((ContentEntity)post.entity).content).GetAwaiter().GetResult();
                return new Response(response);
            }
            catch (Exception e) when (!(e is java.lang.Throwable))
            {
                throw ContentEntity.Io(e);
            }
        }

        public void Dispose() { client.Dispose(); }

        private sealed class Response : java.lang.Object, CloseableHttpResponse
        {
            private readonly HttpResponseMessage response;
            internal Response(HttpResponseMessage response) { this.response = response; }
            public HttpEntity getEntity() { return new ContentEntity(response.Content); }
            public void close() { response.Dispose(); }
        }
    }
}

namespace org.apache.http.util
{
    public static class EntityUtils
    {
        public static string toString(HttpEntity entity)
        {
            try
            {
                return ((ContentEntity)entity).content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception e) when (!(e is java.lang.Throwable))
            {
                throw ContentEntity.Io(e);
            }
        }
    }
}
