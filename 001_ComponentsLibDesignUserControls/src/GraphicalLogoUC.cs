/*
 * Lets the user load a picture, turns it into a one-bit-per-pixel logo sized for the selected
 * device, and streams it to the device or rebuilds it from device data. loadButton_Click scales
 * and thresholds the image, then createImageBuffer packs a 4-byte width/height header and the
 * pixel rows into imageBuffer. GetValues is called repeatedly during an exchange: for the logo
 * exchange types it returns a single Task 0 packet; otherwise it returns Task 1 chunks of up to
 * 112 bytes, tracked by offset and moreDataToSend, then one Task 2 packet. SetValues works the
 * other way, collecting hex text in HexBuffer until Task 2 arrives and then drawing it into the
 * preview. For devices with a graphic combo box, the chosen slot travels as a single character in
 * option.
 */
using System;
using System.Text;
using System.Windows.Forms;
using TypesLib;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;


namespace ComponentsLib.DesignUserControls
{
    public class GraphicalLogoUC : SuperUserCtrl
    {
        //selected graphic slot sent to the device
        private string option;

        //indicates whether it's the first or not
        private bool firstRead;

        //buffer for the image's bytes
        private List<byte> imageBufferList;
        /// <summary>
        /// Holds the 4-byte header followed by the packed rows; built by createImageBuffer, or
        /// replaced by SetValues with the bytes read back from the device, so a later send reuses
        /// whichever came last.
        /// </summary>
        private byte[] imageBuffer;

        //maximum length of the packets used to send the data
        private const int MAX_PACKET_DATA_LENGTH = 0x70;

        //to track how much data of the image has already been sent
        private int offset;

        //to execute the programming line by line
        private int line = 0;
        /// <summary>
        /// Set by getNextPacketData: true when more than one packet's worth of bytes remained at
        /// the current offset, which tells GetValues to send another chunk rather than the Task 2
        /// packet.
        /// </summary>
        private bool moreDataToSend = false;
        /// <summary>
        /// Once true, GetValues returns null until a first read resets it.
        /// </summary>
        private bool endProgrammingPacketSent = false;

        //width and height, for the header
        int pictureWidth;
        /// <summary>
        /// Set only in loadButton_Click from the final 1bpp image and read by createImageBuffer and
        /// getNextLine.
        /// </summary>
        int pictureHeight;

        /// <summary>
        /// The ordinals 0, 1 and 2 match the Task numbers that GetValues puts into its packets.
        /// </summary>
        private enum ACTION
        { 
            REMOVE,
            PROGRAM,
            END_PROGRAMMING
        }

        /// <summary>
        /// GRAPHIC1 is pinned to 4, so GRAPHIC2 is 5 and no member has the value 3.
        /// </summary>
        private enum OPTION
        { 
            LEFT_JUSTIFY,
            CENTER,
            RIGHT_JUSTIFY,
            GRAPHIC1 = 4,
            GRAPHIC2
        }

        public GraphicalLogoUC()
        {
            InitializeComponent();
            // Reads Name after InitializeComponent has set it to "GraphicalLogoUC".
            xmlName = this.Name;
            offset = 0;
            centerRadioButton.Checked = true;
            this.Width = Width;
            this.Height = Height;
            // Runs after the field initializers below, so the device name and logo limits from
            // GlobalSettings are already captured.
            populateLabels();
        }

        /// <summary>
        /// Instance field initializers run before the constructor body, so these hold the device
        /// settings that existed when the control was created and do not follow later changes.
        /// </summary>
        int devLogoHeight = GlobalSettings.selectedDeviceGraphicLogoHeight;
        int devLogoWidth = GlobalSettings.selectedDeviceGraphicLogoWidth;
        String deviceName = GlobalSettings.selectedDeviceName;
        /// <summary>
        /// Set by populateLabels when the device gets a graphic combo box; it controls whether
        /// SetValues reads Options into the combo and whether GetValues sends option or 0 in Task
        /// 0.
        /// </summary>
        Boolean extended = false;

