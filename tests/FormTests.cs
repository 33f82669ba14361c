/*
 * Drives Form1 through its controls and File menu as a user would, collecting the text of each
 * message box an action shows. The constructor points WMI_REPOSITORY at a temporary XML file
 * holding one modem whose Status is Error, starts a ModemStandIn, deletes any saved device file
 * and shows the form. Dispose closes the form, stops the modem and deletes both files. Tests that
 * send must first discover, tick and save the modem, because sending without a saved device is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GSMModemTest;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeldaLor.Tests
{
	/// <summary>
	/// The jobs of Form1, driven as a user would under Xvfb, with the modem stand-in registered in a WMI repository.
	/// </summary>
	public class FormTests : IDisposable
	{
		private readonly string savedDevice = typeof(Form1).Assembly.Location + ".xml";
		private readonly string repository = Path.GetTempFileName();
		private readonly ModemStandIn modem;
		/// <summary>
		/// This field initializer builds Form1 before the constructor body sets WMI_REPOSITORY, so
		/// only Show and later work see the variable.
		/// </summary>
		private readonly Form1 form = new Form1();

		public FormTests()
		{
			// Removes any device saved by an earlier test, so each test starts with none.
			File.Delete(savedDevice);
			File.WriteAllText(repository, "<Instances><CIM_PotsModem Name='Broken Modem' Model='X' AttachedTo='COM9' MaxBaudRateToSerialPort='9600' Status='Error' /></Instances>");
			// Set before the ModemStandIn starts, so the script it runs inherits the variable.
			Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);
			modem = new ModemStandIn();
			form.Show();
		}

		public void Dispose()
		{
			form.Close();
			modem.Dispose();
			File.Delete(repository);
			File.Delete(savedDevice);
		}

		private T Find<T>(string name) where T : Control
		{
			// Searches nested controls as well; a name that matches nothing throws
			// IndexOutOfRangeException.
			return (T)form.Controls.Find(name, true)[0];
		}

		private void Type(string name, string text)
		{
			Find<TextBox>(name).Text = text;
		}

		/// <summary>
		/// Clicks a button or a File menu item, and closes each message box it shows; returns their texts.
		/// </summary>
		private List<string> Click(string name)
		{
			List<string> shown = new List<string>();
			// A Windows Forms timer ticks on the UI thread, so it also runs inside the modal loop
			// of any message box the click opens, before PerformClick returns.
			Timer closer = new Timer();
			closer.Interval = 50;
			closer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					// A form counts as a message box when it has a private instance field named
					// msgbox_text; one box is closed per tick, so boxes shown one after another
					// are recorded in order.
					FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null)
					{
						shown.Add((string)text.GetValue(open));
						open.Close();
						break;
					}
				}
			};
			closer.Start();
			Control[] buttons = form.Controls.Find(name, true);
			// Menu items are not controls, so a name not found among the controls is looked up in
			// the File menu's drop-down.
			if (buttons.Length > 0)
				((Button)buttons[0]).PerformClick();
			else
				((ToolStripMenuItem)Find<MenuStrip>("menuStrip1").Items["fileToolStripMenuItem"]).DropDownItems[name].PerformClick();
			closer.Stop();
			return shown;
		}

		private DataGridView DiscoverAndTickModem()
		{
			Click("btn_discover");
			DataGridView grid = Find<DataGridView>("dataGridDevices");
			// Calls the grid's protected OnCellContentClick by reflection for the first cell of
			// the first row, raising CellContentClick as a click there would.
			typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, 0) });
			return grid;
		}

		private void AddCellNumbers(params string[] numbers)
		{
			foreach (string number in numbers)
			{
				Type("tb_cellnumber", number);
				Click("btnAddtoList");
			}
		}

		[Fact]
		public void StartsOnTheConfigureModemPanel()
		{
			Assert.Equal("BeldaLor - Send SMS v1.0", form.Text);
			Assert.True(Find<Panel>("panel1").Visible);
			Assert.False(Find<Panel>("panel2").Visible);
		}

		[Fact]
		public void FileMenuSwitchesPanelsAndExits()
		{
			Click("sendMessageToolStripMenuItem");
			Assert.True(Find<Panel>("panel2").Visible);
			Assert.False(Find<Panel>("panel1").Visible);
			Click("configureModemToolStripMenuItem");
			Assert.True(Find<Panel>("panel1").Visible);
			Assert.False(Find<Panel>("panel2").Visible);
			Click("exitToolStripMenuItem");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void DiscoversTheModemsWhoseStatusIsOK()
		{
			DataGridView grid = DiscoverAndTickModem();
			// The Error-status modem from the repository file is left out, leaving one row, whose
			// port is the ModemStandIn's.
			Assert.Equal(1, grid.Rows.Count);
			Assert.Equal("GSM Modem (stand-in)", grid["Name", 0].Value);
			Assert.Equal("GSM Modem", grid["Model", 0].Value);
			Assert.Equal(modem.Port, grid["Port", 0].Value);
			Assert.Equal(115200, grid["Baud Rate", 0].Value);
		}

		[Fact]
		public void TestsTheTickedModem()
		{
			DiscoverAndTickModem();
			Assert.Equal(new string[] { "Modem device connected" }, Click("btnTest"));
			// Disposing the modem deletes the folder holding its port, so the same button now
			// fails; the fixture's Dispose stops it again later.
			modem.Dispose();
			Assert.Equal(new string[] { "Can not connect to device" }, Click("btnTest"));
		}

		[Fact]
		public void TestWithNothingTickedSaysSo()
		{
			Click("btn_discover");
			// With no row ticked, two boxes appear, in this order.
			Assert.Equal(new string[] { "Please select at least one device from list", "No devices selected" }, Click("btnTest"));
		}

		[Fact]
		public void SavesTheTickedModem()
		{
			DiscoverAndTickModem();
			Assert.Equal(new string[] { "Modem device connected" }, Click("btnSave"));
			// The saved file must hold the port of the ticked modem.
			Assert.Contains("<setting name='portname'><value>" + modem.Port + "</value></setting>", File.ReadAllText(savedDevice));
		}

		[Fact]
		public void EditsTheListOfCellNumbers()
		{
			Click("sendMessageToolStripMenuItem");
			AddCellNumbers("+46708251358", "5550100200", "5550100300");
			ListBox list = Find<ListBox>("lbCellList");
			list.SelectedIndex = 1;
			Click("btnRemovefromList");
			// Removing index 1 takes out the middle number and keeps the rest in order.
			Assert.Equal(new object[] { "+46708251358", "5550100300" }, list.Items.Cast<object>());
			Click("btnClearCellNum");
			Assert.Empty(list.Items);
		}

		[Fact]
		public void SendsToAllNumbers()
		{
			DiscoverAndTickModem();
			Click("btnSave");
			Click("sendMessageToolStripMenuItem");
			AddCellNumbers("+46708251358", "5550100200");
			Type("tb_message", "hellohello");
			Assert.Equal(new string[] { "Message sent to cell number - +46708251358", "Message sent to cell number - 5550100200" }, Click("tb_send"));
			Assert.Equal(new string[] {
				"0011000B916407281553F80000AA0AE8329BFD4697D9EC37",
				"0011000A8155050120000000AA0AE8329BFD4697D9EC37" }, modem.Sent());
		}

		[Fact]
		public void SendWithNoSavedDeviceSaysSo()
		{
			Click("sendMessageToolStripMenuItem");
			AddCellNumbers("5550100200");
			Assert.Equal(new string[] { "Please select and save device before trying to send message" }, Click("tb_send"));
			Assert.Empty(modem.Sent());
		}

		[Fact]
		public void SendsToTheSelectedNumbers()
		{
			DiscoverAndTickModem();
			Click("btnSave");
			Click("sendMessageToolStripMenuItem");
			AddCellNumbers("+46708251358", "5550100200");
			Find<ListBox>("lbCellList").SetSelected(1, true);
			Type("tb_message", "hellohello");
			Assert.Equal(new string[] { "Message sent to cell number - 5550100200" }, Click("tbSendSelected"));
			// Only the selected second number gets a PDU.
			Assert.Equal(new string[] { "0011000A8155050120000000AA0AE8329BFD4697D9EC37" }, modem.Sent());
		}
	}
}
