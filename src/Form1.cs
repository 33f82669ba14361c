/*
 * Finds serial modems through WMI, lets the user tick one in a grid, and turns the ticked rows
 * into a small XML settings document that can be tested or saved beside the executable. Sending
 * reads that saved file back, opens a GSMModemDevice, sends the message in PDU format to every
 * listed number or only the selected ones, then always closes the device. The single myModem field
 * is shared by all handlers, and every path that creates one first disconnects and disposes the
 * previous instance. The intended order is Discover, tick a row, Save, then switch to the send
 * panel through the File menu.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Management;
using System.Xml;
using BeldaLor.Infrastructure.DeviceHandler;
using BeldaLor.Infrastructure.SMSEncoderDecoder;

namespace GSMModemTest
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btn_initiate_modem;
		private System.Windows.Forms.CheckBox chkbx_autodelete;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_portname;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_databits;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tb_cellnumber;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tb_portnumber;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tb_message;
		private System.Windows.Forms.Button tb_send;
		private System.Windows.Forms.Button btn_Read;
		private System.Windows.Forms.Button btn_disconnect;
		private System.Windows.Forms.DataGridView dataGridDevices;
		private System.Windows.Forms.DataGridViewCheckBoxColumn chkbox;
		private System.Windows.Forms.Button btn_discover;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem configureModemToolStripMenuItem;
        private ToolStripMenuItem sendMessageToolStripMenuItem;
        private Panel panel1;
        private Button btnSave;
        private Button btnTest;
        private Panel panel2;
        private ListBox lbCellList;
        private Button btnAddtoList;
        private Button tbSendSelected;
        private Button btnClearCellNum;
        private Button btnRemovefromList;
        private ToolStripMenuItem exitToolStripMenuItem;

		/// <summary>
		/// Current device connection, or null. Each send click opens its own connection and its
		/// finally block disposes it again, so outside a click this is normally null.
		/// </summary>
		private GSMModemDevice myModem;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released, and only on an explicit Dispose call
			// (disposing true), not from the finalizer path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btn_initiate_modem = new System.Windows.Forms.Button();
            this.chkbx_autodelete = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_portname = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_databits = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_cellnumber = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_portnumber = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_message = new System.Windows.Forms.TextBox();
            this.tb_send = new System.Windows.Forms.Button();
            this.btn_Read = new System.Windows.Forms.Button();
            this.btn_disconnect = new System.Windows.Forms.Button();
            this.dataGridDevices = new System.Windows.Forms.DataGridView();
            this.chkbox = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btn_discover = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configureModemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnRemovefromList = new System.Windows.Forms.Button();
            this.btnClearCellNum = new System.Windows.Forms.Button();
            this.tbSendSelected = new System.Windows.Forms.Button();
            this.lbCellList = new System.Windows.Forms.ListBox();
            this.btnAddtoList = new System.Windows.Forms.Button();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDevices)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_initiate_modem
            // 
            this.btn_initiate_modem.Enabled = false;
            this.btn_initiate_modem.Location = new System.Drawing.Point(656, 420);
            this.btn_initiate_modem.Name = "btn_initiate_modem";
            this.btn_initiate_modem.Size = new System.Drawing.Size(112, 23);
            this.btn_initiate_modem.TabIndex = 0;
            this.btn_initiate_modem.Text = "Initiate Modem";
            this.btn_initiate_modem.UseVisualStyleBackColor = true;
            this.btn_initiate_modem.Visible = false;
            this.btn_initiate_modem.Click += new System.EventHandler(this.btn_initiate_modem_Click);
            // 
            // chkbx_autodelete
            // 
            this.chkbx_autodelete.AutoSize = true;
            this.chkbx_autodelete.Location = new System.Drawing.Point(243, 100);
            this.chkbx_autodelete.Name = "chkbx_autodelete";
            this.chkbx_autodelete.Size = new System.Drawing.Size(160, 17);
            this.chkbx_autodelete.TabIndex = 1;
            this.chkbx_autodelete.Text = "Auto delete read messages?";
            this.chkbx_autodelete.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Enabled = false;
            this.label1.Location = new System.Drawing.Point(203, 425);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "COM Port Name:";
            this.label1.Visible = false;
            // 
            // tb_portname
            // 
            this.tb_portname.Enabled = false;
            this.tb_portname.Location = new System.Drawing.Point(296, 422);
            this.tb_portname.Name = "tb_portname";
            this.tb_portname.Size = new System.Drawing.Size(100, 20);
            this.tb_portname.TabIndex = 3;
            this.tb_portname.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(410, 425);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Data Bits:";
            this.label2.Visible = false;
            // 
            // tb_databits
            // 
            this.tb_databits.Enabled = false;
            this.tb_databits.Location = new System.Drawing.Point(477, 422);
            this.tb_databits.Name = "tb_databits";
            this.tb_databits.Size = new System.Drawing.Size(100, 20);
            this.tb_databits.TabIndex = 5;
            this.tb_databits.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(328, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Enter Cell Number:";
            // 
            // tb_cellnumber
            // 
            this.tb_cellnumber.Location = new System.Drawing.Point(323, 45);
            this.tb_cellnumber.Name = "tb_cellnumber";
            this.tb_cellnumber.Size = new System.Drawing.Size(100, 20);
            this.tb_cellnumber.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(104, 457);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Device Port Number:";
            this.label4.Visible = false;
            // 
            // tb_portnumber
            // 
            this.tb_portnumber.Enabled = false;
            this.tb_portnumber.Location = new System.Drawing.Point(216, 457);
            this.tb_portnumber.Name = "tb_portnumber";
            this.tb_portnumber.Size = new System.Drawing.Size(207, 20);
            this.tb_portnumber.TabIndex = 9;
            this.tb_portnumber.Text = "Enter \'0\' if there is no port on the device";
            this.tb_portnumber.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(81, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Enter Message:";
            // 
            // tb_message
            // 
            this.tb_message.Location = new System.Drawing.Point(93, 28);
            this.tb_message.Multiline = true;
            this.tb_message.Name = "tb_message";
            this.tb_message.Size = new System.Drawing.Size(211, 82);
            this.tb_message.TabIndex = 0;
            // 
            // tb_send
            // 
            this.tb_send.Location = new System.Drawing.Point(233, 123);
            this.tb_send.Name = "tb_send";
            this.tb_send.Size = new System.Drawing.Size(75, 23);
            this.tb_send.TabIndex = 4;
            this.tb_send.Text = "Send to &All";
            this.tb_send.UseVisualStyleBackColor = true;
            this.tb_send.Click += new System.EventHandler(this.tb_send_Click);
            // 
            // btn_Read
            // 
            this.btn_Read.Enabled = false;
            this.btn_Read.Location = new System.Drawing.Point(107, 428);
            this.btn_Read.Name = "btn_Read";
            this.btn_Read.Size = new System.Drawing.Size(75, 23);
            this.btn_Read.TabIndex = 13;
            this.btn_Read.TabStop = false;
            this.btn_Read.Text = "Read";
            this.btn_Read.UseVisualStyleBackColor = true;
            this.btn_Read.Visible = false;
            this.btn_Read.Click += new System.EventHandler(this.btn_Read_Click);
            // 
            // btn_disconnect
            // 
            this.btn_disconnect.Enabled = false;
            this.btn_disconnect.Location = new System.Drawing.Point(656, 447);
            this.btn_disconnect.Name = "btn_disconnect";
            this.btn_disconnect.Size = new System.Drawing.Size(75, 23);
            this.btn_disconnect.TabIndex = 14;
            this.btn_disconnect.Text = "Disconnect Device";
            this.btn_disconnect.UseVisualStyleBackColor = true;
            this.btn_disconnect.Visible = false;
            this.btn_disconnect.Click += new System.EventHandler(this.btn_disconnect_Click);
            // 
            // dataGridDevices
            // 
            this.dataGridDevices.AllowUserToAddRows = false;
            this.dataGridDevices.AllowUserToDeleteRows = false;
            this.dataGridDevices.AllowUserToResizeRows = false;
            this.dataGridDevices.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.dataGridDevices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dataGridDevices.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridDevices.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridDevices.ColumnHeadersHeight = 18;
            this.dataGridDevices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.chkbox});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridDevices.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridDevices.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridDevices.Location = new System.Drawing.Point(9, 4);
            this.dataGridDevices.MultiSelect = false;
            this.dataGridDevices.Name = "dataGridDevices";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridDevices.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridDevices.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridDevices.RowTemplate.Height = 18;
            this.dataGridDevices.RowTemplate.ReadOnly = true;
            this.dataGridDevices.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridDevices.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridDevices.Size = new System.Drawing.Size(632, 81);
            this.dataGridDevices.TabIndex = 0;
            this.dataGridDevices.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridDevices_CellContentClick);
            // 
            // chkbox
            // 
            this.chkbox.FalseValue = "false";
            this.chkbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkbox.HeaderText = "";
            this.chkbox.Name = "chkbox";
            this.chkbox.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.chkbox.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.chkbox.TrueValue = "true";
            this.chkbox.Width = 19;
            // 
            // btn_discover
            // 
            this.btn_discover.Location = new System.Drawing.Point(165, 142);
            this.btn_discover.Name = "btn_discover";
            this.btn_discover.Size = new System.Drawing.Size(102, 23);
            this.btn_discover.TabIndex = 2;
            this.btn_discover.Text = "Discover Devices";
            this.btn_discover.UseVisualStyleBackColor = true;
            this.btn_discover.Click += new System.EventHandler(this.btn_discover_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(892, 24);
            this.menuStrip1.TabIndex = 17;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configureModemToolStripMenuItem,
            this.sendMessageToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // configureModemToolStripMenuItem
            // 
            this.configureModemToolStripMenuItem.Name = "configureModemToolStripMenuItem";
            this.configureModemToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.configureModemToolStripMenuItem.Text = "Configure &Modem";
            this.configureModemToolStripMenuItem.Click += new System.EventHandler(this.configureModemToolStripMenuItem_Click);
            // 
            // sendMessageToolStripMenuItem
            // 
            this.sendMessageToolStripMenuItem.Name = "sendMessageToolStripMenuItem";
            this.sendMessageToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.sendMessageToolStripMenuItem.Text = "&Send Message";
            this.sendMessageToolStripMenuItem.Click += new System.EventHandler(this.sendMessageToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.btnTest);
            this.panel1.Controls.Add(this.dataGridDevices);
            this.panel1.Controls.Add(this.btn_discover);
            this.panel1.Controls.Add(this.chkbx_autodelete);
            this.panel1.Location = new System.Drawing.Point(83, 40);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(648, 176);
            this.panel1.TabIndex = 18;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(380, 142);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(101, 23);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "&Save Selected";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(273, 142);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(101, 23);
            this.btnTest.TabIndex = 3;
            this.btnTest.Text = "&Test Selected";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnRemovefromList);
            this.panel2.Controls.Add(this.btnClearCellNum);
            this.panel2.Controls.Add(this.tbSendSelected);
            this.panel2.Controls.Add(this.lbCellList);
            this.panel2.Controls.Add(this.btnAddtoList);
            this.panel2.Controls.Add(this.tb_cellnumber);
            this.panel2.Controls.Add(this.tb_send);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.tb_message);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Enabled = false;
            this.panel2.Location = new System.Drawing.Point(83, 228);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(648, 176);
            this.panel2.TabIndex = 19;
            this.panel2.Visible = false;
            // 
            // btnRemovefromList
            // 
            this.btnRemovefromList.Location = new System.Drawing.Point(434, 71);
            this.btnRemovefromList.Name = "btnRemovefromList";
            this.btnRemovefromList.Size = new System.Drawing.Size(29, 23);
            this.btnRemovefromList.TabIndex = 17;
            this.btnRemovefromList.Text = "<<";
            this.btnRemovefromList.UseVisualStyleBackColor = true;
            this.btnRemovefromList.Click += new System.EventHandler(this.btnRemovefromList_Click);
            // 
            // btnClearCellNum
            // 
            this.btnClearCellNum.Location = new System.Drawing.Point(310, 71);
            this.btnClearCellNum.Name = "btnClearCellNum";
            this.btnClearCellNum.Size = new System.Drawing.Size(118, 23);
            this.btnClearCellNum.TabIndex = 16;
            this.btnClearCellNum.Text = "&Clear All Cell Numbers";
            this.btnClearCellNum.UseVisualStyleBackColor = true;
            this.btnClearCellNum.Click += new System.EventHandler(this.btnClearCellNum_Click);
            // 
            // tbSendSelected
            // 
            this.tbSendSelected.Location = new System.Drawing.Point(314, 123);
            this.tbSendSelected.Name = "tbSendSelected";
            this.tbSendSelected.Size = new System.Drawing.Size(100, 23);
            this.tbSendSelected.TabIndex = 15;
            this.tbSendSelected.Text = "Send to &Selected";
            this.tbSendSelected.UseVisualStyleBackColor = true;
            this.tbSendSelected.Click += new System.EventHandler(this.tbSendSelected_Click);
            // 
            // lbCellList
            // 
            this.lbCellList.FormattingEnabled = true;
            this.lbCellList.Location = new System.Drawing.Point(469, 28);
            this.lbCellList.Name = "lbCellList";
            this.lbCellList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lbCellList.Size = new System.Drawing.Size(153, 82);
            this.lbCellList.TabIndex = 3;
            // 
            // btnAddtoList
            // 
            this.btnAddtoList.Location = new System.Drawing.Point(434, 42);
            this.btnAddtoList.Name = "btnAddtoList";
            this.btnAddtoList.Size = new System.Drawing.Size(29, 23);
            this.btnAddtoList.TabIndex = 2;
            this.btnAddtoList.Text = ">>";
            this.btnAddtoList.UseVisualStyleBackColor = true;
            this.btnAddtoList.Click += new System.EventHandler(this.btnAddtoList_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 225);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.btn_disconnect);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_Read);
            this.Controls.Add(this.tb_portname);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_portnumber);
            this.Controls.Add(this.tb_databits);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btn_initiate_modem);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "BeldaLor - Send SMS v1.0";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDevices)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Connects using the hidden port name and data bits text boxes. Convert.ToInt32 throws
		/// FormatException on an empty or non-numeric data bits value, and nothing here catches it.
		/// </summary>
		private void btn_initiate_modem_Click(object sender, System.EventArgs e)
		{
			if(myModem != null)
			{
				if(myModem.IsConnected())
				{
					myModem.DisconnectDevice();
				}
				myModem.Dispose();
				myModem = null;
			}

			// The code checks IsConnected straight after construction, so the constructor itself
			// is what attempts the connection.
			myModem = new GSMModemDevice(chkbx_autodelete.Checked, tb_portname.Text.Trim(),Convert.ToInt32(tb_databits.Text.Trim()),MessageStoreMemory.ModemStorage);
			if(myModem !=null)
			{
				if(!myModem.IsConnected())
					MessageBox.Show("Can not connect to device");
				else
					MessageBox.Show("Connected to device");
			}
			else
				MessageBox.Show("Cannot instantiate the device object and hence cannot connect to device");

	

		}

		/// <summary>
		/// Reads every stored message and pops up only those whose number contains the fixed digit
		/// string below.
		/// </summary>
		private void btn_Read_Click(object sender, System.EventArgs e)
		{
			ArrayList messages=null;
			if(myModem.IsConnected())
			{
				
				messages = myModem.ReadMessagesFromDevice(MessageReadOption.ReadAll);
				foreach(SMS sms in messages)
				{
					if(sms.Destination_Number_Or_Source_Number.Contains("5550100200"))
					{
						MessageBox.Show(sms.Message, "Received Message");
					}
				}

			}
			else
			{
				MessageBox.Show("Connect modem first");
			}
		}

		/// <summary>
		/// Same teardown order as elsewhere: disconnect only if connected, then dispose, then clear
		/// the field so later handlers see no device.
		/// </summary>
		private void btn_disconnect_Click(object sender, System.EventArgs e)
		{
			if(myModem !=null)
			{
				if(myModem.IsConnected())
				{
					myModem.DisconnectDevice();
				}
				myModem.Dispose();
				myModem = null;
			}
		}

		/// <summary>
		/// The table's column names become the grid's column names when bound, which is what lets
		/// GetDeviceConfigurationXML look up cells by "Name", "Port" and "Baud Rate".
		/// </summary>
		private void btn_discover_Click(object sender, System.EventArgs e)
		{
			DataTable myTable = new DataTable();

			myTable.TableName = "TABModemDevices";
			DataColumn dtColumn = new DataColumn("Name",Type.GetType("System.String"));
			myTable.Columns.Add(dtColumn);
			dtColumn = new DataColumn("Model",Type.GetType("System.String"));
			myTable.Columns.Add(dtColumn);
			dtColumn = new DataColumn("Port",Type.GetType("System.String"));
			myTable.Columns.Add(dtColumn);			
			dtColumn = new DataColumn("Baud Rate",Type.GetType("System.Int32"));
			myTable.Columns.Add(dtColumn);



			// The default searcher scope is root\cimv2, and querying the CIM base class also
			// returns instances of derived modem classes.
			SelectQuery sQuery = new SelectQuery("CIM_PotsModem");
			ManagementObjectSearcher mgmtSearcher = new ManagementObjectSearcher(sQuery);
			DataRow drNew;
			foreach(ManagementObject mnObj in mgmtSearcher.Get())
			{
				// Convert.ToString turns a missing Status into an empty string, so such modems are
				// dropped along with any not reporting "OK".
				if(Convert.ToString(mnObj["Status"]).Equals("OK"))
				{
					drNew = myTable.NewRow();
					drNew["Name"] = Convert.ToString(mnObj["Name"]);
					drNew["Model"] = Convert.ToString(mnObj["Model"]);
					drNew["Port"] = Convert.ToString(mnObj["AttachedTo"]);
					// Convert.ToInt32 turns a missing property into 0 rather than throwing.
					drNew["Baud Rate"] = Convert.ToInt32( mnObj["MaxBaudRateToSerialPort"]);	
					myTable.Rows.Add(drNew);
				}
			}

			// The designer checkbox column already exists, so bound columns are added after it and
			// the checkbox stays at index 0.
			dataGridDevices.DataSource=myTable.DefaultView;
		}

		/// <summary>
		/// Connects to the ticked device and closes again at once (bIsTest true). With nothing
		/// ticked the user sees the select prompt from GetDeviceConfigurationXML and then "No
		/// devices selected".
		/// </summary>
		private void btnTest_Click(object sender, System.EventArgs e)
		{
			string name = String.Empty;
			string model = String.Empty;
			string port = String.Empty;
			int baudrate =0;
			int databits =0;
			short stopbits =0;
			bool bAutoDelRead=false;

			// Both calls fill the same out variables. Name and model come from the grid, while
			// port, baud rate and data bits are overwritten by the values parsed back from the
			// XML, where data bits is always 8.
			string deviceXML = GetDeviceConfigurationXML(out name, out model, out port,out baudrate,out bAutoDelRead);
			if(ReadDeviceXML(deviceXML, out port, out baudrate, out databits, out stopbits, out bAutoDelRead))
			{
				this.InitializeModem(true, name, model, port, baudrate, databits, bAutoDelRead);
			}
			else
			{
				MessageBox.Show("No devices selected");
				return;
			}
		}

		/// <summary>
		/// Saves the XML only if a test connection succeeds. For an executable at C:\app\App.exe
		/// the file is C:\app\App.exe.xml, the same path both send handlers read.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			string name = String.Empty;
			string model = String.Empty;
			string port = String.Empty;
			int baudrate =0;
			bool bAutoDelRead=false;

			string fileName = String.Empty;
			string fileNameFullPath = String.Empty;

			int databits =0;
			short stopbits =0;

			string deviceXML = GetDeviceConfigurationXML(out name, out model, out port,out baudrate,out bAutoDelRead);
			if(ReadDeviceXML(deviceXML, out port, out baudrate, out databits, out stopbits, out bAutoDelRead))
			{
				if(this.InitializeModem(true, name, model, port, baudrate, databits, bAutoDelRead))
				{
					fileName = Assembly.GetExecutingAssembly().Location;
					fileNameFullPath = fileName+".xml";
					// The false argument overwrites any earlier file, and every ticked device is
					// written, not just the one tested.
					StreamWriter sw = new StreamWriter(fileNameFullPath,false);
					sw.Write(deviceXML);
					sw.Close();
				}
			}
		}

        /// <summary>
        /// The grid is edit-programmatically, so clicks never toggle the checkbox by themselves;
        /// this handler flips column 0 of the clicked row whichever cell was clicked. A header
        /// click has RowIndex -1, the indexer throws, and the empty catch absorbs it.
        /// </summary>
        private void dataGridDevices_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                int rowIndex = e.RowIndex;
                DataGridViewCheckBoxCell chkBoxCell = (DataGridViewCheckBoxCell)(dataGridDevices[0, rowIndex]);
                // A never-touched cell has a null Value, which is treated as unticked, so the
                // first click ticks it.
                if (chkBoxCell.Value != null)
                {
                    if ((bool)(chkBoxCell.Value) == true)
                    {
                        chkBoxCell.Value = false;
                    }
                    else
                    {
                        chkBoxCell.Value = true;
                    }
                }
                else
                {
                    chkBoxCell.Value = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the text box content as typed; empty text and repeats are added too, and a repeated
        /// number is sent to once per entry.
        /// </summary>
        private void btnAddtoList_Click(object sender, EventArgs e)
        {
            lbCellList.Items.Add(tb_cellnumber.Text);
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, so the removal is skipped.
        /// </summary>
        private void btnRemovefromList_Click(object sender, EventArgs e)
        {
            if(lbCellList.SelectedIndex >= 0)
            {
                int[] selectedIndices = new int[lbCellList.SelectedIndices.Count];
                // Indices are copied first because removing items changes the live SelectedIndices
                // collection.
                lbCellList.SelectedIndices.CopyTo(selectedIndices, 0);
                // Removes from the highest index down. With 1 and 3 selected, 3 goes first and 1
                // still points at the right item; removing 1 first would move the old item 3 to
                // index 2.
                for (int i = selectedIndices.Length - 1; i >= 0; i--)
                    lbCellList.Items.RemoveAt(selectedIndices[i]);
            }
        }

        private void btnClearCellNum_Click(object sender, EventArgs e)
        {
            if (lbCellList.Items.Count > 0)
            {
                lbCellList.Items.Clear();
            }
        }

		/// <summary>
		/// Sends to every number in the list, whether or not it is selected. Only port, data bits
		/// and the auto-delete flag from the saved file reach InitializeModem's constructor call.
		/// </summary>
		private void tb_send_Click(object sender, System.EventArgs e)
		{
			string name = string.Empty;
			string model = string.Empty;
			string port = string.Empty;
			int baudrate =0;
			bool bAutoDelRead=false;
			string filename = string.Empty;
			string fileNameFullPath = string.Empty;
			string strFileContent = null;
			string strCellNumber=string.Empty;

			int databits =0;
			short stopbits =0;

            try
            {
                try
                {
                    filename = Assembly.GetExecutingAssembly().Location;
                    fileNameFullPath = filename + ".xml";

                    // The finally block still runs after this early return; with myModem already
                    // null it does nothing.
                    if (!File.Exists(fileNameFullPath))
                    {
                        MessageBox.Show("Please select and save device before trying to send message", "Message Send", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }


                    StreamReader sr = new StreamReader(fileNameFullPath);
                    strFileContent = sr.ReadToEnd();

                    sr.Close();
                    sr = null;

                    strCellNumber = string.Empty;
                    if (ReadDeviceXML(strFileContent, out port, out baudrate, out databits, out stopbits, out bAutoDelRead))
                    {
                        // bIsTest false leaves the new connection open in myModem for the loop
                        // below.
                        if (InitializeModem(false, name, model, port, baudrate, databits, bAutoDelRead))
                        {

                            if (myModem.IsConnected())
                            {
                                int SMSOutBoxStoreID = 0;
                                for (int i = 0; i < lbCellList.Items.Count; i++)
                                {
                                    strCellNumber = lbCellList.Items[i].ToString();

                                    // Each number has its own try, so one failed send is reported
                                    // and the loop continues with the next number.
                                    try
                                    {
                                        myModem.SendSMSInPDUFormat(tb_message.Text.Trim(), SendSMSOptions.DoNotSaveSentMessages, strCellNumber, 0, out SMSOutBoxStoreID);

                                        // A store ID above zero is what the code takes as a
                                        // successful send; SMSOutBoxStoreID is reset only by the
                                        // call's out parameter.
                                        if (SMSOutBoxStoreID > 0)
                                        {
                                            MessageBox.Show("Message sent to cell number - " + strCellNumber, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                        else
                                        {
                                            MessageBox.Show("Message was not sent to cell number - " + strCellNumber, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Problem while sending message - " + ex.Message, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    }

                                }

                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error in send to all - " + ex.Message);
                }
            }
			finally
			{
				//Try to disconnect
				if(myModem != null)
				{
					if(myModem.IsConnected())
					{
						myModem.DisconnectDevice();
					}
					myModem.Dispose();
					myModem = null;
				}
			}



		}

		/// <summary>
		/// Same flow as sending to all, but iterates SelectedItems. With nothing selected the loop
		/// does nothing, yet the device is still opened and then closed.
		/// </summary>
		private void tbSendSelected_Click(object sender, System.EventArgs e)
		{
			string name = string.Empty;
			string model = string.Empty;
			string port = string.Empty;
			int baudrate =0;
			bool bAutoDelRead=false;
			string filename = string.Empty;
			string fileNameFullPath = string.Empty;
			string strFileContent = null;
			string strCellNumber=string.Empty;

			int databits =0;
			short stopbits =0;

            try
            {
                try
                {
                    filename = Assembly.GetExecutingAssembly().Location;
                    fileNameFullPath = filename + ".xml";

                    if (!File.Exists(fileNameFullPath))
                    {
                        MessageBox.Show("Please select and save device before trying to send message", "Message Send", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }


                    StreamReader sr = new StreamReader(fileNameFullPath);
                    strFileContent = sr.ReadToEnd();

                    sr.Close();
                    sr = null;

                    strCellNumber = string.Empty;
                    if (ReadDeviceXML(strFileContent, out port, out baudrate, out databits, out stopbits, out bAutoDelRead))
                    {
                        if (InitializeModem(false, name, model, port, baudrate, databits, bAutoDelRead))
                        {

                            if (myModem.IsConnected())
                            {
                                int SMSOutBoxStoreID = 0;
                                for (int i = 0; i < lbCellList.SelectedItems.Count; i++)
                                {
                                    strCellNumber = lbCellList.SelectedItems[i].ToString();

                                    try
                                    {
                                        myModem.SendSMSInPDUFormat(tb_message.Text.Trim(), SendSMSOptions.DoNotSaveSentMessages, strCellNumber, 0, out SMSOutBoxStoreID);

                                        if (SMSOutBoxStoreID > 0)
                                        {
                                            MessageBox.Show("Message sent to cell number - " + strCellNumber, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                        else
                                        {
                                            MessageBox.Show("Message was not sent to cell number - " + strCellNumber, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show("Problem while sending message - " + ex.Message, "Send Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    }

                                }

                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error in send to all - " + ex.Message);
                }
            }
			finally
			{
				//Try to disconnect
				if(myModem != null)
				{
					if(myModem.IsConnected())
					{
						myModem.DisconnectDevice();
					}
					myModem.Dispose();
					myModem = null;
				}
			}



		}

        /// <summary>
        /// Shows the device panel and hides the send panel; only one panel is usable at a time.
        /// </summary>
        private void configureModemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            panel2.Enabled = false;
            panel2.Visible = false;
            panel1.Enabled = true;
            panel1.Visible = true;
        }

        /// <summary>
        /// The designer places the send panel at y 228, below the 225-pixel client area, so it is
        /// moved onto the device panel's spot (bottom at 40 + 176 = 216) to be visible.
        /// </summary>
        private void sendMessageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            panel1.Enabled = false;
            panel1.Visible = false;

            panel2.Location = panel1.Location;
            panel2.Enabled = true;
            panel2.Visible = true;
        }

		/// <summary>
		/// Builds a Devices element with one Device per ticked row. The out parameters keep the
		/// last ticked row, so with rows 0 and 2 ticked they hold row 2's values. With none ticked
		/// it returns an empty Devices element and prompts the user.
		/// </summary>
		private string GetDeviceConfigurationXML(out string name, out string model, out string port, out int baudrate, out bool bAutoDelRead)
		{
			name = string.Empty;
			model = string.Empty;
			port = string.Empty;
			baudrate = 0;
			bAutoDelRead = false;
			bool bIsDeviceSelected = false;
			int itotalNoOfRows = dataGridDevices.Rows.Count;

			StringBuilder sbDevice = new StringBuilder();

			sbDevice.Append("<Devices>");
			for(int i=0; i<itotalNoOfRows; i++)
			{
				DataGridViewCheckBoxCell chkBox = (DataGridViewCheckBoxCell)(dataGridDevices[0,i]);
				if(chkBox.Value != null)
				{
					if((bool)(chkBox.Value)==true)
					{
						name = dataGridDevices["Name",i].Value.ToString();
						model = dataGridDevices["Model", i].Value.ToString();						
						port = dataGridDevices["Port",i].Value.ToString();
						// The cell value goes through ToString before conversion; a null cell
						// would throw here.
						baudrate = Convert.ToInt32(dataGridDevices["Baud Rate",i].Value.ToString());
						bAutoDelRead=chkbx_autodelete.Checked;

						
						// The name is placed in a single-quoted attribute, so
						// SecurityElement.Escape converts quotes, ampersands and angle brackets
						// into entities.
						sbDevice.Append("<Device name='"+System.Security.SecurityElement.Escape(name)+"'>");
						sbDevice.Append("<setting name='portname'><value>"+port+"</value></setting>");
						sbDevice.Append("<setting name='baudrate'><value>"+baudrate.ToString()+"</value></setting>");
						sbDevice.Append("<setting name='databits'><value>8</value></setting>");
						sbDevice.Append("<setting name='stopbits'><value>1</value></setting>");
						sbDevice.Append("<setting name='storage'><value>0</value></setting>");
						// bool.ToString yields "True" or "False", which bool.Parse in
						// ReadDeviceXML accepts.
						sbDevice.Append("<setting name='autodeleteread'><value>"+chkbx_autodelete.Checked.ToString()+"</value></setting>");
						sbDevice.Append("</Device>");
						bIsDeviceSelected = true;

					}
				}
			}
			sbDevice.Append("</Devices>");
			if(!bIsDeviceSelected)
				MessageBox.Show("Please select at least one device from list");
			return sbDevice.ToString();
		}

		/// <summary>
		/// Returns true when at least one Device element parsed fully. Each Device overwrites the
		/// outputs, so the last one wins. A missing setting makes SelectSingleNode return null, the
		/// resulting exception is caught and false is returned, possibly with outputs left from an
		/// earlier Device.
		/// </summary>
		public bool ReadDeviceXML(string deviceXML, out string port, out int baudrate, out int databits, out short stopbits, out bool bAutoDelRead)
		{
			bool success = false;
			XmlDocument xdOfflineDataSettings=null;
			XmlNodeList nl =null;
			port = string.Empty;
			baudrate = 0; 
			databits = 0;
			stopbits = 0;
			bAutoDelRead=false;

			try
			{
				xdOfflineDataSettings= new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities referenced by
				// the text.
				xdOfflineDataSettings.XmlResolver = null;
				xdOfflineDataSettings.LoadXml(deviceXML);

				// The descendant search finds Device elements at any depth, not only directly
				// under Devices.
				nl = xdOfflineDataSettings.SelectNodes("//Device");
				if(nl.Count>0)
				{
					for(int i=0; i<nl.Count; i++)
					{
						baudrate = int.Parse(nl[i].SelectSingleNode("setting[@name  = 'baudrate']/value").InnerText);
						databits = int.Parse(nl[i].SelectSingleNode("setting[@name  = 'databits']/value").InnerText);
						port = nl[i].SelectSingleNode("setting[@name  = 'portname']/value").InnerText;
						bAutoDelRead = bool.Parse(nl[i].SelectSingleNode("setting[@name  = 'autodeleteread']/value").InnerText);
						stopbits = short.Parse(nl[i].SelectSingleNode("setting[@name  = 'stopbits']/value").InnerText);
						success=true;
					}
				}
			}
			catch(Exception)
			{
				success=false;
			}
			finally
			{
				if(xdOfflineDataSettings!=null)
					xdOfflineDataSettings=null;
				if(nl !=null)
					nl=null;
			}


			return success;
		}

		/// <summary>
		/// Builds a fresh device from port, data bits and the auto-delete flag, always using modem
		/// storage; name, model and baud rate are not used. In test mode a good connection is
		/// closed at once and myModem ends null. Otherwise the caller owns the open device and must
		/// dispose it.
		/// </summary>
		public bool InitializeModem(bool bIsTest, string name, string model, string port, int baudrate, int databits, bool bAutoDelRead)
		{
			bool success = false;


			try
			{
				if(myModem != null)
				{
					if(myModem.IsConnected())
					{
						myModem.DisconnectDevice();
					}
					myModem.Dispose();
					myModem = null;
				}

				myModem = new GSMModemDevice(bAutoDelRead, port, databits ,MessageStoreMemory.ModemStorage);
				if(myModem !=null)
				{
					// A failed connection returns false but leaves the unconnected device in
					// myModem for the caller's cleanup.
					if(!myModem.IsConnected())
						MessageBox.Show("Can not connect to device", "Initialize Device", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					else
					{
						if(bIsTest)
						{
							if(myModem != null)
							{
								if(myModem.IsConnected())
								{
									myModem.DisconnectDevice();
								}
								myModem.Dispose();
								myModem = null;
							}
							MessageBox.Show("Modem device connected", "Initialize Device", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

						}
						success = true;
					}
				}
				else
					MessageBox.Show("Cannot instantiate the device object and hence cannot connect to device", "Initialize Device", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			catch(Exception ex)
			{
				// Constructor or connect exceptions end here, and success stays false.
				MessageBox.Show("Can not connect to device - " + ex.Message);
			}

			return success;
		}

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the main form ends the message loop and disposes the form.
            this.Close();
        }
	}//end of class
}//end of namespace
