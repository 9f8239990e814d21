using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.FeatureSet
{
    public class RadioDetectionHelper
    {
        private string _portName;
        SerialPort _serialPort = null;
        #region Singleton Pattern
        /// <summary>
        /// This is a singleton class, there will be a single updater for the 
        /// field end position.
        /// </summary>
        private static RadioDetectionHelper _instance;

        public RadioDetectionHelper() { }
        static RadioDetectionHelper() { _instance = null; }

        /// <summary>
        /// Accessor for the singleton of the radio radioDetectionHandler class.
        /// </summary>
        public static RadioDetectionHelper RadioDetection
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RadioDetectionHelper();
                }

                return _instance;
            }
        }
        #endregion

        public delegate void NewRadioDetectionDataDelegate(object sender, RadioDetectionEventArg args);
        private NewRadioDetectionDataDelegate NewRadioDetectionDataEvent;
        public event NewRadioDetectionDataDelegate NewRadioDetectionData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.NewRadioDetectionDataEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.NewRadioDetectionDataEvent -= value;
            }
        }

        public void OnNewRadioDetectionData(string RadioData)
        {
            if (NewRadioDetectionDataEvent != null)
            {
                this.NewRadioDetectionDataEvent(this, new RadioDetectionEventArg(RadioData));
            }
        }

        public string PortName
        {
            get { return _portName; }
            set 
            { 
                _portName = value;

                //Make sure there isn't some junk with a port number after it.  
                //Taking just the port name and removing the rest.
                _portName = Regex.Replace(_portName, @"\((.*?)\)", "").Trim();
            }
        }

        public bool Listening 
        {
            get { return null != _serialPort && _serialPort.IsOpen; }
        }

        /// <summary>
        /// The radio detection hardware can send data across a serial port.
        /// This function needs to make sure that the port is opened and ready
        /// to receive data.
        /// </summary>
        /// <param name="comport">The serial port the hardware is attached to.</param>
        /// <param name="bInvalidData">Set when the data found on the port is not
        /// radio detection data.</param>
        /// <returns>Success/failure</returns>
        public bool Initialize(string comport, ref bool bInvalidData)
        {
            PortName = comport;

            return OpenPort(ref bInvalidData,true);
        }

        public void Deactivate()
        {
            try
            {
                //We need to close and dispose of the serial port.
                _serialPort?.Dispose();
                _serialPort = null;
            }
            catch (Exception)
            {
                _serialPort = null;
                return;
            }
        }

        protected bool OpenPort(ref bool bInvalidData, bool bCheckExistingData)
        {
            if (null != _serialPort)
            {
                return true;
            }

            _serialPort = new SerialPort(_portName, 115200, Parity.None, 8, StopBits.One);
            _serialPort.ReadTimeout = 1000;

            //First try, just to see if we can open the port, if this fails it is a good
            //sight that we can't hit it.
            try
            {
                _serialPort.Open();
            }
            catch (Exception)
            {
                if (null != _serialPort)
                {
                    _serialPort.Close();
                    _serialPort.Dispose();
                    _serialPort = null;
                }
                bInvalidData = false;
                return false;
            }

            if (bCheckExistingData)
            {
                //Wait for a couple of seconds maybe?
                Thread.Sleep(2000);
                try
                {
                    //Try to check if there is data already on the port,
                    //if not then it could just be that the hardware hasn't been
                    //powered up yet.
                    if (_serialPort.BytesToRead > 0)
                    {
                        string existingData = _serialPort.ReadExisting();

                        //If the data doesn't start with an international station symbol or an american station symbol
                        //then it isn't radio detection data that we can use.  This prevents it from taking
                        //accidental serial data and using it for the radio detection which doesn't work and
                        //leaves the radio detection enabled in the toolbar if something goes right after
                        //that to cause this to happen.
                        if (!(existingData.StartsWith("GPGPO")) &&
                            !(existingData.StartsWith("GXGXL")) &&
                            !(existingData.StartsWith("GLGLL")))
                        {
                            //close port.
                            _serialPort.Close();

                            //Dispose of the port and make sure we stop using it.
                            _serialPort.Dispose();
                            _serialPort = null;
                            bInvalidData = true;

                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                    _serialPort.Close();

                    //Dispose of the port and make sure we stop using it.
                    _serialPort.Dispose();
                    _serialPort = null;
                    bInvalidData = false;

                    //This could also be caused because after power-on the unit doesn't 
                    //accept COMM and throws an exception.  In this case we should try
                    //to open it again.
                    bool bHardwarePortOpen = OpenPort(ref bInvalidData, false);

                    return bHardwarePortOpen;
                }
            }

            _serialPort.Close();
            _serialPort.Dispose();

            _serialPort = new SerialPort(_portName, 115200, Parity.None, 8, StopBits.One);
            _serialPort.ReadTimeout = 1000;

            //Assign a event handler for when there is actual data that comes
            //across the port we'll handle that data.
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);

            _serialPort.Open();
            return true;
        }

        /// <summary>
        /// Event Handler for the serial port feed.  Once data comes
        /// across the port this function will be called and asynchronously
        /// feed us some data to parse.
        /// </summary>
        protected void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort serialPort = null;
            string data = string.Empty;

            try
            {
                serialPort = (SerialPort)sender;
                data = serialPort.ReadLine();

                OnNewRadioDetectionData(data);
            }
            catch (Exception)
            {
                Deactivate();

                //See if the port exception was do to the hardware
                //shutting off.  If it was then we should attempt to open the port
                //again, the user may power back on.
                bool invalidData = false;
                OpenPort(ref invalidData, false);                
            }
        }
    }
}