        private void comboBoxGraphicKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handler is attached only in populateLabels, so option tracks the combo only for
            // devices that show it.
            option = OFP_GraphicLogo_IntIDToCharID(comboBoxGraphicKind.SelectedIndex);
        }

        /// <summary>
        /// Maps a combo index to a one-character slot code by offsetting into character ranges: 0
        /// gives '0', 1 gives '4', 6 gives '9', 7 gives 'A', 32 gives 'Z', 33 gives 'a'; an index
        /// outside 0–53 leaves P at 0, which yields the '\0' character.
        /// </summary>
        private String OFP_GraphicLogo_IntIDToCharID(int id)
        {
            
            byte P = 0;
            if (id == 0)
            {
                P = (byte)'0';
            }
            else if (id >= 1 && id <= 6)  //Graphics 1 - 6
            {
                P = (byte)(id + 51);
            }
            else if (id >= 7 && id <= 32)  //Graphics 7 - 32
            {
                P = (byte)(id + 58);
            }
            else if (id >= 33 && id <= 53)  //Graphics 33 - 53
            {
                P = (byte)(id + 64);
            }
            char c = (char)P;
            var value = c.ToString();
            return value;
        }

        /// <summary>
        /// Inverse of the index-to-character mapping: '0'–'3' give 0, '4'–'9' give 1–6, 'A'–'Z'
        /// give 7–32 and 'a'–'r' give 33–50; any other character yields 0. Example: 'C' gives 67 -
        /// 65 + 7 = 9.
        /// </summary>
        private int OFP_GraphicLogo_CharIDToIntID(char id)
        {
            int P = 0;
            if (id >= '0' && id <= '3')
                P = 0;
            else if (id >= '4' && id <= '9')  //Graphics 1 - 6
                P = id - 51;
            else if (id >= 'A' && id <= 'Z')  //Graphics 7 - 32
                P = id - 'A' + 7;
            else if (id >= 'a' && id <= 'r')  //Graphics 33 - 53
                P = id - 'a' + 33;
            return P;
        }

