// Stand-in for the maker's framework B3 (namespace B3.CoreKit): only the members that the project
// calls, each doing its work over plain .NET. It is not the maker's code.
namespace B3.CoreKit
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;

	public class Controller
	{
	}

	public class ExecContext
	{
		private static Exception smLastException;

		public static Exception LastException
		{
			get { return smLastException; }
			set { smLastException = value; }
		}
	}

	public interface IPropertyHolder
	{
		object TryGetProperty(PropertyPath path, object defValue);
		void SetProperty(PropertyPath path, object value);
	}

	public interface IUrl
	{
		/// <summary>Host name of an absolute URL, else "".</summary>
		string Host { get; }
		IUrl ToFolder();
		IUrl AddFolder(string name);
		IUrl AddFile(string name);
	}

	/// <summary>
	/// A URL or file path kept as its text; "" is the empty URL.
	/// </summary>
	public class Url : IUrl
	{
		private string mUrl;

		public Url() : this("")
		{
		}

		public Url(string url)
		{
			mUrl = url ?? "";
		}

		public Url(IUrl baseUrl, string relative)
		{
			Uri uri;
			if (baseUrl != null && Uri.TryCreate(new Uri(baseUrl.ToString()), relative, out uri))
				mUrl = uri.ToString();
			else
				mUrl = relative;
		}

		public static IUrl UserDocumentsPath
		{
			get { return new Url(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)); }
		}

		public string Host
		{
			get
			{
				Uri uri;
				return Uri.TryCreate(mUrl, UriKind.Absolute, out uri) ? uri.Host : "";
			}
		}

		public IUrl ToFolder()
		{
			return new Url(mUrl.Substring(0, mUrl.LastIndexOf('/') + 1));
		}

		public IUrl AddFolder(string name)
		{
			return new Url(AddFile(name) + "/");
		}

		public IUrl AddFile(string name)
		{
			if (mUrl.Length == 0 || mUrl.EndsWith("/"))
				return new Url(mUrl + name);
			return new Url(mUrl + "/" + name);
		}

		public override string ToString()
		{
			return mUrl;
		}
	}

	/// <summary>
	/// A path of names, written with '/' between them.
	/// </summary>
	public class PropertyPath
	{
		private List<string> mParts = new List<string>();

		public PropertyPath(params string[] parts)
		{
			mParts.AddRange(parts);
		}

		public int Count
		{
			get { return mParts.Count; }
		}

		public string Last
		{
			get { return mParts.Count == 0 ? null : mParts[mParts.Count - 1]; }
		}

		public void Add(string part)
		{
			mParts.Add(part);
		}

		public string TryGetAt(int index)
		{
			return index >= 0 && index < mParts.Count ? mParts[index] : null;
		}

		public PropertyPath Subpath(int start, int count)
		{
			return new PropertyPath(mParts.GetRange(start, count).ToArray());
		}

		public override string ToString()
		{
			return string.Join("/", mParts);
		}
	}

	/// <summary>
	/// A key of the Windows registry (under Mono, its file-backed registry).
	/// </summary>
	public class Registry : IDisposable
	{
		private static Registry smSharedTorbeTra;
		private Microsoft.Win32.RegistryKey mKey;

		/// <summary>The path's first name is the hive, "CurrentUser"; the others are subkeys.</summary>
		public Registry(PropertyPath path)
		{
			mKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path.Subpath(1, path.Count - 1).ToString().Replace('/', '\\'));
		}

		public Registry(Registry parent, string subKey)
		{
			mKey = parent.mKey.CreateSubKey(subKey);
		}

		/// <summary>The shared key of the maker's programs, CurrentUser\Software\TorbeTra Software\Shared.</summary>
		public static Registry SharedTorbeTra
		{
			get
			{
				if (smSharedTorbeTra == null)
					smSharedTorbeTra = new Registry(new PropertyPath("CurrentUser", "Software", "TorbeTra Software", "Shared"));
				return smSharedTorbeTra;
			}
		}

		public string GetString(string name, string def)
		{
			return Value.GetStringValue(mKey.GetValue(name), def);
		}

		public string GetAttributeString(string name)
		{
			return GetString(name, null);
		}

		/// <summary>A null value removes the value.</summary>
		public void Set(string name, object value)
		{
			if (value == null)
				mKey.DeleteValue(name, false);
			else
				mKey.SetValue(name, Value.GetStringValue(value, null));
		}

		public void SetAttribute(string name, object value)
		{
			Set(name, value);
		}

		public void Dispose()
		{
			mKey.Close();
		}
	}

	public static class Value
	{
		public static bool GetBooleanValue(object value, bool def)
		{
			bool result;
			if (value is bool)
				return (bool)value;
			return value != null && bool.TryParse(value.ToString(), out result) ? result : def;
		}

		public static string GetStringValue(object value, string def)
		{
			return value == null ? def : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public class FileSystem
	{
		private static FileSystem smShared = new FileSystem();

		public static FileSystem Shared
		{
			get { return smShared; }
		}

		/// <summary>Writes the whole stream to the file, creating its folder when missing.</summary>
		public void WriteToDisk(MemoryStream stream, IUrl url)
		{
			string path = url.ToString();
			if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				path = new Uri(path).LocalPath;
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(path, stream.ToArray());
		}
	}

	public static class StringManager
	{
		private static LanguageList smLanguages = new LanguageList { CultureInfo.CurrentUICulture.Name };

		/// <summary>The user's languages, the current UI culture first.</summary>
		public static LanguageList Languages
		{
			get { return smLanguages; }
		}
	}

	public class LanguageList : List<string>
	{
		public string Save(string separator)
		{
			return string.Join(separator, this);
		}
	}
}
