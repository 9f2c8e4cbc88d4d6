// Stand-in for UnityHTTP (namespace HTTP): Request hands on to HttpClient; Send works in the background and isDone turns true once the answer, or a failure (response null), is in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;

		public string Text
		{
			get { return (bytes != null) ? Encoding.UTF8.GetString(bytes) : null; }
		}
	}

	public class Request
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

		public string method;
		public string uri;
		public byte[] bytes;
		public Response response;

		List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
		volatile bool m_isDone;

		public Request(string method, string uri) : this(method, uri, null)
		{
		}

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public bool isDone
		{
			get { return m_isDone; }
		}

		public void AddHeader(string name, string value)
		{
			m_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public void Send()
		{
			m_isDone = false;
			response = null;
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), new Uri(uri));
					if (bytes != null)
					{
						message.Content = new ByteArrayContent(bytes);
					}
					foreach (KeyValuePair<string, string> header in m_headers)
					{
						if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
						{
							message.Content.Headers.Remove(header.Key);
							message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					using (HttpResponseMessage answer = await s_client.SendAsync(message))
					{
						Response r = new Response();
						r.status = (int)answer.StatusCode;
						r.bytes = await answer.Content.ReadAsByteArrayAsync();
						response = r;
					}
				}
				catch (Exception)
				{
					// Any failure ends with response null and the exception dropped; UnityHTTP's
					// Request keeps it in an exception field, which this stub lacks.
					response = null;
				}
				finally
				{
					m_isDone = true;
				}
			});
		}
	}
}
