/*
 * Sets up a device over a serial port fixed to COM4 at 38400 baud, 8 data bits, one stop bit and
 * no parity. OnExecute sends a Connect sentence, waits three seconds, opens the port and sends
 * Scan sentences for the port number stored in the task args until one gets a matching reply. It
 * then sends a Configure sentence with the fixed value 100. Each exchange goes through DoSerialIO,
 * which writes a sentence, reads one line and retries within a 2000 ms window until
 * IsSCDChangeResponse accepts the reply. Failures store a message in m_ErrorMsg, and OnFinish
 * shows it only when the command did not succeed.
 */
using System;
using System.Text;
using Brimeto.SCS900.Framework.Workflow;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet;
using System.IO.Ports;
using System.Threading;

internal class SetTargetIdCommand : SynchronousCommand
{
    private enum ConnectionStep
    {
        Scan = 0,
        Configure = 1,
        Connect = 2
    }

    private SetTargetIdWorkflow m_Workflow;
    /// <summary>
    /// Used both as the retry window in DoSerialIO and as the port's read and write timeouts.
    /// </summary>
    private const int m_PortTimeout = 2000;
    /// <summary>
    /// Stays null unless a step fails. OnFinish shows it only when it is non-null.
    /// </summary>
    private NLSmartString m_ErrorMsg;

    public override bool IsCancelEnabled
    {
        get
        {
            return true;
        }
    }
   

    #region Utilities

    /// <summary>
    /// Builds the SCD command sentence, including the trailing CRLF
    /// characters, for the given connection step.
    /// </summary>
    private static string ConstructSCDCommand(ConnectionStep messageType, uint port)
    {
        // Stays empty if the step matches no case.
        string command = "";

        switch (messageType)
        {
            case ConnectionStep.Scan:
                // The port value is written in decimal in place of {0}. For example, port 5 gives
                // ",5,99999".
                command = String.Format("$PTNLSCD,0,,,,,,,,{0},99999,,*15\r\n", port);
                break;
            case ConnectionStep.Configure:
                command = String.Format("$PTNLSCD,101,0,1,1,0,1,0,0,{0},99999,0,0,1,0*45\r\n", port);
                break;
            case ConnectionStep.Connect:
                // The Connect sentence ignores the port argument.
                command = String.Format("$PTNLSCD,110,0,1,1,0,0,0,0,,,,,*45\r\n");
                break;
        }

        return command;
    }


