/*
 * Drives a firmware upgrade of one panel over the network from a Windows form. A click on Upgrade
 * checks the text boxes, copies their values into fields and starts a worker thread, which blocks
 * on UpgradeFirmware. That method reads the file, cuts it into numbered packets, then over an
 * AxiomSocket sends a poll, a flash command, every packet and a CRC check in that fixed order,
 * stopping at the first failed step. The worker reaches the controls only through Invoke, and
 * every UpdateDisplay call also ends the run through UpgradeStopped. Cancel sets a token that the
 * packet loop checks before each packet.
 */
using NORLETOCommunicationLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace NORLETO.Device.Locator.UI
{
    public partial class FirmwareUpgradeForm : Form
    {
        /// <summary>
        /// A new source is made on every Upgrade click; it stays null until the first click, which
        /// is why btnCancel_Click checks it first.
        /// </summary>
        private CancellationTokenSource CancelFirmwareUpgrade;
        /// <summary>
        /// Restarted just before the socket is opened and stopped in UpgradeStopped, so the time
        /// shown excludes reading the file and building the packets.
        /// </summary>
        private System.Diagnostics.Stopwatch timer;

        /// <summary>
        /// Filled by btnUpgrade_Click on the UI thread and read by ThreadWork on the worker, so
        /// they hold the values from the last click that passed every check.
        /// </summary>
        private string address;
        private int port;
        private int panelID;
        private string path;
        private int pollAddress;


        public FirmwareUpgradeForm()
        {
            InitializeComponent();            
            
            // Zero until UpgradeFirmware sets it to the packet count, once the device has answered
            // the flash command.
            pBar.Maximum = 0;
            timer = new System.Diagnostics.Stopwatch();
        }

        /// <summary>
        /// Runs on the UI thread, reached through UpdateDisplay. Re-enables Upgrade and empties the
        /// bar, then reports the time: 2 min 5 s gives "Completed in 2 Minutes 5 Seconds.", 42 s
        /// gives "Completed in 42 Seconds.".
        /// </summary>
        private void UpgradeStopped()
        {
            timer.Stop();
            btnUpgrade.Enabled = true;
            pBar.Value = 0;

            if (timer.Elapsed.Minutes == 1)
            {
                lstDisplay.Items.Add(string.Format("Completed in {0} Minute {1} Seconds.", timer.Elapsed.Minutes, timer.Elapsed.Seconds));
            }
            else if (timer.Elapsed.Minutes > 1)
            {
                lstDisplay.Items.Add(string.Format("Completed in {0} Minutes {1} Seconds.", timer.Elapsed.Minutes, timer.Elapsed.Seconds));
            }
            else if (timer.Elapsed.Minutes == 0)
            {
                lstDisplay.Items.Add(string.Format("Completed in {0} Seconds.", timer.Elapsed.Seconds));
            }
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            // The list and the token are reset even when a later check fails and no upgrade
            // starts.
            lstDisplay.Items.Clear();
            CancelFirmwareUpgrade = new CancellationTokenSource();

            address = txtIP.Text;

            // Checks run in a fixed order and only the first failure is shown; a port text of "0"
            // parses but fails the range check. Upgrade stays enabled after any failure.
            if (!int.TryParse(txtPort.Text.Trim(), out port))
            {
                MessageBox.Show("Port invalid must be between 1 and 65535");
            }
            else if (port < 1 || port > 65535)
            {
                MessageBox.Show("Port invalid must be between 1 and 65535");
            }
            else if (!int.TryParse(txtAddress.Text.Trim(), out panelID))
            {
                MessageBox.Show("Address invalid must be between 1 and 16");
            }
            else if (panelID < 1 || panelID > 16)
            {
                MessageBox.Show("Address invalid must be between 1 and 16");
            }
            else
            {
                path = txtFile.Text.Trim();

                if (string.IsNullOrEmpty(path))
                {
                    MessageBox.Show("Full path to firmware file must be provided!");
                }
                else if (!int.TryParse(txtPollAddress.Text.Trim(), out pollAddress))
                {
                    MessageBox.Show("Address invalid must be between 1 and 15");
                }
                else if (pollAddress < 1 || pollAddress > 16)
                {
                    MessageBox.Show("Address invalid must be between 1 and 15");
                }
                else
                {
                    // Disabled here so a second run cannot start; any UpdateDisplay call
                    // re-enables it.
                    btnUpgrade.Enabled = false;

                    // A separate thread keeps the form responsive while ThreadWork blocks on Wait.
                    Thread t = new Thread(ThreadWork);
                    t.Start();
                }
            }
        }

        public void ThreadWork()
        {
            // The ints are cast to byte; the checks above keep both values within 1 to 16.
            UpgradeFirmware(address, port, (byte) panelID, path, (byte) pollAddress, CancelFirmwareUpgrade.Token).Wait();
        }

        public async Task UpgradeFirmware(string address, int port, byte panelid, string filePath, byte pollAddress, CancellationToken cancelToken)
        {
            AxiomCRC crc32 = new AxiomCRC();
            byte[] fileData;

            try
            {
                fileData = File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                UpdateDisplay(ex.Message);

                return;
            }

            // Computed over the whole file before sending; its first two bytes, in swapped order,
            // go into the verify command at the end.
            byte[] fileCRC = crc32.GetCRCALL(fileData);
            // 0x61 is written into byte 1 of every data packet.
            List<byte[]> messageDB = GenerateFirmwareUpgradePlan(fileData, panelid, 0x61);

            // Sent first as a link check, and again after the device answers the flash command.
            byte[] pollData = new byte[] { pollAddress, 0x01, 0x04, 0x00, 0x03, 0x00, 0x00 };

            timer.Restart();

            AxiomSocket AxiomNetwork = new AxiomSocket(address, port, crc32, 10000, 10000);

            try
            {
                await AxiomNetwork.OpenSocketAsync();
            }
            catch (Exception ex)
            {
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            byte[] responseData;

            try
            {
                responseData = await AxiomNetwork.SendCommand(pollData);
            }
            catch (Exception ex)
            {
                AxiomNetwork.CloseSocket();
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            // OutputMessage writes only to the console; the list box gets text only through
            // UpdateDisplay.
            OutputMessage( "Firmware upgrade started");

            try
            {
                byte[] flashCommand = GenerateFlashCommand(panelid);
                responseData = await AxiomNetwork.SendCommand(flashCommand);
            }
            catch (Exception ex)
            {
                AxiomNetwork.CloseSocket();
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            // No command is sent before this read; the device's reply to the flash command is
            // awaited separately.
            OutputMessage("dwdmWaitingInitialization");

            try
            {
                responseData = await AxiomNetwork.ReadCommandResponse();
            }
            catch (Exception ex)
            {
                AxiomNetwork.CloseSocket();
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            Console.WriteLine("init response: " + BitConverter.ToString(responseData));

            // Byte 1 must be 0x8A before any packet is sent; any other value closes the socket and
            // fails the upgrade.
            if (responseData[1] == 0x8A)
            {
                try
                {
                    responseData = await AxiomNetwork.SendCommand(pollData);
                }
                catch (Exception ex)
                {
                    AxiomNetwork.CloseSocket();
                    UpdateDisplay( "No response! Upgrade Failed!");

                    return;
                }

                // Invoke is needed because this runs on the worker thread, not the thread that
                // owns the controls.
                pBar.Invoke((MethodInvoker)delegate ()
                {
                    pBar.Maximum = messageDB.Count;
                });
                
                foreach (byte[] db in messageDB)
                {
                    // Cancellation is only seen between packets, so a packet already being sent
                    // finishes before the upgrade stops.
                    if (cancelToken.IsCancellationRequested)
                    {
                        AxiomNetwork.CloseSocket();

                        UpdateDisplay("Firmware Upgrade Canceled!");

                        return;
                    }

                    // The bar moves before the packet is sent, so it counts packets started rather
                    // than packets acknowledged.
                    pBar.Invoke((MethodInvoker)delegate ()
                    {
                        pBar.Increment(1);
                    });

                    int i = 0;
                    for (i = 0; i < 3; i++)
                    {
                        try
                        {
                            // An exception on any try ends the upgrade at once; only a wrong reply
                            // byte leads to another try.
                            responseData = await AxiomNetwork.SendCommand(db);

                            // Either 0x85 or 0x81 in byte 1 is accepted as an acknowledgement. Any
                            // other reply retries the same packet, up to three sends; after the
                            // third the upgrade fails.
                            if (responseData[1] == 0x85 || responseData[1] == 0x81)
                            {
                                //found response, break out of check loop
                                break;
                            }
                            else
                            {
                                OutputMessage( "got a different response than expected!");
                            }
                        }
                        catch (Exception ex)
                        {
                            AxiomNetwork.CloseSocket();
                            UpdateDisplay( "No response! Upgrade Failed!");

                            return;
                        }
                    }

                    // A break leaves i below 3, so i equal to 3 means all three tries got an
                    // unexpected reply.
                    if (i == 3)
                    {
                        AxiomNetwork.CloseSocket();
                        UpdateDisplay("No response! Upgrade Failed!");

                        return;
                    }
                }
            }
            else
            {
                AxiomNetwork.CloseSocket();
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            // Sent with the second command byte, 0x62; the device must reply 0x81 and then send
            // 0x8C in byte 1 for the upgrade to count as successful.
            byte[] verifyCommand = new byte[] { panelid, 0x62, 0x05, 0x00, fileCRC[1], fileCRC[0], 0x00, 0x00 };

            try
            {
                responseData = await AxiomNetwork.SendCommand(verifyCommand);
            }
            catch (Exception ex)
            {
                AxiomNetwork.CloseSocket();
                UpdateDisplay("No response! Upgrade Failed!");

                return;
            }

            if (responseData[1] == 0x81)
            {
                //CHECK for CRC again 8C PASS  8D FAIL
                try
                {
                    responseData = await AxiomNetwork.ReadCommandResponse();
                }
                catch (Exception ex)
                {
                    AxiomNetwork.CloseSocket();
                    UpdateDisplay("No response! Upgrade Failed!");

                    return;
                }

                Console.WriteLine("crc response: " + BitConverter.ToString(responseData));

                if (responseData[1] != 0x8C)
                {
                    // The box is shown before the list entry, so the worker waits until the user
                    // closes it.
                    MessageBox.Show("Firmware upgrade Error CRC Incorrect!");

                    UpdateDisplay("Firmware upgrade Error CRC Incorrect!");
                }
                else
                {
                    UpdateDisplay("Firmware upgrade completed Successfully!");
                }
            }
            else
            {
                UpdateDisplay("No response! Upgrade Failed!");
            }

            // Also reached after the CRC error and the no-0x81 cases, which close the socket only
            // here.
            AxiomNetwork.CloseSocket();
            OutputMessage("Done!");
        }

        private byte[] GenerateFlashCommand(byte panelID)
        {
            byte[] data = new byte[] { panelID, //device address
                                       0x60, //cte server address
                                       0x03, //count of rest
                                       0x00, //session
                                       0x00, 0x00 //flash mode
                                       };

            return data;
        }

        /// <summary>
        /// Each packet is an 8-byte header, up to 233 file bytes from offset 8 and two trailing
        /// zero bytes; byte 2 holds the length less 3 (240 for a full packet). For a 500-byte file
        /// the offsets are 0, 233 and 466, and the last packet is 44 bytes long with byte 2 set to
        /// 41.
        /// </summary>
        private List<byte[]> GenerateFirmwareUpgradePlan(byte[] fileData, byte panelID, byte commandid)
        {
            int packetSize = 233;

            List<byte[]> firmwareUpgradePlan = new List<byte[]>();

            int txByteCount = 0;
            int size = 0;

            MemoryStream firmwareDataStream = new MemoryStream(fileData);

            do 
            {
                // On a little-endian host bytes 5 to 7 get the low three bytes of the running
                // offset, most significant first; bytes 3 and 4 stay zero.
                byte[] itemBuffer = BitConverter.GetBytes(txByteCount);
                
                byte[] message = new byte[packetSize + 10];

                message[0] = panelID;
                message[1] = commandid;
                message[2] = (byte)(message.Length - 3);
                message[5] = itemBuffer[2];
                message[6] = itemBuffer[1];
                message[7] = itemBuffer[0];

                // A MemoryStream read returns fewer than 233 bytes only at the end of the data,
                // and that ends the loop.
                size = firmwareDataStream.Read(message, 8, packetSize);
                txByteCount += size;

                // The last packet is cut to its data plus header and the two zero bytes. If the
                // file length is a multiple of 233, or the file is empty, the last packet is a
                // 10-byte header with no data.
                if (size < packetSize)
                {
                    byte[] newmsg = new byte[size + 10];

                    System.Array.Copy(message, newmsg, newmsg.Length);
                    newmsg[2] = (byte)(newmsg.Length - 3);
                    message = newmsg;
                }
                firmwareUpgradePlan.Add(message);
            } while (size == packetSize);


            return firmwareUpgradePlan;
        }

        /// <summary>
        /// Every call, even for a success message, also runs UpgradeStopped, so each one ends the
        /// run: it stops the timer, re-enables Upgrade and empties the bar. Invoke blocks the
        /// worker until the UI thread has done this.
        /// </summary>
        private void UpdateDisplay( string message)
        {
            lstDisplay.Invoke((MethodInvoker)delegate ()
            {
                lstDisplay.Items.Add(message);
                UpgradeStopped();
            });
        }

        private void OutputMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// This only sets the token; the worker stops when it next checks it, before the next
        /// packet.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if(CancelFirmwareUpgrade != null)
            {
                CancelFirmwareUpgrade.Cancel();
            }
        }

        private void btnSelectFirmwareFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Filter = "NORLETO Files|*.norleto;|All Files (*.*)|*.*;";

            if(file.ShowDialog() == DialogResult.OK)
            {
                // Only fills the text box; the path is trimmed and read again when Upgrade is
                // clicked.
                txtFile.Text = file.FileName;
            }
        }
    }
}
