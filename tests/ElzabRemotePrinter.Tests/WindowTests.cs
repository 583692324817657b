/*
 * Builds the main window and the Printers dialog directly against a fresh connections dictionary,
 * apart from the program that the shared fixture keeps running. Each test gets its own subfolder
 * of the fixture folder as the working directory, so the printers file it writes never replaces
 * the running program's file. The constructor creates and enters that subfolder, and Dispose
 * returns to the earlier directory. Private controls and lists of the forms are reached by
 * reflection under their field names, so renaming one of those fields breaks these tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ElzabRemotePrinter.Tests
{
    /// <summary>
    /// The start, the main window and the Printers dialog, each in a working directory of its own.
    /// </summary>
    [Collection("program")]
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Placed under the fixture folder, so it is deleted along with that folder when the
        /// fixture is disposed.
        /// </summary>
        private readonly string folder = Path.Combine(RunningProgram.Folder, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this records the directory in
        /// force before this test moved into its own folder.
        /// </summary>
        private readonly string previousFolder = Directory.GetCurrentDirectory();
        private readonly ConcurrentDictionary<string, ConnectionDefinition> connections = new ConcurrentDictionary<string, ConnectionDefinition>();

        /// <summary>
        /// The current directory is shared by the whole process; the "program" collection runs
        /// these tests one at a time alongside the fixture, which keeps the switch from racing.
        /// </summary>
        public WindowTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose() => Directory.SetCurrentDirectory(previousFolder);

        /// <summary>
        /// GetField returns null for a wrong or public name, so a typo surfaces as a
        /// NullReferenceException rather than a clear failure.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Single fails the test when no button or more than one button carries that text.
        /// </summary>
        private static Button ButtonOf(Control form, string text) => form.Controls.OfType<Button>().Single(b => b.Text == text);

        private static ListView ListOf(Control form) => form.Controls.OfType<ListView>().Single();

        [Fact]
        public void StartReadsThePrintersFileOfTheWorkingDirectory()
        {
            File.WriteAllText("printers", RunningProgram.PrintersFile(("1", true), ("2", false)));

            using (new ElzabRemotePrinter(connections))
            {
                Assert.Equal(new[] { "1", "2" }, connections.Keys.OrderBy(k => k));
                Assert.Equal("127.0.0.1", connections["1"].IpForXml);
                Assert.False(connections["2"].Active);
            }
        }

        [Fact]
        public void StartWithABrokenPrintersFileShowsABalloonAndGoesOn()
        {
            // The file is cut off partway through a tag, so loading it must fail.
            File.WriteAllText("printers", "<ArrayOfConnectionDefinition><Connection");

            using (var window = new ElzabRemotePrinter(connections))
            {
                var icon = Field<NotifyIcon>(window, "notifyIcon1");
                Assert.Equal("Error", icon.BalloonTipTitle);
                Assert.True(icon.Visible);
                Assert.Empty(connections);
            }
        }

        [Fact]
        public void MainWindowListsTheActivePrintersIdsAndHidesToTheTray()
        {
            File.WriteAllText("printers", RunningProgram.PrintersFile(("1", true), ("2", false), ("3", true)));

            using (var window = new ElzabRemotePrinter(connections))
            {
                window.Show();
                Assert.Equal(new[] { "1", "3" }, ListOf(window).Controls.OfType<Label>().Select(l => l.Text).OrderBy(t => t));

                // The "x" button must hide the window rather than close it, and must leave the
                // tray icon showing.
                ButtonOf(window, "x").PerformClick();
                Assert.False(window.Visible);
                Assert.True(Field<NotifyIcon>(window, "notifyIcon1").Visible);
            }
        }

        [Fact]
        public void PrintersDialogFromTheMenuAddsAPrinterAndSavesThePrintersFile()
        {
            File.WriteAllText("printers", RunningProgram.PrintersFile(("1", true)));
            using (var window = new ElzabRemotePrinter(connections))
            {
                var dialog = Field<Form2>(window, "printersForm");
                // The menu click returns only after the dialog has closed, so the clicks are
                // queued from Shown and run once the dialog is up.
                dialog.Shown += (sender, e) => dialog.BeginInvoke((Action)(() =>
                {
                    ButtonOf(dialog, "+").PerformClick();
                    // Index 1 is the row that "+" just added; row 0 holds printer 1 from the file.
                    Field<List<TextBox>>(dialog, "connectionIdList")[1].Text = "2";
                    Field<List<ComboBox>>(dialog, "connectionSerialsList")[1].Text = "COM3";
                    ButtonOf(dialog, "OK").PerformClick();
                }));

                Field<ToolStripMenuItem>(window, "printersToolStripMenuItem").PerformClick();

                Assert.False(dialog.Visible);
                Assert.Equal(ConnectionDefinition.PrinterConnectionType.SERIAL_USB, connections["2"].ConnectionType);
                Assert.Equal("COM3", connections["2"].SerialPort);
                Assert.Equal(new[] { "1", "2" }, ListOf(window).Controls.OfType<Label>().Select(l => l.Text).OrderBy(t => t));
                var saved = new ConcurrentDictionary<string, ConnectionDefinition>();
                // Reloading into a separate dictionary shows that OK wrote the file, not only the
                // in-memory set.
                new Printers(saved).LoadFromFile();
                Assert.Equal(new[] { "1", "2" }, saved.Keys.OrderBy(k => k));
            }
        }

        [Fact]
        public void PrintersDialogSwapsTheMiddleCellsWithTheTypeAndXRemovesItsRow()
        {
            // Row 0 is the TCP printer 1 and row 1 is the serial printer 2, which the indexes
            // below rely on.
            new Printers(connections).AddConnection(new ConnectionDefinition(System.Net.IPAddress.Loopback, 1001, "1", true));
            new Printers(connections).AddConnection(new ConnectionDefinition("COM2", 19200, "2", true));
            using (var dialog = new Form2(connections))
            {
                dialog.Show();
                var list = ListOf(dialog);
                var types = Field<List<ComboBox>>(dialog, "connectionTypeList");
                var ip = Field<List<TextBox>>(dialog, "connectionIpList")[0];
                var serial = Field<List<ComboBox>>(dialog, "connectionSerialsList")[0];
                Assert.Contains(ip, list.Controls.Cast<Control>());
                Assert.DoesNotContain(serial, list.Controls.Cast<Control>());

                // Changing the type swaps the IP box out of the row and the serial port box in.
                types[0].SelectedItem = "SERIAL_USB";
                Assert.DoesNotContain(ip, list.Controls.Cast<Control>());
                Assert.Contains(serial, list.Controls.Cast<Control>());

                // Deleting row 0 leaves only printer 2, whose baud rate and stay-connected flag
                // must survive the save.
                Field<List<Button>>(dialog, "connectionDeleteList")[0].PerformClick();
                ButtonOf(dialog, "OK").PerformClick();

                Assert.Equal(new[] { "2" }, connections.Keys);
                Assert.Equal(19200, connections["2"].BaudRate);
                Assert.True(connections["2"].StayConnected);
            }
        }

        [Fact]
        public void PrintersDialogCancelChangesNothing()
        {
            new Printers(connections).AddConnection(new ConnectionDefinition(System.Net.IPAddress.Loopback, 1001, "1", true));
            using (var dialog = new Form2(connections))
            {
                dialog.Show();
                // Renaming printer 1 to 9 and then cancelling must leave the keys untouched.
                Field<List<TextBox>>(dialog, "connectionIdList")[0].Text = "9";

                ButtonOf(dialog, "Cancel").PerformClick();

                Assert.Equal(new[] { "1" }, connections.Keys);
            }
        }
    }
}
