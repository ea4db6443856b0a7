/*
 * Provides a WPF window that connects to a chamber device by IP address, shows its active data
 * elements in a list, and lets the user write a selected element. It can also start, stop or
 * deactivate profiles, taken either from a local .atpro file or from the device's own program
 * list. Only the connect handler assigns the device field, and every other handler reads it, so
 * they all rely on a connection having been made first. After most commands the handler calls
 * device.UpdateData and then UpdateListView, so the list is rebuilt from the refreshed values.
 * Exceptions from device calls are caught and their message is shown in the status box.
 */
using AtmoRemote;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CelsiusNet;
using Microsoft.Win32;

namespace AtmoRemoteGui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stays null until a connection succeeds; if it is null, calls on it in the other handlers
        /// throw inside their try blocks and the exception message is shown.
        /// </summary>
        private Device device;

        /// <summary>
        /// Row type for listView: Name is the property name used as the key for reads and writes,
        /// and Value is the element's text form.
        /// </summary>
        public class MyItem
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If CreateDevice throws, the assignment never happens, so device keeps whatever
                // value it had before this click.
                device = Device.CreateDevice(txtIp.Text);

            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }

            if (device == null)
            {
                AddMessageToStatusTextBox("Device not available");
                return;
            }
            btnStartConnection.Content = "Connected";
            // An OFFLINE remote state only adds a warning; the list is still filled.
            if (device.DataElements.RemoteState == MemUnit.OFFLINE)
                AddMessageToStatusTextBox("Remote is not activated on chamber");
            UpdateListView();
        }

        private void UpdateListView()
        {
            // Clearing first keeps repeated refreshes from duplicating rows; each active property
            // name is looked up again to get its current value.
            listView.Items.Clear();
            foreach (string key in device.DataElements.GetListOfActivePropertyNames())
            {
                var tmpDeviceElement = device.DataElements.GetDataElementFromPropertyName(key);
                listView.Items.Add(new MyItem { Name = key, Value = tmpDeviceElement.ToString() });
            }
        }

        private void btnStartProfile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            openFileDialog.FileName = "Profile";
            openFileDialog.DefaultExt = ".atpro";
            openFileDialog.Filter = "Profiles (.atpro)|*.atpro";

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = openFileDialog.ShowDialog();
            // A cancelled dialog returns false and leaves the device untouched.
            if (result == false)
                return;

            try
            {
                // StartProgam receives the full local path, and the status messages it returns are
                // shown before the data is refreshed.
                AddMessageToStatusTextBox(device.StartProgam(openFileDialog.FileName));
                device.UpdateData();
                UpdateListView();
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString()); 
                return;
            }

        }
        private void btnStopProfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                device.StopProgam();
                device.UpdateData();
                UpdateListView();
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }
        }

        private void btnDeactivateProfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                device.DeactivateProgam();
                device.UpdateData();
                UpdateListView();
            }
            catch(Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }
        }

        private void btnRead_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UpdateData returns status messages, which the list overload joins for display.
                AddMessageToStatusTextBox(device.UpdateData());
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }
            UpdateListView();
        }

        private void AddMessageToStatusTextBox(string text)
        {
            txtStatus.Clear();
            txtStatus.Text = text;
            txtStatus.ScrollToEnd();
        }
        /// <summary>
        /// Each message is followed by a newline, so "A" and "B" become "A\nB\n"; an empty list
        /// yields "", which just clears the box.
        /// </summary>
        private void AddMessageToStatusTextBox(List<StatusMessage> statusMessages)
        {
            string message = "";
            foreach (StatusMessage statusMessage in statusMessages)
            {
                message += statusMessage.Message + "\n";
            }
            AddMessageToStatusTextBox(message);
        }

        private void ButtonSetValue_Click(object sender, RoutedEventArgs e)
        {
            // Both a selected row and non-empty text are required before anything is written.
            if (listView.SelectedIndex == -1)
            {
                AddMessageToStatusTextBox("Nothing selected");
                return;
            }
            if (txtWrite.Text == "")
            {
                AddMessageToStatusTextBox("No value");
                return;
            }
            MyItem i = (MyItem)listView.SelectedItem;
            i.Value = txtWrite.Text;
            try
            {
                // The raw text is passed on, so any conversion happens in
                // SetDataElementFromPropertyName; the confirmation text is set only if that call
                // does not throw.
                device.DataElements.SetDataElementFromPropertyName(i.Name, i.Value);
                txtWrite.Clear();
                txtSetValueAnswer.Text = i.Name + " = " + i.Value;
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }
        }

        private void btnGetProfiles_Click(object sender, RoutedEventArgs e)
        {
            lbPrograms.Items.Clear();
            List<string> profiles = new List<string>();
            try
            {
                profiles = device.DownloadProgramList();
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
                return;
            }
            foreach (var item in profiles)
            {
                // The extension is stripped for display, so "Test.atpro" is listed as "Test", and
                // that bare name is what the start-selected handler sends to StartProgramOnDevice.
                lbPrograms.Items.Add(item.Replace(".atpro", ""));
            }
        }

        private void btnStartSelectedProfile_Click(object sender, RoutedEventArgs e)
        {
            if (lbPrograms.SelectedIndex == -1)
            {
                // This appends to the existing status text instead of replacing it as
                // AddMessageToStatusTextBox does.
                txtStatus.Text += "No Profile selected";
                return;
            }
            try
            {
                // Data is refreshed both before and after the start; the second refresh is what
                // the rebuilt list shows.
                device.UpdateData();
                AddMessageToStatusTextBox(device.StartProgramOnDevice(lbPrograms.SelectedItem.ToString()));
                device.UpdateData();
                UpdateListView();
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
            }
        }

        private void btnSyncTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The result of SynchronizeTime is shown directly in the status box.
                AddMessageToStatusTextBox(device.SynchronizeTime());
            }
            catch (Exception ex)
            {
                AddMessageToStatusTextBox(ex.Message.ToString());
            }
        }
    }
}
