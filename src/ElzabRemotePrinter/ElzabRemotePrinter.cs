/*
 * Main window of a tray application. It has no border and starts hidden behind a tray icon. The
 * constructor loads saved printer definitions into the shared dictionary, builds a Form2 over that
 * same dictionary, and lists the active printers. Failures in loading or in building the form
 * appear as tray balloon tips, and startup carries on. Because the window has no border, the mouse
 * handlers let the user drag it. The Printers menu item opens Form2 modally, then saves the
 * definitions and rebuilds the list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ListViewEmbeddedControls;

namespace ElzabRemotePrinter
{
    public partial class ElzabRemotePrinter : Form
    {
        /// <summary>
        /// Set by MouseDown and cleared by MouseUp. MouseMove moves the form only while it is set.
        /// </summary>
        bool dragging = false;
        Point dragCursorPoint;
        Point dragFormPoint;
        /// <summary>
        /// Built in code rather than in InitializeComponent.
        /// </summary>
        ListViewEx listViewConnections;
        Form2 printersForm;
        /// <summary>
        /// Labels embedded in column 0, one for each listed printer, rebuilt by
        /// LoadPrinterDefinitions.
        /// </summary>
        List<Label> connectionIdList;
        List<Label> connectionInfoList;
        /// <summary>
        /// The same dictionary instance is handed to every Printers object and to Form2, so changes
        /// made in the dialog show here.
        /// </summary>
        ConcurrentDictionary<string, ConnectionDefinition> Connections;

        public ElzabRemotePrinter(ConcurrentDictionary<string, ConnectionDefinition> connections)
        {
            Connections = connections;
            connectionIdList = new List<Label>();
            connectionInfoList = new List<Label>();
            InitializeComponent();
            hideToTray();
            listViewConnections = new ListViewEx();
            // The tray icon gets its own Open/Exit menu. contextMenuStrip1 is the menu opened by
            // the MENU button.
            notifyIcon1.ContextMenuStrip = new ContextMenuStrip();
            notifyIcon1.ContextMenuStrip.Items.Add("Open", null, this.ShowMainDialog);
            notifyIcon1.ContextMenuStrip.Items.Add("Exit", null, this.exitToolStripMenuItem_Click);
            
            listViewConnections.Parent = this;
            listViewConnections.AllowColumnReorder = true;
            listViewConnections.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listViewConnections.Columns.Add("ID", 100);
            listViewConnections.Columns.Add("Info", 250);
            listViewConnections.Columns.Add("", 100);
            // With the 556x334 client size this gives 536x259, Left (556-536)/2 = 10, and Top
            // (334-259)/2 + 25 = 37 + 25 = 62 under the MENU button.
            listViewConnections.Width = listViewConnections.Parent.Width - 20;
            listViewConnections.Height = listViewConnections.Parent.Height - 75;
            listViewConnections.Left = (listViewConnections.Parent.Width - listViewConnections.Width) / 2;
            listViewConnections.Top = (listViewConnections.Parent.Height - listViewConnections.Height) / 2 + 25;
            listViewConnections.TabIndex = 0;
            listViewConnections.View = View.Details;
            // In Details view, the 30-pixel image height sets each row to 30 pixels tall.
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(1, 30);
            listViewConnections.SmallImageList = imageList;

            Printers printers = new Printers(connections);
            // A failed load leaves whatever entries were added before the error, and the user sees
            // the message for 4000 ms.
            try
            {
                printers.LoadFromFile();
            }
            catch (Exception e)
            {
                notifyIcon1.BalloonTipText = e.Message;
                notifyIcon1.BalloonTipTitle = "Error";
                notifyIcon1.ShowBalloonTip(4000);
            }

            // If this fails, printersForm stays null. The Printers menu item then throws inside
            // its try block and shows a balloon.
            try
            {
                printersForm = new Form2(this.Connections);
            }
            catch (Exception e)
            {
                notifyIcon1.BalloonTipText = e.Message;
                notifyIcon1.BalloonTipTitle = "Error";
                notifyIcon1.ShowBalloonTip(4000);
            }
            LoadPrinterDefinitions();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.hideToTray();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowMainDialog(sender, e);
        }

        /// <summary>
        /// The tray icon is hidden while the window is visible. hideToTray shows it again.
        /// </summary>
        private void ShowMainDialog(object sender, EventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
            notifyIcon1.Visible = false;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Opens the menu just below the button's bottom-left corner.
            contextMenuStrip1.Show(button2, new Point(0, button2.Height));
        }

        public void hideToTray()
        {
            this.WindowState = FormWindowState.Minimized;
            this.Hide();
            notifyIcon1.Visible = true;
        }

        private void ElzabRemotePrinter_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            dragCursorPoint = Cursor.Position;
            dragFormPoint = this.Location;
        }

        private void ElzabRemotePrinter_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }

        private void ElzabRemotePrinter_MouseMove(object sender, MouseEventArgs e)
        {
            // Example: pressed with the cursor at (100,100) and the form at (200,50). When the
            // cursor moves to (130,90), dif is (30,-10) and the form moves to (230,40).
            if(dragging)
            {
                Point dif = Point.Subtract(Cursor.Position, new Size(dragCursorPoint));
                this.Location = Point.Add(dragFormPoint, new Size(dif));
            }
        }

        /// <summary>
        /// Saving happens after the dialog closes, whatever its result. The list is rebuilt even
        /// when an exception was shown.
        /// </summary>
        private void printersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Printers printers = new Printers(this.Connections);
                printersForm.ShowDialog();
                printers.SaveToFile();
            }
            catch (Exception ex)
            {
                notifyIcon1.BalloonTipText = ex.Message;
                notifyIcon1.BalloonTipTitle = "Error";
                notifyIcon1.ShowBalloonTip(4000);
            }
            LoadPrinterDefinitions();
        }
        /// <summary>
        /// Rebuilds the list from scratch and shows only active definitions. Each row has empty
        /// text, and a label holding the dictionary key is embedded in column 0 of that row.
        /// </summary>
        private void LoadPrinterDefinitions()
        {
            Printers printers = new Printers(this.Connections);
            listViewConnections.Items.Clear();
            connectionIdList.Clear();
            connectionInfoList.Clear();
            foreach (var connection in printers.GetConnections())
            {

                if (connection.Value.Active)
                {
                    listViewConnections.Items.Add("");
                    connectionIdList.Add(new Label());
                    connectionIdList[connectionIdList.Count - 1].Text = connection.Key;
                    listViewConnections.AddEmbeddedControl(connectionIdList[connectionIdList.Count - 1],
                        0, listViewConnections.Items.Count - 1);
                }
            }
        }
    }
}