    /// <summary>
    /// Spins while pumping UI messages so the wait dialog stays responsive. The unsigned
    /// subtraction keeps the elapsed time correct when the tick count wraps. Returns false as soon
    /// as cancellation is seen.
    /// </summary>
    private bool Wait(int milis)
    {
        // wait
        uint now = NLHelpers.SafeGetTickCount();
        while ((((uint)(NLHelpers.SafeGetTickCount() - now))) < milis)
        {
            System.Windows.Forms.Application.DoEvents();
            if (IsCancelled)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The exact acknowledgement sentence is rejected. The one listed sentence is accepted. Any
    /// other reply is accepted only if it ends in "*04", so "…*04" passes and "…*45" fails.
    /// </summary>
    private bool IsSCDChangeResponse(String response)
    {
        if (response == "$PTNLSCDACK")
        {
            return false;
        }
        else if (response == "$PTNLSCD,0,,,,,,,*04")
        {
            return true;
        }

        // Keeps the three-character lookback from indexing before the start of the string.
        if (response.Length <= 2)
        {
            return false;
        }

        string resp = "";

        for (int i = 0; i < 3; i++)
        {
            resp = resp + response[response.Length - 3 + i];
        }

        return resp == "*04";
    }

    /// <summary>
    /// If closePort is true, the port is opened before each attempt and closed after it. Otherwise
    /// the caller must have opened it. The function returns true on the first accepted reply and
    /// false on cancellation, on an open failure, on a read error or when 2000 ms pass.
    /// </summary>
    private bool DoSerialIO(string command, SerialPort port, int delay, bool closePort)
    {
        StringBuilder sb;
        uint now;

        now = NLHelpers.SafeGetTickCount();

        while ((((uint)(NLHelpers.SafeGetTickCount() - now))) < m_PortTimeout)
        {
            if (IsCancelled) return false;

            if (closePort)
            {
                port.Open();
            }

            if (!port.IsOpen)
            {
                m_ErrorMsg = SCS900Strings.Err_FailedOpeningCOMPortFormat(NLSmartString.FromFixedText(port.PortName));
                return false;
            }

            port.Write(command);
            // Gives the device delay milliseconds to answer before reading starts.
            Thread.Sleep(delay);
            sb = new StringBuilder(1024);

            while (true)
            {
                char c;

                try
                {
                    // ReadChar throws once ReadTimeout passes with no data, so a silent device
                    // ends the whole call with false instead of a retry.
                    c = (char)port.ReadChar();
                }
                catch (Exception)
                {
                    if (closePort)
                    {
                        port.Close();
                    }
                    return false;
                }

                if (c == '\n')
                {
                    continue;
                }
                else if (c == '\r')
                {
                    // A CR ends the line only after text has been collected, so blank lines and
                    // CRLF pairs are skipped.
                    if (sb.Length != 0)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

               sb.Append(c);
            }

            if (closePort)
            {
                port.Close();
            }

            if (IsSCDChangeResponse(sb.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Instance management methods

    /*
     * Create instance
     */
    public SetTargetIdCommand(WorkflowPanelTask task, SetTargetIdWorkflow workflow)
        : base(task)
    {
        m_Workflow = workflow;
        m_ErrorMsg = null;
    }

    #endregion Instance management methods

    #region Command execution

    protected override bool OnExecute()
    {
        NLSmartString portString;
        SerialPort testPort = new SerialPort();

        UpdateWaitMessageBox(SCS900Strings.Wait_SettingTargetId);

        portString = NLSmartString.FromFixedText("COM4");

        testPort.PortName = "COM4";
        testPort.BaudRate = 38400;
        testPort.DataBits = 8;
        testPort.StopBits = StopBits.One;
        testPort.Parity = Parity.None;
        testPort.WriteTimeout = m_PortTimeout;
        testPort.ReadTimeout = m_PortTimeout;

        UpdateWaitMessageBox(SCS900Strings.Wait_ScanningForXFormat(portString));
        // The Connect step ignores the 0 port argument. The port is opened and closed inside
        // DoSerialIO.
        if (!DoSerialIO(ConstructSCDCommand(ConnectionStep.Connect, 0), testPort, 100, true))
        {
            m_ErrorMsg = SCS900Strings.Err_FailedToConnectToXFormat(portString);
            return false;
        }

        UpdateWaitMessageBox(SCS900Strings.Wait_ScanningForXFormat(portString));
        // A cancel here returns false without setting a message, so OnFinish shows nothing.
        if (!Wait(3000))
        {                
            return false;
        }


        // The port stays open through the Scan loop, which passes closePort as false.
        testPort.Open();
        if (!testPort.IsOpen)
        {
            m_ErrorMsg = SCS900Strings.Err_FailedToConnectToXFormat(portString);
            return false;
        }

        UpdateWaitMessageBox(SCS900Strings.Info_ConnectedToXDeviceFormat(portString));

        // The result is ignored. Cancellation is picked up at the top of the loop.
        Wait(1000);

        while (true)
        {
            if (IsCancelled)
            {
                testPort.Close();
                return false;
            }

            Object portArgument;
            bool ret;
            uint? port;

            portArgument = Task.Args.GetData(DataKeys.SetTargetIdPort);

            // The stored value is unboxed as int and then converted to uint.
            port = (uint)(int)portArgument;

            // The loop repeats until a Scan exchange is accepted or the command is cancelled.
            ret = DoSerialIO(ConstructSCDCommand(ConnectionStep.Scan, port.Value), testPort, 0, false);

            if (ret == true)
            {
                break;
            }
        }

        // Closed here because the Configure call reopens the port itself.
        testPort.Close();

        // The fixed value 100 takes the place of the port number in the Configure sentence.
        if (!DoSerialIO(ConstructSCDCommand(ConnectionStep.Configure, 100), testPort, 0, true))
        {
            m_ErrorMsg = SCS900Strings.Err_FailedToConnectToXFormat(portString);
            return false;
        }

        UpdateWaitMessageBox(SCS900Strings.Info_ConfiguredDeviceXFormat(portString));

        Wait(3000);

        return (true);
    }

    protected override bool OnFinish()
    {
        // OnFinish returns true on every path. It only decides whether an error is shown.
        if (IsSuccess)
        {
            return true;
        }

        if (m_ErrorMsg != null)
        {
            ShowErrorMessage(m_ErrorMsg);
        }

        return (true);
    }

    #endregion Command execution
}
