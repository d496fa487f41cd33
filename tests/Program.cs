using System;
using System.IO;
using System.Reflection;
using System.Xml;
using CalveRix;
using winZefConv;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace winZefConv.Tests
{
	/// <summary>
	/// The program as the tests see it: its output folder (snames.xml, template/), one loaded
	/// window, reached through reflection, and builders wired to it as buttonStart_Click wires them.
	/// </summary>
	static class Program
	{
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
		public static readonly string Snames = Path.Combine(Dir, "snames.xml");
		static WinForm form;

		/// <summary>
		/// The window after WinForm_Load. Under the test host Application.ExecutablePath is not in
		/// the output folder, so AppDir is pointed there and the templates are written and read
		/// again in WinForm_Load's order.
		/// </summary>
		public static WinForm Window
		{
			get
			{
				if (form != null) return form;
				Directory.SetCurrentDirectory(Dir);
				form = new WinForm();
				Call(form, "WinForm_Load", null, EventArgs.Empty);
				Set(form, "AppDir", Dir);
				Call(form, "makeTemplates");
				Call(form, "readBookNames");
				Set(form, "vorlageChanged", false);
				return form;
			}
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		/// <summary>
		/// An empty Bible, held by the window as its NewBible and reporting its verses to the
		/// window's OnVersesAdded.
		/// </summary>
		public static ZefBibleBuilder Bible()
		{
			ZefBibleBuilder bible = new ZefBibleBuilder(Snames);
			Set(Window, "NewBible", bible);
			bible.OnVersesAdded += (ZefBibleBuilder.OnVersesAddedEventHandler)Delegate.CreateDelegate(
				typeof(ZefBibleBuilder.OnVersesAddedEventHandler), Window, "OnVersesAdded");
			return bible;
		}

		public static string TempDir()
		{
			string d = Path.Combine(Path.GetTempPath(), "zeftest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}

		public static string Write(string dir, string name, string text)
		{
			string path = Path.Combine(dir, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		public static XmlNode Verse(ZefBibleBuilder bible, int book, int chapter, int verse)
		{
			return bible.FXmlBible.SelectSingleNode("/XMLBIBLE/BIBLEBOOK[@bnumber='" + book + "']/CHAPTER[@cnumber='" + chapter + "']/VERS[@vnumber='" + verse + "']");
		}
	}
}
