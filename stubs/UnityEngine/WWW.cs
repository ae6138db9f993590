// Stand-in for UnityEngine.WWW (Unity engine): an HTTP GET, or POST of a WWWForm, run in the background.
// The setting WWW_HOST_MAP ("host=address:port;host2=address") sends requests for a listed host to that
// address over plain http instead.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private byte[] body = new byte[0];
		private string failure;

		public WWW(string url)
		{
			Start(url, HttpMethod.Get, null);
		}

		public WWW(string url, WWWForm form)
		{
			ByteArrayContent content = new ByteArrayContent(form.data);
			content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			Start(url, HttpMethod.Post, content);
		}

		public bool isDone { get { return done; } }

		// null on success.
		public string error { get { return done ? failure : null; } }

		public byte[] bytes { get { return done ? body : new byte[0]; } }

		/// <summary>
		/// This stub always decodes the body as UTF-8, whereas Unity uses the charset given in the
		/// response's Content-Type when there is one.
		/// </summary>
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }

		// A new texture decoded from the downloaded image.
		public Texture2D texture
		{
			get
			{
				if (!done || failure != null)
				{
					return null;
				}
				Texture2D result = new Texture2D(2, 2);
				result.LoadImage(body);
				return result;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		private void Start(string url, HttpMethod method, HttpContent content)
		{
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(method, MapHost(url)) { Content = content };
			}
			catch (Exception e)
			{
				Finish(e.Message);
				return;
			}
			Task.Run(() => Send(request));
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					Finish((int)response.StatusCode >= 400 ? (int)response.StatusCode + " " + response.ReasonPhrase : null);
				}
			}
			catch (TaskCanceledException)
			{
				Finish(cancel.IsCancellationRequested ? "Request aborted" : "Request timeout");
			}
			catch (HttpRequestException e)
			{
				Finish("Cannot connect to destination host (" + e.Message + ")");
			}
			catch (Exception e)
			{
				Finish(e.Message);
			}
		}

		private void Finish(string errorText)
		{
			failure = errorText;
			done = true;
		}

		// http(s)://host/path?query goes to http://address/path?query when WWW_HOST_MAP lists the host.
		private static string MapHost(string address)
		{
			Uri uri = new Uri(address);
			string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? "";
			foreach (string entry in map.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=');
				if (pair.Length == 2 && string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
				{
					return "http://" + pair[1].Trim() + uri.PathAndQuery;
				}
			}
			return uri.AbsoluteUri;
		}
	}
}
