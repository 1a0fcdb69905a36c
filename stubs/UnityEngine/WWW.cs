// Stand-in for the Unity 4 engine's UnityEngine.WWW and WWWForm: real HTTP through HttpClient (GET, or POST of
// the form's fields url-encoded), completed in the background so callers may busy-wait on isDone without frames
// advancing; "file://" and "jar:file://<folder>!/<path>" read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public sealed class WWW
	{
		/// <summary>
		/// Requests give up after 30 seconds, and error then holds the exception's message; Unity's
		/// WWW has no timeout of its own.
		/// </summary>
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			m_Task = Task.Run(() => Fetch(url, form));
		}

		public bool isDone { get { return m_Task.IsCompleted; } }

		public string text { get { Wait(); return Encoding.UTF8.GetString(m_Bytes); } }
		public string error { get { Wait(); return m_Error; } }

		// Unity blocks on these reads until the download is done.
		void Wait() { m_Task.Wait(); }

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				string file = LocalPath(url);
				if (file != null)
				{
					if (File.Exists(file)) m_Bytes = File.ReadAllBytes(file);
					else m_Error = "Couldn't open file " + file;
					return;
				}
				HttpResponseMessage response;
				if (form == null) response = await s_Client.GetAsync(url).ConfigureAwait(false);
				else response = await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)).ConfigureAwait(false);
				using (response)
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		static string LocalPath(string url)
		{
			if (url == null) return null;
			if (url.StartsWith("jar:file://", StringComparison.Ordinal))
			{
				string rest = url.Substring("jar:file://".Length);
				int bang = rest.IndexOf('!');
				if (bang < 0) return rest;
				return Path.Combine(rest.Substring(0, bang), rest.Substring(bang + 1).TrimStart('/'));
			}
			if (url.StartsWith("file://", StringComparison.Ordinal)) return url.Substring("file://".Length);
			return null;
		}
	}
}
