/*
 * Shows a borderless dialog for editing printer connections held in a shared dictionary of
 * ConnectionDefinition values keyed by string. Each row of the ListViewEx is backed by one control
 * in each of eight parallel lists, indexed by the row's position, so adding or deleting a row must
 * touch every list at the same index. Rows are built from the stored connections when the form is
 * constructed. Changing a row's connection type swaps which controls sit in columns 2 and 3. OK
 * validates all rows, clears and refills the connections through Printers, then sets DialogResult;
 * Cancel only sets DialogResult.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace ElzabRemotePrinter
{
    /// <summary>
    /// Class describing window with printers definitions
    /// </summary>
    public class Form2 : Form
    {
        /// <summary>
        /// Set between mouse down and mouse up on the form. Only while it is true does MouseMove
        /// relocate the window, which has no border to drag by.
        /// </summary>
        private bool dragging;
        /// <summary>
        /// Cursor position and form location captured at mouse down. Each move is measured from
        /// these rather than from the previous move event.
        /// </summary>
        private Point dragCursorPoint;
        private Point dragFormPoint;
        private ListViewEmbeddedControls.ListViewEx listViewPrinters;
        /// <summary>
        /// Each of these lists holds one control per list view row at the row's index, so entry i
        /// describes Items[i]. Every row owns both the serial/baud pair and the IP/port pair, but
        /// only the pair matching its type is embedded.
        /// </summary>
        private List<ComboBox> connectionTypeList;
        private List<ComboBox> connectionSerialsList;
        private List<ComboBox> connectionBaudrateList;
        private List<TextBox> connectionIpList;
        private List<TextBox> connectionIdList;
        private List<NumericUpDown> connectionTcpPortList;
        private List<CheckBox> connectionActiveList;
        private List<Button> connectionDeleteList;
        /// <summary>
        /// Caller's dictionary, wrapped in a new Printers on load and again on OK.
        /// </summary>
        private ConcurrentDictionary<string, ConnectionDefinition> Connections;

        private System.ComponentModel.IContainer components = null;
        private Button button_cancel;
        private Button button_ok;
        private Button button_add;

        /// <summary>
        /// Constructor initializes all list for the task
        /// </summary>
        /// <param name="connections"></param>
        public Form2(ConcurrentDictionary<string,ConnectionDefinition> connections)
        {
            Connections = connections;
            connectionTypeList = new List<ComboBox>();
            connectionSerialsList = new List<ComboBox>();
            connectionBaudrateList = new List<ComboBox>();
            connectionIdList = new List<TextBox>();
            connectionIpList = new List<TextBox>();
            connectionTcpPortList = new List<NumericUpDown>();
            connectionActiveList = new List<CheckBox>();
            connectionDeleteList = new List<Button>();
            // Must run before the list view is sized below, because that size is derived from the
            // form size set here.
            InitializeComponent();

            listViewPrinters = new ListViewEmbeddedControls.ListViewEx();

            // Setting Parent adds the list view to the form's controls and makes Parent.Width and
            // Parent.Height usable for the layout.
            listViewPrinters.Parent = this;
           
            listViewPrinters.AllowColumnReorder = true;
            listViewPrinters.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            
            listViewPrinters.Columns.Add("ID", 100);
            listViewPrinters.Columns.Add("ConnectionType", 100);
            listViewPrinters.Columns.Add("IP/Serial Port", 150);
            listViewPrinters.Columns.Add("TCP Port/Baudrate", 150);
            listViewPrinters.Columns.Add("Active", 45);
            listViewPrinters.Columns.Add("", 30);

            // With the 704x368 borderless form this gives width 684 and height 308. Left is
            // (704-684)/2 = 10 and Top is (368-308)/2-20 = 10, so the view ends at y 318, above
            // the buttons at y 333.
            listViewPrinters.Width = listViewPrinters.Parent.Width-20;
            listViewPrinters.Height = listViewPrinters.Parent.Height-60;
            listViewPrinters.Left = (listViewPrinters.Parent.Width - listViewPrinters.Width) / 2;
            listViewPrinters.Top = (listViewPrinters.Parent.Height - listViewPrinters.Height) / 2-20;

            listViewPrinters.TabIndex = 0;
            listViewPrinters.View = View.Details;
            // An image list with 1x25 images makes Details rows 25 pixels tall, giving the
            // embedded controls room. It holds no images.
            var i = new ImageList();
            i.ImageSize = new System.Drawing.Size(1, 25);
           
            listViewPrinters.SmallImageList = i;

            // Runs after the columns exist, because embedding a control needs its column index.
            LoadPrinterDefinitions();
        }

        /// <summary>
        /// All mouse events are just to make all form draggable
        /// </summary>
        private void Form2_MouseDown(object sender,
                                     MouseEventArgs e)
        {
            dragging = true;
            dragCursorPoint = Cursor.Position;
            dragFormPoint = Location;
        }

        private void Form2_MouseMove(object sender,
                                     MouseEventArgs e)
        {
            if (dragging)
            {
                // Example: pressed at (100,100) with the form at (50,50); the cursor at (130,110)
                // gives dif (30,10) and Location (80,60).
                Point dif = Point.Subtract(Cursor.Position, new Size(dragCursorPoint));
                Location = Point.Add(dragFormPoint, new Size(dif));
            }
        }

        private void Form2_MouseUp(object sender, 
                                   MouseEventArgs e)
        {
            dragging = false;
        }

        /// <summary>
        /// Changing between TCP/IP a Serial Port connection types
        /// </summary>
        private void combobox_connectionTypeChanged(object sender, EventArgs e)
        {
            // Finds the changed combo box by reference in connectionTypeList. Its index is the row
            // whose controls are swapped.
            var i = 0;
            foreach (var c in connectionTypeList)
            {
                if (c == sender)
                    break;
                i++;
            }
            
            // Exceptions from parsing the type text or from indexing are swallowed, leaving the
            // row's controls as they were.
            try
            {
                // For SERIAL_USB, the IP box and TCP port leave columns 2 and 3 and the port and
                // baud combo boxes take their place; any other type does the reverse.
                if ((ConnectionDefinition.PrinterConnectionType)Enum.Parse(typeof(ConnectionDefinition.PrinterConnectionType), connectionTypeList[i].Text) == ConnectionDefinition.PrinterConnectionType.SERIAL_USB)
                {
                    listViewPrinters.RemoveEmbeddedControl(connectionIpList[i]);
                    listViewPrinters.RemoveEmbeddedControl(connectionTcpPortList[i]);
                    listViewPrinters.AddEmbeddedControl(connectionSerialsList[i], 2, i);
                    listViewPrinters.AddEmbeddedControl(connectionBaudrateList[i], 3, i);
                }
                else
                {
                    listViewPrinters.RemoveEmbeddedControl(connectionSerialsList[i]);
                    listViewPrinters.RemoveEmbeddedControl(connectionBaudrateList[i]);
                    listViewPrinters.AddEmbeddedControl(connectionIpList[i], 2, i);
                    listViewPrinters.AddEmbeddedControl(connectionTcpPortList[i], 3, i);
                }
            }
            catch
            {
                
            }

        }

        /// <summary>
        /// Delete selected printer from the list
        /// </summary>
        private void button_connectionDeleteClicked(object sender, EventArgs e)
        {
            // The index of the clicked X button is the row to delete.
            var i = 0;
            foreach (var c in connectionDeleteList) //find clicked button in delet list
            {
                if (c == sender)
                    break;
                i++;
            }
            // Removing the item and the entry at the same index in every list keeps them aligned.
            // Each later row's index drops by one.
            listViewPrinters.Items.RemoveAt(i);
            connectionIdList.RemoveAt(i);
            connectionTypeList.RemoveAt(i);
            connectionIpList.RemoveAt(i);
            connectionSerialsList.RemoveAt(i);
            connectionBaudrateList.RemoveAt(i);
            connectionTcpPortList.RemoveAt(i);
            connectionActiveList.RemoveAt(i);
            connectionDeleteList.RemoveAt(i);
        }

        /// <summary>
        /// Add new printer form list button
        /// </summary>
        private void button_add_Click(object sender, EventArgs e)
        {
            // Adds a row with default values: active, baud 9600, TCP port 1001.
            AddNewPrinter(); 
        }

        /// <summary>
        /// Add Printer to the list with some loaded connection from database
        /// </summary>
        private void AddNewPrinter(ConnectionDefinition connection)
        {
            // Builds a default row first, then overwrites the last row's controls with the stored
            // values.
            AddNewPrinter();
            connectionIdList[connectionIdList.Count - 1].Text = connection.Name;
            // Selecting the stored type by its enum name fires combobox_connectionTypeChanged,
            // which embeds the controls matching that type.
            connectionTypeList[connectionTypeList.Count - 1].SelectedIndex = connectionTypeList[connectionTypeList.Count - 1].FindStringExact(Enum.GetName(typeof(ConnectionDefinition.PrinterConnectionType),connection.ConnectionType));
            connectionSerialsList[connectionSerialsList.Count - 1].SelectedText = connection.SerialPort;
            // The port combo box keeps the default DropDown style. Setting Text therefore shows
            // the stored port even if it is not among the ports the system currently reports.
            connectionSerialsList[connectionSerialsList.Count - 1].Text = connection.SerialPort;
            connectionBaudrateList[connectionBaudrateList.Count - 1].SelectedItem = connection.BaudRate;
            connectionIpList[connectionIpList.Count - 1].Text = connection.IpForXml;
            // NumericUpDown throws ArgumentOutOfRangeException if the stored port lies outside the
            // 1 to 65535 range set by AddNewPrinter.
            connectionTcpPortList[connectionTcpPortList.Count - 1].Value = connection.TcpPort;
            connectionActiveList[connectionActiveList.Count - 1].Checked = connection.Active;

        }
        /// <summary>
        /// Add new printer to the list
        /// </summary>
        private void AddNewPrinter()
        {
            // The item and all eight controls are added together. Every list grows by one, and the
            // new row's index is Count - 1 in each.
            listViewPrinters.Items.Add(new ListViewItem());
            connectionIdList.Add(new TextBox());
            connectionTypeList.Add(new ComboBox());
            connectionIpList.Add(new TextBox());
            connectionSerialsList.Add(new ComboBox());
            connectionBaudrateList.Add(new ComboBox());
            connectionTcpPortList.Add(new NumericUpDown());
            connectionActiveList.Add(new CheckBox());
            connectionDeleteList.Add(new Button());

            connectionTypeList[connectionTypeList.Count - 1].DropDownStyle = ComboBoxStyle.DropDownList;
            // Attached before DataSource is assigned, so that assignment already runs the handler
            // for this row.
            connectionTypeList[connectionTypeList.Count - 1].SelectedIndexChanged += combobox_connectionTypeChanged;
            // Only ports present when the row is created are offered; others can still be typed.
            foreach (var portName in System.IO.Ports.SerialPort.GetPortNames())
                connectionSerialsList[connectionSerialsList.Count - 1].Items.Add(portName);
            listViewPrinters.AddEmbeddedControl(connectionTypeList[connectionTypeList.Count - 1], 1, listViewPrinters.Items.Count - 1);
            connectionTypeList[connectionTypeList.Count - 1].DataSource = Enum.GetNames(typeof(ConnectionDefinition.PrinterConnectionType));

            listViewPrinters.AddEmbeddedControl(connectionIdList[connectionIdList.Count - 1], 0, listViewPrinters.Items.Count - 1);
            
            connectionBaudrateList[connectionBaudrateList.Count - 1].DropDownStyle = ComboBoxStyle.DropDownList;
            // Baud rates are stored as boxed ints. OK reads the selected one back through ToString
            // and Int32.Parse.
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(9600);
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(19200);
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(28800);
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(38400);
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(57600);
            connectionBaudrateList[connectionBaudrateList.Count - 1].Items.Add(115200);
            connectionBaudrateList[connectionBaudrateList.Count - 1].SelectedItem = 9600;

            // The range is widened before Value is set. 1001 exceeds the default maximum of 100,
            // and the setter would throw.
            connectionTcpPortList[connectionTcpPortList.Count - 1].Maximum = 65535;
            connectionTcpPortList[connectionTcpPortList.Count - 1].Minimum = 1;
            connectionTcpPortList[connectionTcpPortList.Count - 1].Value = 1001;
            
            listViewPrinters.AddEmbeddedControl(connectionActiveList[connectionActiveList.Count - 1], 4, listViewPrinters.Items.Count - 1);
            connectionActiveList[connectionActiveList.Count - 1].Checked = true;
            
            listViewPrinters.AddEmbeddedControl(connectionDeleteList[connectionDeleteList.Count - 1], 5, listViewPrinters.Items.Count - 1);
            connectionDeleteList[connectionDeleteList.Count - 1].Text = "X";
            connectionDeleteList[connectionDeleteList.Count - 1].Click += button_connectionDeleteClicked;

            // Setting the data source selects SERIAL_USB, whose handler has placed these already.
            if (connectionSerialsList[connectionSerialsList.Count - 1].Parent != listViewPrinters)
            {
                // Embeds the serial pair here when the handler has not, so a new row never has
                // empty columns 2 and 3.
                listViewPrinters.AddEmbeddedControl(connectionSerialsList[connectionSerialsList.Count - 1],2,listViewPrinters.Items.Count - 1);
                listViewPrinters.AddEmbeddedControl(connectionBaudrateList[connectionSerialsList.Count - 1], 3, listViewPrinters.Items.Count - 1); 
            }
        }
        /// <summary>
        /// Save printers lits if all connections are correct, hide form).
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Nothing is saved if any row fails; CheckFields has already shown the message.
            if (!CheckFields())
                return;
            
            var p = new Printers(Connections);
            // All connections are cleared and the rows re-added in display order, so a row deleted
            // in the form is not re-added.
            p.ClearConnections();
            for (var i = 0; i < listViewPrinters.Items.Count; i++)
            {
                // SERIAL_USB rows save port name and baud rate. Other rows save the IP and TCP
                // port; CheckFields has already confirmed the IP parses for TCP_IP rows.
                if ((ConnectionDefinition.PrinterConnectionType)Enum.Parse(typeof(ConnectionDefinition.PrinterConnectionType), connectionTypeList[i].Text) == ConnectionDefinition.PrinterConnectionType.SERIAL_USB)
                    p.AddConnection(new ConnectionDefinition(
                        connectionSerialsList[i].Text,
                        Int32.Parse(connectionBaudrateList[i].SelectedItem.ToString()),
                        connectionIdList[i].Text,
                        connectionActiveList[i].Checked,
                        false
                        ));
                else
                    p.AddConnection(new ConnectionDefinition(
                        IPAddress.Parse(connectionIpList[i].Text),
                        Convert.ToInt32(connectionTcpPortList[i].Value),
                        connectionIdList[i].Text,
                        connectionActiveList[i].Checked,
                        false
                        ));
            }
            p.UpdateInfo();
            // On a form shown with ShowDialog, setting DialogResult closes it and returns OK to
            // the caller.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Cancel all changing and hide
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Returns Cancel without calling Printers, so no connection is cleared or added.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Load priter list from database
        /// </summary>
        private void LoadPrinterDefinitions()
        {
            var p = new Printers(Connections);
            // Items and every list are cleared together so they stay aligned before rows are
            // rebuilt.
            listViewPrinters.Items.Clear();

            connectionIdList.Clear();
            connectionTypeList.Clear();
            connectionIpList.Clear();
            connectionSerialsList.Clear();
            connectionBaudrateList.Clear();
            connectionTcpPortList.Clear();
            connectionActiveList.Clear();
            connectionDeleteList.Clear();
            // One row per stored connection, in the order the dictionary's Values enumerate.
            foreach (var c in p.GetConnections().Values)
                AddNewPrinter(c);
        }

        /// <summary>
        /// Check if settings are valid.
        /// </summary>
        private bool CheckFields()
        {
            string[] names = new string[connectionIdList.Count];
            
            for(int i = 0;i<connectionIdList.Count;i++)
            {
                names[i] = connectionIdList[i].Text;
            }
            // Example: ids "A", "A", "B" give 2 distinct names for 3 rows, so saving stops. Two
            // empty ids also stop here, with this message rather than the empty-id one.
            if( names.Distinct().Count()!= connectionIdList.Count )
            {
                MessageBox.Show("Id have to be distinct");
                return false;
            }

            for (var i = 0; i < connectionTypeList.Count; i++)
            {
                // Parses each row's type text. Only TCP_IP rows get the address check; every other
                // row gets the serial port check.
                if ((ConnectionDefinition.PrinterConnectionType)Enum.Parse(typeof(ConnectionDefinition.PrinterConnectionType), connectionTypeList[i].Text) == ConnectionDefinition.PrinterConnectionType.TCP_IP)
                {
                    try
                    {
                        // IPAddress.Parse throws on text that is not an address, such as an empty
                        // box, which lands in the catch below.
                        IPAddress.Parse(connectionIpList[i].Text);
                    }
                    catch
                    {
                        MessageBox.Show("Wrong IP in printer: " + connectionIdList[i].Text);
                        return false;
                    }
                }
                else
                {
                    // Accepts "COM" plus one or two more characters. "COM3" and "COM12" pass,
                    // while "COM" (length 3) and "COM100" (length 6) fail; the characters after
                    // "COM" are not checked to be digits.
                    if (!connectionSerialsList[i].Text.StartsWith("COM") || connectionSerialsList[i].Text.Length < 4 || connectionSerialsList[i].Text.Length > 5)
                    {
                        MessageBox.Show("Wrong serial port name: " + connectionSerialsList[i].Text);
                        return false;
                    }
                }
            }
            for (var i = 0; i < connectionIdList.Count; i++)
            {
                // Runs after the per-type checks, so a single empty id is reported only once every
                // row's address or port passes.
                if (connectionIdList[i].Text == "")
                {
                    MessageBox.Show("Complete all Id fields");
                    return false;
                }
            }

            // Reached only when distinct ids, per-type values and non-empty ids all pass.
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a borderless 704x368 form with no control box or taskbar entry. It places Add
        /// at the left and OK and Cancel at the right of a strip at y 333, and wires mouse events
        /// to the drag handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_cancel = new Button();
            this.button_ok = new Button();
            this.button_add = new Button();
            this.SuspendLayout();
            // 
            // button_cancel
            // 
            this.button_cancel.Location = new Point(617, 333);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new Size(75, 23);
            this.button_cancel.TabIndex = 0;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // button_ok
            // 
            this.button_ok.Location = new Point(536, 333);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new Size(75, 23);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new EventHandler(this.buttonOK_Click);
            // 
            // button_add
            // 
            this.button_add.Location = new Point(12, 333);
            this.button_add.Name = "button_add";
            this.button_add.Size = new Size(28, 23);
            this.button_add.TabIndex = 2;
            this.button_add.Text = "+";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new EventHandler(this.button_add_Click);
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(704, 368);
            this.ControlBox = false;
            this.Controls.Add(this.button_add);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_cancel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Form2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Printers";
            this.MouseDown += new MouseEventHandler(this.Form2_MouseDown);
            this.MouseMove += new MouseEventHandler(this.Form2_MouseMove);
            this.MouseUp += new MouseEventHandler(this.Form2_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