        /// <summary>
        /// Char.TryParse succeeds only for a one-character string; otherwise the out value becomes
        /// '\0', which maps to index 0.
        /// </summary>
        private void dataToCombo(String value)
        {
            int result = -1;
            Char unicodeString = ' ';
            Char.TryParse(value, out unicodeString);

            result = OFP_GraphicLogo_CharIDToIntID(unicodeString);
            // Setting SelectedIndex raises SelectedIndexChanged, which updates option to match the
            // device value; the index must exist among the items that populateLabels added.
            comboBoxGraphicKind.SelectedIndex = result;
        }
        /// <summary>
        /// Fills the size label and, for each group of device names, shows the combo box with a
        /// logo entry plus a fixed number of graphic entries (2, 50, 5 or 2), sets extended and
        /// hooks the change handler. Combo index 0 is always the logo entry.
        /// </summary>
        private void populateLabels()
        {
            this.label4.Text = ComponentsLib.Properties.Resources.GLLabel4 + devLogoWidth.ToString() + "x" + devLogoHeight.ToString();
            this.label3.Text = ComponentsLib.Properties.Resources.GLLabel3;
            // The first group ends by excluding one exact name, which is instead handled by the
            // last group.
            if ((deviceName.Contains("Nano 3") || deviceName.Contains("Mała Plus") || deviceName.Contains("Nano 4") || deviceName.Contains("Taxi e") || deviceName.Contains("TXe + Vega Taxi E 2.0") || deviceName.Equals("Lupo E 3.0")) && !deviceName.Equals("Vega Taxi E"))
            {
                comboBoxGraphicKind.Visible = true;
                labelGraphicKind.Visible = true;
                
                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.GraphicalLogo);
                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.Graphic + " 1");
                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.Graphic + " 2");
                extended = true;
                this.comboBoxGraphicKind.SelectedIndexChanged += new System.EventHandler(this.comboBoxGraphicKind_SelectedIndexChanged);
            }
            if (deviceName.Contains("Sento LAN E") || deviceName.Contains("Sento E 2.0") || deviceName.Contains("Soleo LAN E") || deviceName.Contains("Sento LAN E 2.0") || deviceName.Contains("Sento By") || deviceName.Contains("Nano Online 1.0") || deviceName.Contains("Mała Online 1.0") || deviceName.Contains("Sento Onlin")  || deviceName.Contains("Vega Taxi Online 3.0"))
            {
                comboBoxGraphicKind.Visible = true;
                labelGraphicKind.Visible = true;

                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.GraphicalLogo);
                for (int i = 1; i < 51; i++)
                {
                    String graphicName = ComponentsLib.Properties.Resources.Graphic + " " + i;
                    comboBoxGraphicKind.Items.Add(graphicName);
                }

                extended = true;
                this.comboBoxGraphicKind.SelectedIndexChanged += new System.EventHandler(this.comboBoxGraphicKind_SelectedIndexChanged);
            }
            if (deviceName.Contains("Sento Greece"))
            {
                comboBoxGraphicKind.Visible = true;
                labelGraphicKind.Visible = true;

                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.GraphicalLogo);
                for (int i = 1; i < 6; i++)
                {
                    String graphicName = ComponentsLib.Properties.Resources.Graphic + " " + i;
                    comboBoxGraphicKind.Items.Add(graphicName);
                }

                extended = true;
                this.comboBoxGraphicKind.SelectedIndexChanged += new System.EventHandler(this.comboBoxGraphicKind_SelectedIndexChanged);
            }

            if (deviceName.Equals("Vega Taxi E") || deviceName.Equals("Vega Taxi E 2.0"))
            {
                comboBoxGraphicKind.Visible = true;
                labelGraphicKind.Visible = true;

                comboBoxGraphicKind.Items.Add(ComponentsLib.Properties.Resources.GraphicalLogo);
                for (int i = 1; i < 3; i++)
                {
                    String graphicName = ComponentsLib.Properties.Resources.Graphic + " " + i;
                    comboBoxGraphicKind.Items.Add(graphicName);
                }

                extended = true;
                this.comboBoxGraphicKind.SelectedIndexChanged += new System.EventHandler(this.comboBoxGraphicKind_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Builds imageBuffer from logoImage: a header of width and height as 16-bit big-endian
        /// values, then one bit per pixel, row by row, with the most significant bit first.
        /// </summary>
        private void createImageBuffer()
        {
            imageBufferList = new List<byte>();

            //must add the logo width and height to the data send
            byte[] width = BitConverter.GetBytes(pictureWidth);
            // GetBytes follows machine byte order, so reversing on little-endian gives big-endian,
            // and indices 2 and 3 are then the low 16 bits. Example: width 300 = 0x012C gives
            // header bytes 0x01, 0x2C.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(width);

            byte[] height = BitConverter.GetBytes(pictureHeight);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(height);

            imageBufferList.Add(width[2]);
            imageBufferList.Add(width[3]);
            imageBufferList.Add(height[2]);
            imageBufferList.Add(height[3]);

            //add extra pixels if there are not enough to multiple by 8
            int j = pictureWidth % 8;
            int extra;
            if (j == 0)
            {
                extra = 0;
            }
            else
            {
                extra = 8 - j;
            }

            byte[] data;

            StringBuilder tempString = new StringBuilder();
            for (int i = 0; i < pictureHeight; i++)
            {
                for (int k = 0; k < pictureWidth; k++)
                {
                    // After BitmapTo1Bpp the pixels come from a black-and-white palette, so R
                    // equal to 255 marks a white pixel, stored as 1.
                    if (((Bitmap)logoImage).GetPixel(k, i).R == 255)
                    {
                        tempString.Append(1);
                    }
                    else
                    {
                        tempString.Append(0);
                    }
                }
                if (extra > 0)
                {
                    for (int l = 0; l < extra; l++)
                    {
                        tempString.Append(1);
                    }
                }


            }

            //convert string of bit to array of bytes
            data = getBitwiseByteArray(tempString.ToString());
            Array.Reverse(data);

            foreach (byte b in data)
            {
                imageBufferList.Add(b);
            }
            imageBuffer = imageBufferList.ToArray();
        }

        /// <summary>
        /// Cuts a string of '0'/'1' characters into bytes, working from the end in groups of 8, so
        /// the bytes come out last-first and a shorter leftover group at the front becomes the
        /// final byte. Example: "1111000010" gives [0xC2, 0x03].
        /// </summary>
        private byte[] getBitwiseByteArray(string input)
        {
            List<byte> result = new List<byte>();

            for (int i = input.Length - 1; i >= 0; i = i - 8)
            {

                string currentBit = "";
                for (int j = 0; (i - j) >= 0 && j < 8; j++)
                {
                    currentBit = input[i - j].ToString() + currentBit;
                }

                if (currentBit != "")
                {
                    result.Add(Convert.ToByte(currentBit, 2));
                }
            }

            return result.ToArray();
        }

        // return next group of data for the Data Exchange packet
        private byte[] getNextPacketData()
        {
            if (imageBuffer == null)
                return null;

            //if doesn't overpass max packet length, return all remaining data
            if ((imageBuffer.Length - offset) > MAX_PACKET_DATA_LENGTH)
            {
                byte[] result = new byte[MAX_PACKET_DATA_LENGTH];
                Array.Copy(imageBuffer, offset, result, 0, MAX_PACKET_DATA_LENGTH);
                this.moreDataToSend = true;
                return result;
            }
            else if (imageBuffer.Length > offset)
            {
                byte[] result = new byte[imageBuffer.Length - offset];
                Array.Copy(imageBuffer, offset, result, 0, imageBuffer.Length - offset);
                this.moreDataToSend = false;
                return result;
            }
            // Reached when there is nothing left to send, meaning offset is at or past the buffer
            // end.
            return null;

        }
        /// <summary>
        /// Builds one row of pixels, the row chosen by the line field, prefixed with the header
        /// when firstRead is set, then moves line to the next row for the following call.
        /// </summary>
        private byte[] getNextLine()
        {
            List<byte> result = new List<byte>();

            //add image's dimensions at the beggining
            if (firstRead)
            {
                byte[] width = BitConverter.GetBytes(pictureWidth);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(width);

                byte[] height = BitConverter.GetBytes(pictureHeight);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(height);

                result.Add(width[2]);
                result.Add(width[3]);
                result.Add(height[2]);
                result.Add(height[3]);
            }

            // convert the desired line of pixels in bytes array
            var tempString = new StringBuilder();
            for (int k = 0; k < pictureWidth; k++)
            {
                if (((Bitmap)logoImage).GetPixel(k, line).R == 255)
                {
                    tempString.Append(1);
                }
                else
                {
                    tempString.Append(0);
                }
            }

            // got to complete the last bytes with 1
            int extra = 8 - (tempString.Length % 8);
            if (extra > 0)
            {
                for (int j = 0; j < extra; j++)
                {
                    tempString.Append(1);
                }
            }

            //convert string of bit to array of bytes
            byte[] data = getBitwiseByteArray(tempString.ToString());
            Array.Reverse(data);

            int size = data.Length;

            foreach (byte b in data)
            {
                result.Add(b);
            }

            //move forward in the vertical scan
            line++;

            return result.ToArray();
        }

        /// <summary>
        /// Collects the hex text of the Data field across successive SetValues calls; it is reset
        /// on the first write and decoded when Task 2 arrives.
        /// </summary>
        private StringBuilder HexBuffer = new StringBuilder();

        /// <summary>
        /// Reads a logo from the device. The first call takes the size from the first 8 hex
        /// characters and starts HexBuffer; later calls only append. When Task is 2, the collected
        /// hex is decoded and drawn. Returns false on the normal path and true when an exception is
        /// caught.
        /// </summary>
        public override bool SetValues(DataCollection values, DataExchangeType dataExchangeType, bool firstWrite)
        {
            try
            {
                int width;
                int height;
                if (firstWrite)
                {
                    if (extended)
                    {
                        dataToCombo(values.Get("Options").Value.ToString());
                    }
                    if (String.IsNullOrEmpty(values.Get("Data").Value.ToString().Trim()))
                    {
                        width = 0;
                        height = 0;
                        logoPictureBox.Image = image = null;
                        widthLabel.Text = "0";
                        heightLabel.Text = "0";
                        imageBuffer = null;

                    }
                    else
                    {
                        // The first four hex characters are the big-endian width and the next four
                        // the height, the same header that createImageBuffer writes. Example:
                        // "012C0040…" gives 300 by 64.
                        width = int.Parse(values.Get("Data").Value.ToString().Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                        height = int.Parse(values.Get("Data").Value.ToString().Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                        image = new Bitmap(width, height);
                    }
                    HexBuffer = new StringBuilder();
                    HexBuffer.Append(values.Get("Data").Value.ToString());
                    offset = 0;
                }
                else
                {
                    HexBuffer.Append(values.Get("Data").Value.ToString());
                }
                if ((int)values.Get("Task").Value == 2)
                {
                    // calcuate buffer size
                    if (image == null)
                        return false;
                    // The byte count is the bytes per row, rounded up, times the height, plus the
                    // 4 header bytes. Example: 12 by 10 gives 2 × 10 + 4 = 24 bytes, or 48 hex
                    // characters.
                    int size = 0;
                    if (image.Width % 8 != 0)
                        size = (image.Width / 8 + 1) * image.Height + 4;
                    else
                        size = image.Width / 8 * image.Height + 4;

                    byte[] data = new byte[size];

                    // need to convert Hex array to values
                    string tmp = HexBuffer.ToString();
                    // A parse failure is only logged; the bytes decoded before it stay in data and
                    // the rest stay zero, so drawing still happens.
                    try
                    {
                    for (int i = 0; i < size*2; i=i+2)
                    {
                        string h = tmp.Substring(i, 2);
                        data[i/2] = byte.Parse(h, System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    }
                    catch (Exception ex2)
                    {
                        Console.WriteLine(ex2.Message);
                    }
                    // draw output
                    gfx = Graphics.FromImage(image);
                    for (int y = 0; y < image.Height; y++)
                    {
                        for (int x = 0; x < image.Width; x++)
                        {
                            // A set bit is drawn white and a clear bit black, the reverse of the
                            // encoding in createImageBuffer.
                            bool pixel = getPixelFromData(ref data, x, y, image.Width, image.Height);
                            if (pixel)
                                gfx.DrawLine(Pens.White, new Point(x, y), new Point(x + 1, y + 1));
                            else
                                gfx.DrawLine(Pens.Black, new Point(x, y), new Point(x + 1, y + 1));
                        }
                    }
                    gfx.Dispose();
                    gfx = null;
                    widthLabel.Text = image.Width.ToString();
                    heightLabel.Text = image.Height.ToString();
                    logoPictureBox.Image = image;

                    // keep the data in new buffer, overwrite the previous one
                    imageBuffer = data;
                }
            }
            catch (Exception ex)
            {
                // gfx is non-null only if the exception arose while the preview was being drawn,
                // so only those failures show a message box.
                if (gfx != null)
                {
                    MessageBox.Show(ex.Message);
                    gfx = null;
                }
                return true;
            }
            return false;
        }

        // function for getting pixel from raw data
        private bool getPixelFromData(ref byte[] data, int x, int y, int w, int h)
        {
            int offset;

            int width = w / 8;
            if (w % 8 > 0)
                width++;
            int pos = x / 8;

            offset = y * width + pos;
            offset += 4; // skip image dimensions


            return ((data[offset] & (1 << (7 - (x % 8)))) > 0);
        }

        /// <summary>
        /// Called repeatedly to produce the packets sent to the device; returning null ends the
        /// sequence. Trace with a 250-byte buffer: the first call sends bytes 0–111, the next
        /// 112–223, the next the last 26, then a Task 2 packet, then null.
        /// </summary>
        public override DataCollection GetValues(DataExchangeType exchangeType, bool firstRead)
        {
           
      
            // With no slot chosen in the combo, the character "1" is sent.
            if (option == null)
            {
                
                option = "1";
            }

            this.firstRead = firstRead;
           
            //remove graphic logo from device
            if(exchangeType == DataExchangeType.OFP_Graphic_Logo || exchangeType == DataExchangeType.OFP_Graphic_Logo_No_Stop)
            {
                // The logo exchange types send only a single Task 0 packet; any later call returns
                // null.
                if (firstRead)
                {
                    offset = 0;
                    
                    DataCollection result = new DataCollection();
                    result.Add("Task", 0);
                    if (extended)
                    {
                        result.Add("Options", option);
                    }
                    else
                    {
                        result.Add("Options", 0);
                    }
                    result.Add("Offset", 0);
                    result.Add("Size", 0);
                    byte[] dataBytes = new byte[1];
                    // One zero byte formats as "00", so Data is never empty here.
                    string data = BitConverter.ToString(dataBytes);
                    data = data.Replace("-", "");
                    result.Add("Data", data);
                    
                    endProgrammingPacketSent = false;

                    return result;
                }
                else
                {
                    return null;
                }
            }
            else if (firstRead)
            {
                // The first packet for programming; it returns null when no image has been loaded
                // or built.
                byte[] data = getNextPacketData();
                if (data == null)
                    return null;

                endProgrammingPacketSent = false;

                DataCollection result = new DataCollection();
                result.Add("Task", 1);
                result.Add("Options", option);
                // Offset reports where this chunk starts; it is advanced by the full packet size
                // only after the packet has been built.
                result.Add("Offset", offset);
                result.Add("Size", data.Length);
                result.Add("Start", option);
                string dataString = BitConverter.ToString(data);
                dataString = dataString.Replace("-", "");
                result.Add("Data", dataString);
                offset = offset + MAX_PACKET_DATA_LENGTH;
                return result;
            }
            else if (!endProgrammingPacketSent)
            {
                if (moreDataToSend)
                {
                    byte[] data = getNextPacketData();
                    DataCollection result = new DataCollection();
                    result.Add("Task", 1);
                    result.Add("Options", option);
                    result.Add("Offset", offset);
                    result.Add("Size", data.Length);
                    string dataString = BitConverter.ToString(data);
                    dataString = dataString.Replace("-", "");
                    result.Add("Data", dataString);
                    offset = offset + MAX_PACKET_DATA_LENGTH;
                    return result;
                }
                else
                {
                    // Once all chunks are sent, a Task 2 packet closes the transfer and resets
                    // offset for the next exchange.
                    DataCollection result = new DataCollection();
                    byte[] data = new byte[1];
                    result.Add("Task", 2);
                    result.Add("Options", option);
                    result.Add("Offset", 0);
                    result.Add("Size", 0);
                    result.Add("Data", "");
                    endProgrammingPacketSent = true;
                    offset = 0;
                    return result;
                }
            }
            return null;

            
        }

        private void centerRadioButton_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void leftRadioButton_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void rightRadioButton_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Loads a picture, pads or scales it to the device limits, converts it to 1bpp, shows it,
        /// and rebuilds imageBuffer; any failure is shown in a message box.
        /// </summary>
        private void loadButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = ComponentsLib.Properties.Resources.OFDFGraphics;
            fileDialog.FilterIndex = 1;

            
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    logoImage = Image.FromFile(fileDialog.FileName);

                    MemoryStream stream = new MemoryStream();
                    logoImage.Save(stream, ImageFormat.Bmp);

                    int const1 = 8;

                    //to add extra white pixels at the end of the image so the width is a multiple of 8
                    if (deviceName == "Sento E")
                    {
                        if (logoImage.Width % const1 != 0)
                        {
                            int aux = logoImage.Width % const1;
                            Bitmap newBitmap = new Bitmap(logoImage.Width + (const1 - aux), logoImage.Height);

                            using (Graphics gfx = Graphics.FromImage(newBitmap))
                            {
                                gfx.DrawImage(logoImage, new Rectangle(0, 0, newBitmap.Width, newBitmap.Height), 0, 0, newBitmap.Width, newBitmap.Height, GraphicsUnit.Pixel);

                                //add extra white vertical line for each extra pixel
                                for (int j = 0; j < (const1 - aux); j++)
                                {
                                    gfx.DrawLine(Pens.White, new Point(logoImage.Width + j, 0), new Point(logoImage.Width + j, logoImage.Height));
                                }
                            }

                            logoImage = newBitmap;
                        }
                    }

                    //restrict the image to the device's special dimensions
                    if (logoImage.Width > devLogoWidth || logoImage.Height > devLogoHeight)
                    {
                        int newWidth = devLogoWidth;
                        int newHeight = logoImage.Height * newWidth / logoImage.Width;
                        int maxHeight = devLogoHeight;

                        if (newHeight > devLogoHeight)
                        {
                            newWidth = logoImage.Width * maxHeight / logoImage.Height;
                            newHeight = maxHeight;
                        }

                        Image newLogoImage = logoImage.GetThumbnailImage(newWidth, newHeight, null, IntPtr.Zero);


                        logoImage = newLogoImage;
                        // Scaling can produce a width that is not a multiple of 8, so the padding
                        // step is repeated for the same device name.
                        if (deviceName == "Sento E")
                        {
                            if (logoImage.Width % const1 != 0)
                            {
                                int aux = logoImage.Width % const1;
                                Bitmap newBitmap = new Bitmap(logoImage.Width + (const1 - aux), logoImage.Height);

                                using (Graphics gfx = Graphics.FromImage(newBitmap))
                                {
                                    gfx.DrawImage(logoImage, new Rectangle(0, 0, newBitmap.Width, newBitmap.Height), 0, 0, newBitmap.Width, newBitmap.Height, GraphicsUnit.Pixel);

                                    for (int j = 0; j < (const1 - aux); j++)
                                    {
                                        gfx.DrawLine(Pens.White, new Point(logoImage.Width + j, 0), new Point(logoImage.Width + j, logoImage.Height));
                                    }
                                }

                                logoImage = newBitmap;
                            }
                        }
                    }

                    var bmp = BitmapTo1Bpp((Bitmap)logoImage);
                    logoImage = bmp;

                    logoPictureBox.Image = logoImage;
                    widthLabel.Text = logoImage.Width.ToString();
                    heightLabel.Text = logoImage.Height.ToString();

                    // These must be set before createImageBuffer, which reads them for the header
                    // and the pixel loops.
                    pictureWidth = logoImage.Width;
                    pictureHeight = logoImage.Height;
                    createImageBuffer();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Thresholds each pixel: a brightness of 0.5 or more sets the bit, giving palette index 1.
        /// Bits go most significant first, so x = 0 sets 0x80 and x = 9 sets 0x40 in byte 1.
        /// </summary>
        private Bitmap BitmapTo1Bpp(System.Drawing.Bitmap img)
        {

            int w = img.Width;
            int h = img.Height;
            Bitmap bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            for (int y = 0; y < h; y++)
            {
                // Each row needs (w + 7) / 8 bytes, but rows are copied to Scan0 + Stride × y
                // because GDI+ pads each bitmap row to a 4-byte boundary.
                byte[] scan = new byte[(w + 7) / 8];
                for (int x = 0; x < w; x++)
                    if (img.GetPixel(x, y).GetBrightness() >= 0.5) scan[x / 8] |= (byte)(0x80 >> (x % 8));
                Marshal.Copy(scan, 0, data.Scan0 + data.Stride * y, scan.Length);
            }
            bmp.UnlockBits(data);

            return bmp;
            
        }

        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls from the resource file and wires the load button and radio
        /// button handlers; the combo box handler is attached later, in populateLabels, and only
        /// for some devices.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphicalLogoUC));
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.leftRadioButton = new System.Windows.Forms.RadioButton();
            this.centerRadioButton = new System.Windows.Forms.RadioButton();
            this.rightRadioButton = new System.Windows.Forms.RadioButton();
            this.loadButton = new System.Windows.Forms.Button();
            this.widthLabel = new System.Windows.Forms.Label();
            this.heightLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxGraphicKind = new System.Windows.Forms.ComboBox();
            this.labelGraphicKind = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
            this.logoPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // leftRadioButton
            // 
            resources.ApplyResources(this.leftRadioButton, "leftRadioButton");
            this.leftRadioButton.Name = "leftRadioButton";
            this.leftRadioButton.UseVisualStyleBackColor = true;
            this.leftRadioButton.CheckedChanged += new System.EventHandler(this.leftRadioButton_CheckedChanged);
            // 
            // centerRadioButton
            // 
            resources.ApplyResources(this.centerRadioButton, "centerRadioButton");
            this.centerRadioButton.Checked = true;
            this.centerRadioButton.Name = "centerRadioButton";
            this.centerRadioButton.TabStop = true;
            this.centerRadioButton.UseVisualStyleBackColor = true;
            this.centerRadioButton.CheckedChanged += new System.EventHandler(this.centerRadioButton_CheckedChanged);
            // 
            // rightRadioButton
            // 
            resources.ApplyResources(this.rightRadioButton, "rightRadioButton");
            this.rightRadioButton.Name = "rightRadioButton";
            this.rightRadioButton.UseVisualStyleBackColor = true;
            this.rightRadioButton.CheckedChanged += new System.EventHandler(this.rightRadioButton_CheckedChanged);
            // 
            // loadButton
            // 
            resources.ApplyResources(this.loadButton, "loadButton");
            this.loadButton.Name = "loadButton";
            this.loadButton.UseVisualStyleBackColor = true;
            this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
            // 
            // widthLabel
            // 
            resources.ApplyResources(this.widthLabel, "widthLabel");
            this.widthLabel.Name = "widthLabel";
            // 
            // heightLabel
            // 
            resources.ApplyResources(this.heightLabel, "heightLabel");
            this.heightLabel.Name = "heightLabel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxGraphicKind
            // 
            resources.ApplyResources(this.comboBoxGraphicKind, "comboBoxGraphicKind");
            this.comboBoxGraphicKind.FormattingEnabled = true;
            this.comboBoxGraphicKind.Name = "comboBoxGraphicKind";
            // 
            // labelGraphicKind
            // 
            resources.ApplyResources(this.labelGraphicKind, "labelGraphicKind");
            this.labelGraphicKind.Name = "labelGraphicKind";
            // 
            // GraphicalLogoUC
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelGraphicKind);
            this.Controls.Add(this.comboBoxGraphicKind);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.heightLabel);
            this.Controls.Add(this.widthLabel);
            this.Controls.Add(this.loadButton);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.rightRadioButton);
            this.Controls.Add(this.centerRadioButton);
            this.Controls.Add(this.leftRadioButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "GraphicalLogoUC";
            this.X = 15;
            this.Y = 15;
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.leftRadioButton, 0);
            this.Controls.SetChildIndex(this.centerRadioButton, 0);
            this.Controls.SetChildIndex(this.rightRadioButton, 0);
            this.Controls.SetChildIndex(this.logoPictureBox, 0);
            this.Controls.SetChildIndex(this.loadButton, 0);
            this.Controls.SetChildIndex(this.widthLabel, 0);
            this.Controls.SetChildIndex(this.heightLabel, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.comboBoxGraphicKind, 0);
            this.Controls.SetChildIndex(this.labelGraphicKind, 0);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton leftRadioButton;
        private System.Windows.Forms.RadioButton centerRadioButton;
        private System.Windows.Forms.RadioButton rightRadioButton;
        private System.Windows.Forms.Button loadButton;
        private System.Windows.Forms.Label widthLabel;
        private System.Windows.Forms.Label heightLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxGraphicKind;
        private Label labelGraphicKind;
        /// <summary>
        /// Set during the drawing step in SetValues and reset to null afterwards; the catch block
        /// in SetValues tests it.
        /// </summary>
        private System.Drawing.Graphics gfx = null;
        /// <summary>
        /// The picture loaded by loadButton_Click, which createImageBuffer reads.
        /// </summary>
        private System.Drawing.Image logoImage = null;
        /// <summary>
        /// The bitmap that SetValues builds from device data; its size decides how many bytes are
        /// decoded.
        /// </summary>
        private System.Drawing.Image image = null;
        private System.ComponentModel.IContainer components = null;
    }
}
