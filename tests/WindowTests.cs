/*
 * Checks the window's own jobs: starting the real program under mono and finding its status bar
 * with xdotool, getting worker progress onto the window thread, saving through SpitzeKlammern,
 * adding a conversion to an opened Bible, saving and reloading a template, and the handlers for
 * delete, finish and type change. Apart from the launch and the threaded test, these tests use the
 * one shared Window and reach its private members through Program's reflection helpers. Tests run
 * one after another across the assembly, and the template test restores the fields it changed.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CalveRix;
using Xunit;
using static winZefConv.Tests.Program;

namespace winZefConv.Tests
{
	/// <summary>The start, open, save and template jobs of the window.</summary>
	public class WindowTests
	{

		/// <summary>
		/// Runs xdotool with the given arguments and waits for it to exit. It returns the trimmed
		/// standard output, so a search that matches nothing returns "".
		/// </summary>
		static string Xdotool(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output.Trim();
			}
		}

		[Fact]
		public void Start_opens_the_window_after_writing_and_loading_the_templates()
		{
			string app = TempDir();
			// The program runs from a fresh folder holding only its binaries, config files,
			// snames.xml and sc_eue.xml. The german.xml and x-osis.xml templates asserted below
			// can therefore come only from the started program writing them.
			foreach (string file in Directory.GetFiles(Dir))
				if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config") || file.EndsWith("snames.xml"))
					File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
			Directory.CreateDirectory(Path.Combine(app, "template"));
			File.Copy(Path.Combine(Path.Combine(Dir, "template"), "sc_eue.xml"), Path.Combine(Path.Combine(app, "template"), "sc_eue.xml"));

			ProcessStartInfo psi = new ProcessStartInfo("mono", "winZefConv.exe");
			psi.WorkingDirectory = app;
			psi.UseShellExecute = false;
			// MONO_IOMAP=all lets Mono resolve file paths despite differences in case and
			// directory separators.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			Process program = Process.Start(psi);
			try
			{
				string window = "";
				// Polls up to 120 times, 500 ms apart, which is about a minute, until a visible
				// window titled "CalveRix Version: ..." appears.
				for (int i = 0; i < 120 && window == ""; i++)
				{
					Thread.Sleep(500);
					// Under Mono the status bar is a window of its own; WinForm_Load gives it this text.
					window = Xdotool("search --onlyvisible --name \"^CalveRix Version: \"");
				}
				Assert.NotEqual("", window);
				Assert.False(program.HasExited);
				Assert.Contains("<BuchKurz>1Mo</BuchKurz>", File.ReadAllText(Path.Combine(Path.Combine(app, "template"), "german.xml")));
				Assert.Contains("<BuchKurz>Gen</BuchKurz>", File.ReadAllText(Path.Combine(Path.Combine(app, "template"), "x-osis.xml")));
			}
			finally
			{
				// The started program is killed even when an assert fails, so it does not outlive
				// the test run.
				if (!program.HasExited) program.Kill();
			}
		}

		[Fact]
		public void Progress_from_a_worker_thread_reaches_the_title_on_the_window_thread()
		{
			WinForm shown = null;
			ManualResetEvent ready = new ManualResetEvent(false);
			// The window runs its own message loop on an STA thread; the test waits up to 30
			// seconds for Shown before going on.
			Thread ui = new Thread(delegate ()
			{
				shown = new WinForm();
				shown.Shown += delegate { ready.Set(); };
				Application.Run(shown);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(ready.WaitOne(30000));
			bool check = Control.CheckForIllegalCrossThreadCalls;
			// With cross-thread checks on, the handler would throw if it set Text directly from
			// this thread, so passing shows it marshals to the window thread. Text is read back
			// through Invoke.
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				// The builder raises OnMessage on the conversion's thread, as AT_EUEToZef does.
				Call(shown, "NewBible_OnMessage", null, EventArgs.Empty, "process book: 30");
				Assert.Equal("process book: 30", shown.Invoke(new Func<string>(delegate { return shown.Text; })));
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = check;
				// Hidden first: under Mono a closed window's status bar stays mapped and would be found by the start test.
				shown.Invoke(new MethodInvoker(shown.Hide));
				// Close ends Application.Run on the UI thread, and Join waits up to 10 seconds for
				// that thread to finish.
				shown.Invoke(new MethodInvoker(shown.Close));
				ui.Join(10000);
			}
		}

		[Fact]
		public void Save_writes_the_chosen_file_with_angle_brackets_and_removes_the_temporary_file()
		{
			ZefBibleBuilder bible = Bible();
			bible.AddAVersesToBible("1", "1", "1", "Im <gr str=\"7225\">Anfang</gr> schuf Gott");
			string target = Path.Combine(TempDir(), "bible.xml");
			// SaveBible writes the escaped markup to the .~tmp file. SpitzeKlammern writes the
			// chosen file with real angle brackets, so gr becomes an element with a str attribute,
			// and then deletes the temporary file. Saving also clears isChanged.
			string temporary = Path.ChangeExtension(target, "~tmp");
			// buttonSave_Click once its dialog has given the file name:
			Get<ZefBibleBuilder>(Window, "NewBible").SaveBible(temporary);
			Call(Window, "SpitzeKlammern", temporary, target);

			Assert.False(File.Exists(temporary));
			Assert.False(bible.isChanged);
			ZefBibleBuilder saved = new ZefBibleBuilder(target, Snames);
			Assert.Equal("7225", Verse(saved, 1, 1, 1).SelectSingleNode("gr/@str").Value);
			Assert.Equal("Im Anfang schuf Gott", Verse(saved, 1, 1, 1).InnerText);

			// A file that cannot be written is reported to buttonSave_Click, and the temporary file stays.
			File.WriteAllText(temporary, "<XMLBIBLE />");
			// The target folder does not exist, so SpitzeKlammern returns false and leaves the
			// temporary file in place.
			Assert.Equal(false, Call(Window, "SpitzeKlammern", temporary, Path.Combine(Path.Combine(TempDir(), "fehlt"), "bible.xml")));
			Assert.True(File.Exists(temporary));
		}

		[Fact]
		public void An_opened_Bible_keeps_its_verses_when_a_conversion_adds_more()
		{
			string dir = TempDir();
			string path = Path.Combine(dir, "old.xml");
			ZefBibleBuilder old = new ZefBibleBuilder(Snames);
			old.AddAVersesToBible("1", "1", "1", "Im Anfang");
			old.SetDublinCore(dublinCore.title, "Alte Bibel");
			old.SaveBible(path);

			// buttonXmlBibel_Click, then Start with an Unbound file
			ZefBibleBuilder opened = new ZefBibleBuilder(path, Snames);
			// The opened Bible takes the place of NewBible and is wired to OnVersesAdded, as it is
			// after opening a file. The Unbound conversion then adds book 40 while book 1 and the
			// title remain.
			Set(Window, "NewBible", opened);
			opened.OnVersesAdded += (ZefBibleBuilder.OnVersesAddedEventHandler)Delegate.CreateDelegate(
				typeof(ZefBibleBuilder.OnVersesAddedEventHandler), Window, "OnVersesAdded");
			ListBox files = new ListBox();
			files.Items.Add(Write(dir, "new.txt", "40N\t1\t1\tDies ist das Buch\n"));
			WinForm.ThreadWithUnbound worker = new WinForm.ThreadWithUnbound(files, opened);
			worker.FinishedEvent += delegate { };
			worker.ConvertUnbound();

			Assert.Equal("Im Anfang", Verse(opened, 1, 1, 1).InnerText);
			Assert.Equal("Dies ist das Buch", Verse(opened, 40, 1, 1).InnerText);
			Assert.Equal("Alte Bibel", opened.GetDublinCore(dublinCore.title));
			Assert.True(opened.isChanged);
		}

		[Fact]
		public void A_saved_template_is_loaded_again_with_the_same_rows()
		{
			WinForm window = Window;
			DataSet names = Get<DataSet>(window, "dsBnames");
			string copy = Path.Combine(Path.Combine(Dir, "template"), "kopie.xml");
			try
			{
				// Editing a template row sets vorlageChanged through the window. Row 0 is book 1,
				// as the Select below confirms after the reload.
				names.Tables["BUCH"].Rows[0]["BuchLang"] = "Genesis";
				Assert.True(Get<bool>(window, "vorlageChanged"));

				// buttonVorlageSpeich_Click and buttonVorlage_Click once their dialogs have given the name:
				Set(window, "TemplateName", "kopie.xml");
				// The template is written under a new name, cleared, and read back through
				// TemplateName. The reload must restore all 79 rows along with the edited name.
				names.WriteXml(copy);
				names.Clear();
				Call(window, "readBookNames");

				Assert.Equal(79, names.Tables["BUCH"].Rows.Count);
				Assert.Equal("Genesis", names.Tables["BUCH"].Select("Buchnummer = 1")[0]["BuchLang"]);
				Assert.Equal("Offb", names.Tables["BUCH"].Select("Buchnummer = 66")[0]["BuchKurz"]);
			}
			finally
			{
				File.Delete(copy);
				// Reloading german.xml and clearing vorlageChanged leaves the shared window's
				// template as the other tests expect it.
				Set(window, "TemplateName", "german.xml");
				names.Clear();
				Call(window, "readBookNames");
				Set(window, "vorlageChanged", false);
			}
		}

		[Fact]
		public void The_delete_key_removes_the_selected_source_file()
		{
			ListBox files = Get<ListBox>(Window, "listBoxSourceFiles");
			files.Items.Clear();
			files.Items.Add("a.txt");
			files.Items.Add("b.txt");
			files.SelectedIndex = 0;
			// Delete removes the selected item, index 0, and leaves "b.txt" as the only entry.
			Call(Window, "listBoxSourceFiles_KeyDown", files, new KeyEventArgs(Keys.Delete));

			Assert.Equal(1, files.Items.Count);
			Assert.Equal("b.txt", files.Items[0]);
		}

		[Fact]
		public void A_dropped_builder_leaves_Save_disabled_when_the_worker_finishes_and_when_the_type_changes()
		{
			Button save = Get<Button>(Window, "buttonSave");
			save.Enabled = false;
			// With no builder, finishing a conversion and changing the file type must neither
			// throw nor enable Save.
			Set(Window, "NewBible", null);
			Call(Window, "OnConvertFinished", null, EventArgs.Empty);
			Assert.False(save.Enabled);

			Call(Window, "listBoxFileTyp_SelectedIndexChanged", null, EventArgs.Empty);
			Assert.False(save.Enabled);
		}
	}
}
