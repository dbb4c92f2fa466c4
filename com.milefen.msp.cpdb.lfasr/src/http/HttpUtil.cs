/*
 * Sends HTTP POST requests, form-encoded or multipart, and returns the response body as a string.
 * Each call creates its own default client and starts from a fixed JSON error reply, which is
 * replaced only once a response body is read. Failures that map to a Java exception are logged and
 * leave that reply in place. post encodes its map through convertMapToPair, while postMulti builds
 * its parts from the map plus a binary slice.
 */
using System.Runtime.CompilerServices;

using IKVM.Attributes;
using IKVM.Runtime;

using java.io;
using java.util;

using org.apache.http;
using org.apache.http.client.entity;
using org.apache.http.client.methods;
using org.apache.http.entity;
using org.apache.http.entity.mime;
using org.apache.http.entity.mime.content;
using org.apache.http.impl.client;
using org.apache.http.message;
using org.apache.http.util;
using org.apache.log4j;

namespace com.milefen.msp.cpdb.lfasr.http
{
	public class HttpUtil : java.lang.Object
	{
		[Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final)]
		private static Logger LOGGER;

		[Signature("(Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;)Ljava/util/List<Lorg/apache/http/NameValuePair;>;")]
		public static List convertMapToPair(Map @params)
		{
			ArrayList arrayList = new ArrayList();
			Iterator iterator = @params.entrySet().iterator();
			while (iterator.hasNext())
			{
				Map.Entry entry = (Map.Entry)iterator.next();
				arrayList.add(new BasicNameValuePair((string)entry.getKey(), (string)entry.getValue()));
			}
			return arrayList;
		}

		[LineNumberTable(30)]
		static HttpUtil()
		{
			LOGGER = Logger.getLogger(ikvm.@internal.ClassLiteral<HttpUtil>.Value);
		}

		[LineNumberTable(29)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HttpUtil()
		{
		}

		[Signature("(Ljava/lang/String;Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;)Ljava/lang/String;")]
		public static string post(string url, Map param)
		{
			// Returned unchanged when the request throws, so a failed call still yields a
			// JSON-shaped string instead of an exception.
			string reply = "{\"ok\":\"-1\", \"err_no\":\"26500\", \"failed\":\"HTTP\u8bf7\u6c42\u5931\u8d25!\", \"data\":\"\"}";
			CloseableHttpResponse closeableHttpResponse = null;
			CloseableHttpClient closeableHttpClient = HttpClients.createDefault();
			HttpPost httpPost = new HttpPost(url);
			try
			{
				httpPost.setEntity(new UrlEncodedFormEntity(HttpUtil.convertMapToPair(param), "utf-8"));
				closeableHttpResponse = closeableHttpClient.execute(httpPost);
				// A non-2xx status does not throw here, so an error page's body is returned just
				// like a success body.
				reply = EntityUtils.toString(closeableHttpResponse.getEntity());
			}
			catch (System.Exception exception)
			{
				java.lang.Exception ex = ByteCodeHelper.MapException<java.lang.Exception>(exception, ByteCodeHelper.MapFlags.None);
				// Exceptions that do not map to a Java exception are rethrown untouched.
				// Everything else falls through to the fallback reply.
				if (ex == null)
				{
					throw;
				}
				LOGGER.error("http post request error,", ex);
			}
			finally
			{
				// The response and the client are closed in separate try blocks, so a failure
				// closing the response is logged and the client is still released.
				try
				{
					if (closeableHttpResponse != null)
					{
						closeableHttpResponse.close();
					}
				}
				catch (IOException ex)
				{
					LOGGER.error("httpResponse close error,", ex);
				}
				try
				{
					if (closeableHttpClient != null)
					{
						closeableHttpClient.Dispose();
					}
				}
				catch (IOException ex)
				{
					LOGGER.error("httpClient close error,", ex);
				}
			}
			return reply;
		}

		[Signature("(Ljava/lang/String;Ljava/util/Map<Ljava/lang/String;Ljava/lang/String;>;[B)Ljava/lang/String;")]
		public static string postMulti(string url, Map param, byte[] body)
		{
			string reply = "{\"ok\":\"-1\", \"err_no\":\"26500\", \"failed\":\"HTTP\u8bf7\u6c42\u5931\u8d25!\", \"data\":\"\"}";
			CloseableHttpClient closeableHttpClient = HttpClients.createDefault();
			HttpPost httpPost = new HttpPost(url);
			MultipartEntityBuilder multipartEntityBuilder = MultipartEntityBuilder.create();
			// The binary slice goes in a part named content, with the map's slice_id value as its
			// file name. If the map lacks that key, the file name passed is null.
			multipartEntityBuilder.addPart("content", new ByteArrayBody(body, ContentType.APPLICATION_OCTET_STREAM, (string)param.get("slice_id")));
			// Every map entry, slice_id included, is also sent as a UTF-8 text part under its own
			// key.
			Iterator iterator = param.entrySet().iterator();
			while (iterator.hasNext())
			{
				Map.Entry entry = (Map.Entry)iterator.next();
				StringBody stringBody = new StringBody((string)entry.getValue(), ContentType.create("text/plain", Consts.UTF_8));
				multipartEntityBuilder.addPart((string)entry.getKey(), stringBody);
			}
			// The entity is built before the try, so errors while building the parts reach the
			// caller instead of producing the fallback reply.
			HttpEntity entity = multipartEntityBuilder.build();
			try
			{
				httpPost.setEntity(entity);
				CloseableHttpResponse closeableHttpResponse = closeableHttpClient.execute(httpPost);
				reply = EntityUtils.toString(closeableHttpResponse.getEntity());
			}
			catch (System.Exception exception)
			{
				java.lang.Exception ex = ByteCodeHelper.MapException<java.lang.Exception>(exception, ByteCodeHelper.MapFlags.None);
				if (ex == null)
				{
					throw;
				}
				LOGGER.error("http post multi request error,", ex);
			}
			finally
			{
				try
				{
					if (closeableHttpClient != null)
					{
						closeableHttpClient.Dispose();
					}
				}
				catch (IOException ex)
				{
					LOGGER.error("httpClient close error,", ex);
				}
			}
			return reply;
		}
	}
}
